// Stand-in for NGUI's controls (UIWidgetContainer, UIButtonColor, UIButton, UIToggle,
// UIProgressBar, UISlider, UIScrollBar, UIScrollView). A click reaches a button as the "OnClick"
// message (the player's tap sends it); the button then runs its onClick list. UIButton.blockWidget
// is the project's own change to NGUI (see UIButton).
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}

public class UIButtonColor : UIWidgetContainer
{
}

public class UIButton : UIButtonColor
{
	/// <summary>
	/// The project's change to NGUI (set by the NguiSetEventBlock action): while it is set, only a
	/// button on that widget's object takes clicks, so a state can keep the player on one widget.
	/// </summary>
	public static UIWidgetContainer blockWidget;

	public List<EventDelegate> onClick = new List<EventDelegate>();
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	bool mEnabled = true;
	string mNormalSprite;

	/// <summary>A disabled button takes no clicks and shows its disabledSprite, if it has one.</summary>
	public bool isEnabled
	{
		get { return enabled && mEnabled; }
		set
		{
			if (mEnabled == value)
				return;
			mEnabled = value;
			ShowSprite();
		}
	}

	/// <summary>The sprite the button's UISprite shows while the button is enabled.</summary>
	public string normalSprite
	{
		get
		{
			UISprite sprite = GetComponent<UISprite>();
			return mNormalSprite ?? (sprite != null ? sprite.spriteName : null);
		}
		set
		{
			mNormalSprite = value;
			ShowSprite();
		}
	}

	void ShowSprite()
	{
		UISprite sprite = GetComponent<UISprite>();
		if (sprite == null)
			return;
		if (mNormalSprite == null)
			mNormalSprite = sprite.spriteName;
		string name = (!mEnabled && !string.IsNullOrEmpty(disabledSprite)) ? disabledSprite : mNormalSprite;
		if (!string.IsNullOrEmpty(name))
			sprite.spriteName = name;
	}

	protected virtual void OnClick()
	{
		if (!isEnabled || (blockWidget != null && blockWidget.gameObject != gameObject))
			return;
		EventDelegate.Execute(onClick);
	}
}

public class UIToggle : UIWidgetContainer
{
	public bool value { get; set; }
}

public class UIProgressBar : UIWidgetContainer
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	float mValue = 1f;

	/// <summary>Between 0 and 1; a change runs onChange.</summary>
	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue)
				return;
			mValue = v;
			EventDelegate.Execute(onChange);
		}
	}

	/// <summary>NGUI redraws the bar's foreground here; nothing is drawn in the stand-in, the value is what it shows.</summary>
	public void ForceUpdate()
	{
	}
}

public class UISlider : UIProgressBar
{
}

public class UIScrollBar : UISlider
{
}

public class UIScrollView : MonoBehaviour
{
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;

	bool mHasStart;
	Vector3 mStart;

	/// <summary>
	/// Moves the view (its content moves with it) so the bars' values, 0 = left/top to 1 =
	/// right/bottom, show that part of the content which is wider or taller than the panel's clip
	/// region. The content is the widgets under the view, each centred on its position.
	/// </summary>
	public void UpdatePosition()
	{
		if (!mHasStart)
		{
			mHasStart = true;
			mStart = transform.localPosition;
		}
		UIPanel panel = GetComponent<UIPanel>();
		Vector4 clip = panel != null ? panel.baseClipRegion : Vector4.zero;
		float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
		{
			Vector3 p = Vector3.zero;
			for (Transform t = w.transform; t != null && t != transform; t = t.parent)
				p += t.localPosition;
			minX = Mathf.Min(minX, p.x - w.width / 2f);
			maxX = Mathf.Max(maxX, p.x + w.width / 2f);
			minY = Mathf.Min(minY, p.y - w.height / 2f);
			maxY = Mathf.Max(maxY, p.y + w.height / 2f);
		}
		Vector3 pos = mStart;
		if (horizontalScrollBar != null && maxX - minX > clip.z)
			pos.x += Mathf.Lerp(clip.x - clip.z / 2f - minX, clip.x + clip.z / 2f - maxX, horizontalScrollBar.value);
		if (verticalScrollBar != null && maxY - minY > clip.w)
			pos.y += Mathf.Lerp(clip.y + clip.w / 2f - maxY, clip.y - clip.w / 2f - minY, verticalScrollBar.value);
		transform.localPosition = pos;
	}
}
