// The scenes the game loads, as the player builds them: each builder creates the scene's scripts on
// their objects and only the objects whose number or position the code relies on; everything else
// is a blank placeholder the engine stand-in fills in.
using UnityEngine;

public static class Scenes
{
	/// <summary>The boot scene's name is not in the code; this is the player's.</summary>
	public const string Boot = "boot";

	public static void Register()
	{
		Engine.RegisterScene(Boot, BuildBoot);
	}

	/// <summary>The boot scene: one object carrying startScene, which moves on to "mainTitle".</summary>
	public static void BuildBoot()
	{
		new GameObject("startScene").AddComponent<startScene>();
	}
}
