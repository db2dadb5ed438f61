using UnityEngine;

/// <summary>
/// Scene helpers of the DM framework.
/// </summary>
public class DMScene
{
	/// <summary>
	/// Keeps a manager's object alive across scene loads.
	/// </summary>
	public static void DontDestroyOnScene( GameObject go ) {
		Object.DontDestroyOnLoad( go );
	}
}
