// Stand-in for NGUI's EventDelegate: a callback, or a method of a target component called by name,
// kept in the lists widgets run (UIButton.onClick, UITweener.onFinished, UIProgressBar.onChange).
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

// Serializable, as NGUI's is: a copy made by Instantiate points at the copy's components.
[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public bool oneShot;

	Callback mCallback;
	MonoBehaviour mTarget;
	string mMethodName;

	public EventDelegate(Callback call) { mCallback = call; }

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	/// <summary>Runs the callback, or the target's parameterless method of that name; false if there is none.</summary>
	public bool Execute()
	{
		if (mCallback != null)
		{
			mCallback();
			return true;
		}
		if (mTarget == null || string.IsNullOrEmpty(mMethodName))
			return false;
		MethodInfo method = mTarget.GetType().GetMethod(mMethodName,
			BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
		if (method == null)
		{
			UnityEngine.Debug.LogError("EventDelegate: " + mTarget.GetType().Name + " has no method " + mMethodName);
			return false;
		}
		// The method's own exception is thrown, as a direct call would throw it.
		try { method.Invoke(mTarget, null); }
		catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		return true;
	}

	bool Same(EventDelegate other)
	{
		if (other == null)
			return false;
		if (mCallback != null)
			return mCallback.Equals(other.mCallback);
		return other.mCallback == null && mTarget == other.mTarget && mMethodName == other.mMethodName;
	}

	/// <summary>
	/// Runs the delegates that are in the list now, in order, skipping any an earlier one removed;
	/// one-shot ones leave the list before they run.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
			return;
		foreach (EventDelegate del in list.ToArray())
		{
			if (del == null || !list.Contains(del))
				continue;
			if (del.oneShot)
				list.Remove(del);
			del.Execute();
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		EventDelegate ev = new EventDelegate(callback);
		Add(list, ev, oneShot);
		return list.Find(ev.Same);
	}

	/// <summary>Adds the delegate unless an equal one is in the list already.</summary>
	public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (list.Exists(ev.Same))
			return;
		ev.oneShot = oneShot;
		list.Add(ev);
	}
}
