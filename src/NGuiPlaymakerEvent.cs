using HutongGames.PlayMaker;
using UnityEngine;

/// <summary>
/// Bridges an NGUI widget to a PlayMaker FSM: a click on this object sends eventClick, and a change
/// of its bar or slider value sends eventChange, to the FSM named targetFsm on targetObject (the
/// first FSM there when none has that name). Before the event, this object is stored in the FSM's
/// GameObject variable named storeObject, and its toggle (bool) or bar (float) value in the variable
/// named storeValue. NguiSetEventTarget and NguiSetEventIntercept set these fields.
/// </summary>
public class NGuiPlaymakerEvent : MonoBehaviour
{
	public GameObject targetObject;
	public string targetFsm;
	public string eventClick;
	public string eventChange;
	public string storeObject;
	public string storeValue;

	void Start()
	{
		UIProgressBar bar = GetComponent<UIProgressBar>();
		if (bar != null)
			EventDelegate.Add(bar.onChange, OnChange, false);
	}

	void OnClick()
	{
		Send(eventClick);
	}

	void OnChange()
	{
		Send(eventChange);
	}

	void Send(string eventName)
	{
		if (string.IsNullOrEmpty(eventName) || targetObject == null)
			return;

		PlayMakerFSM fsm = PlayMakerFSM.FindFsmOnGameObject(targetObject, targetFsm);
		if (fsm == null)
			fsm = targetObject.GetComponent<PlayMakerFSM>();
		if (fsm == null)
			return;

		if (!string.IsNullOrEmpty(storeObject))
		{
			FsmGameObject store = fsm.FsmVariables.FindFsmGameObject(storeObject);
			if (store != null)
				store.Value = gameObject;
		}

		if (!string.IsNullOrEmpty(storeValue))
		{
			UIToggle toggle = GetComponent<UIToggle>();
			FsmBool storeBool = fsm.FsmVariables.FindFsmBool(storeValue);
			if (toggle != null && storeBool != null)
				storeBool.Value = toggle.value;

			UIProgressBar bar = GetComponent<UIProgressBar>();
			FsmFloat storeFloat = fsm.FsmVariables.FindFsmFloat(storeValue);
			if (bar != null && storeFloat != null)
				storeFloat.Value = bar.value;
		}

		fsm.SendEvent(eventName);
	}
}
