// Stand-in for NGUI's tweens and springs (UITweener, TweenAlpha, TweenPosition, TweenRotation,
// TweenTransform, SpringPosition, SpringPanel): an enabled tween waits its delay, moves its factor
// from 0 to 1 (or back) over duration seconds of game time, sampling its value (linear) each
// frame, then disables itself and runs onFinished. A spring moves its transform to the target and
// disables itself there.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float delay;
	public float duration = 1f;
	public int tweenGroup;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool mStarted;
	float mStartTime;
	float mFactor;
	bool mForward = true;

	public float tweenFactor { get { return mFactor; } set { mFactor = Mathf.Clamp01(value); } }

	void Update()
	{
		float delta = Time.deltaTime;
		// The first update after a (re)start fixes the start time and samples where the factor is.
		if (!mStarted)
		{
			mStarted = true;
			mStartTime = Time.time + delay;
			delta = 0f;
		}
		if (Time.time < mStartTime)
			return;
		mFactor += (duration == 0f) ? 1f : (mForward ? delta : -delta) / duration;
		if (mForward ? mFactor >= 1f : mFactor <= 0f)
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
		else
			Sample(mFactor, false);
	}

	public void Play(bool forward)
	{
		mForward = forward;
		if (!enabled)
		{
			mStarted = false;
			enabled = true;
		}
		Update();
	}

	public void PlayForward() { Play(true); }


	/// <summary>Back to the start of the current direction, shown at once; the delay applies again.</summary>
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mForward ? 0f : 1f;
		Sample(mFactor, false);
	}

	public void Sample(float factor, bool isFinished)
	{
		OnUpdate(Mathf.Clamp01(factor), isFinished);
	}

	public virtual void SetStartToCurrentValue() { }

	protected abstract void OnUpdate(float factor, bool isFinished);
}

/// <summary>Fades the alpha of the widget on its object (none: nothing to fade).</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	public override void SetStartToCurrentValue()
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null)
			from = w.alpha;
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null)
			w.alpha = Mathf.Lerp(from, to, factor);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public override void SetStartToCurrentValue() { from = transform.localPosition; }

	protected override void OnUpdate(float factor, bool isFinished) { transform.localPosition = from * (1f - factor) + to * factor; }
}

/// <summary>Turns the transform between two sets of Euler angles.</summary>
public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public override void SetStartToCurrentValue() { from = transform.localEulerAngles; }

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localRotation = Quaternion.Euler(new Vector3(Mathf.Lerp(from.x, to.x, factor),
			Mathf.Lerp(from.y, to.y, factor), Mathf.Lerp(from.z, to.z, factor)));
	}
}

/// <summary>
/// Moves, turns and scales the transform from one transform's place to another's; with no "from"
/// it starts where the transform was when the tween first ran.
/// </summary>
public class TweenTransform : UITweener
{
	public Transform from;
	public Transform to;

	bool mHasStart;
	Vector3 mPos, mScale;
	Quaternion mRot;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (to == null)
			return;
		if (!mHasStart)
		{
			mHasStart = true;
			mPos = transform.position;
			mRot = transform.rotation;
			mScale = transform.localScale;
		}
		transform.position = (from != null ? from.position : mPos) * (1f - factor) + to.position * factor;
		transform.rotation = Quaternion.Slerp(from != null ? from.rotation : mRot, to.rotation, factor);
		transform.localScale = (from != null ? from.localScale : mScale) * (1f - factor) + to.localScale * factor;
	}
}

/// <summary>Moves its transform towards target (local position) and turns itself off on arrival.</summary>
public class SpringPosition : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target;
	public OnFinished onFinished;

	void Update()
	{
		if (NGUISpring.Step(transform, target))
		{
			enabled = false;
			if (onFinished != null)
				onFinished();
		}
	}
}

/// <summary>Springs a panel (a scroll view) to target, its local position, and turns itself off on arrival.</summary>
public class SpringPanel : MonoBehaviour
{
	public Vector3 target;
	public SpringPosition.OnFinished onFinished;

	void Update()
	{
		if (NGUISpring.Step(transform, target))
		{
			enabled = false;
			if (onFinished != null)
				onFinished();
		}
	}
}

static class NGUISpring
{
	const float strength = 10f;

	/// <summary>One frame of the spring (closes the gap by 1 - e^(-strength * dt)); true once it is there.</summary>
	public static bool Step(Transform t, Vector3 target)
	{
		t.localPosition = Vector3.Lerp(t.localPosition, target, 1f - Mathf.Exp(-strength * Time.deltaTime));
		if ((target - t.localPosition).sqrMagnitude >= 0.01f)
			return false;
		t.localPosition = target;
		return true;
	}
}
