// The project's own tweens, added to its copy of NGUI (TweenValue, TweenProgress,
// TweenTransformCamera): written like NGUI's tweens (see Tweens.cs), from what their callers
// (PlayMaker actions NguiSlidersSwitch, NguiSlidersFromTable, NguiSetTweenTransforms) need.
using UnityEngine;

/// <summary>
/// Tweens a bare number: thisVlaue goes from → to, and callbackObject hears every step, so one
/// tween can drive several widgets (NguiSlidersSwitch). The ends are exact, so at the end thisVlaue == to.
/// </summary>
public class TweenValue : UITweener
{
	public float from;
	public float to;
	public float thisVlaue;
	public System.Action callbackObject;

	public override void SetStartToCurrentValue() { from = thisVlaue; }

	protected override void OnUpdate(float factor, bool isFinished)
	{
		thisVlaue = from * (1f - factor) + to * factor;
		if (callbackObject != null)
			callbackObject();
	}
}

/// <summary>Fills the UIProgressBar on its object from → to.</summary>
public class TweenProgress : UITweener
{
	public float from;
	public float to;

	public override void SetStartToCurrentValue() { from = GetComponent<UIProgressBar>().value; }

	protected override void OnUpdate(float factor, bool isFinished)
	{
		GetComponent<UIProgressBar>().value = from * (1f - factor) + to * factor;
	}
}

/// <summary>
/// TweenTransform for a camera: moves the camera's x and y from one transform's position to
/// another's, while it keeps its own z (its distance in front of the 2D scene it shows).
/// </summary>
public class TweenTransformCamera : UITweener
{
	public Transform from;
	public Transform to;

	bool mHasStart;
	Vector3 mPos;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (to == null)
			return;
		if (!mHasStart)
		{
			mHasStart = true;
			mPos = transform.position;
		}
		Vector3 pos = (from != null ? from.position : mPos) * (1f - factor) + to.position * factor;
		transform.position = new Vector3(pos.x, pos.y, transform.position.z);
	}
}
