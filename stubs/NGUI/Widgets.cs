// Stand-in for NGUI's widgets and roots (UIRect, UIWidget, UILabel, UIBasicSprite, UISprite,
// UITexture, UIPanel, UIRoot, UICamera, NGUITools): nothing is drawn; each widget keeps what it
// shows (text, sprite name, texture, colour, alpha, depth, size, fill).
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
}

public class UIWidget : UIRect
{
	Color mColor = Color.white;
	int mWidth = 100;
	int mHeight = 100;

	public Color color { get { return mColor; } set { mColor = value; } }

	public float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public int depth { get; set; }

	// NGUI keeps a widget at least 2 pixels wide and high.
	public int width { get { return mWidth; } set { mWidth = Mathf.Max(2, value); } }
	public int height { get { return mHeight; } set { mHeight = Mathf.Max(2, value); } }
}

public class UILabel : UIWidget
{
	public string text { get; set; } = "";
}

public class UIBasicSprite : UIWidget
{
	float mFillAmount = 1f;

	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UISprite : UIBasicSprite
{
	public string spriteName { get; set; }
}

public class UITexture : UIBasicSprite
{
	public Texture mainTexture { get; set; }
}

public class UIPanel : UIRect
{
	public Vector4 baseClipRegion { get; set; }
}

public class UIRoot : MonoBehaviour
{
	public int manualWidth = 1280;
	public int manualHeight = 720;
}

public class UICamera : MonoBehaviour
{
	/// <summary>The object under the touch: the player's tap sets it.</summary>
	public static GameObject hoveredObject;
}

public static class NGUITools
{
	/// <summary>NGUI's sound volume, kept in PlayerPrefs under "Sound".</summary>
	public static float soundVolume
	{
		get { return PlayerPrefs.GetFloat("Sound", 1f); }
		set { PlayerPrefs.SetFloat("Sound", value); }
	}
}
