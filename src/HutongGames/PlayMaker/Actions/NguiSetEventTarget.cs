/*
 * Redirects the NGuiPlaymakerEvent components on eventObject, and optionally on its children, to a
 * target GameObject and FSM name. It can also replace the click event name, and it records the
 * name of the variable that should receive the event object. With resetOnExit, each component's
 * settings are captured in a NguiEvent snapshot before the change and written back on exit.
 * NguiSetEventIntercept uses the same NguiEvent for its own save, restore and resend.
 */
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// The NguiSetEventTarget
	/// <para>Property overrides reset on exit.</para>
	/// </summary>
	[ActionCategory("NGUI")]
	[Tooltip("NguiSetEventTarget.")]
	public class NguiSetEventTarget : FsmStateAction
	{
		/// <summary>
		/// Value-type copy of the six routing fields of an NGuiPlaymakerEvent. Set writes them
		/// back, and SendEvent replays the saved route.
		/// </summary>
		public struct NguiEvent
		{
			GameObject targetObject;
			string targetFsm;
			public string eventClick;
			public string eventChange;

			string storeObject;
			string storeValue;

			public NguiEvent(NGuiPlaymakerEvent ev)
			{
				targetObject = ev.targetObject;
				targetFsm = ev.targetFsm;
				eventClick = ev.eventClick;
				eventChange = ev.eventChange;
				storeObject = ev.storeObject;
				storeValue = ev.storeValue;

			}
			public void Set(NGuiPlaymakerEvent ev)
			{
				ev.targetObject = targetObject;
				ev.targetFsm = targetFsm;
				ev.eventClick = eventClick;
				ev.eventChange = eventChange;
				ev.storeObject = storeObject;
				ev.storeValue = storeValue;
			}
			public void SendEvent()
			{
				// If no FSM with the saved name is found, any PlayMakerFSM returned by
				// GetComponent on the saved object is used; if there is none, nothing is sent.
				PlayMakerFSM fsm = PlayMakerFSM.FindFsmOnGameObject(targetObject, targetFsm);
				if (fsm == null)
					fsm = targetObject ? targetObject.GetComponent<PlayMakerFSM>() : null;
				if (fsm == null)
					return;

				if (!string.IsNullOrEmpty(storeObject))
					fsm.FsmVariables.FindFsmGameObject(storeObject).Value = targetObject;

				if (!string.IsNullOrEmpty(storeValue))
				{
					// storeValue is filled only when the saved target has a UIToggle, using the
					// toggle's current state.
					var uiToggle = targetObject.GetComponent<UIToggle>();
					if (uiToggle)
						fsm.FsmVariables.FindFsmBool(storeValue).Value = uiToggle.value;
				}

				// A non-empty eventChange takes priority. For example, eventClick "OnClick" with
				// an empty eventChange sends "OnClick".
				fsm.SendEvent(string.IsNullOrEmpty(eventChange) ? eventClick : eventChange);
			}
		}


		[RequiredField]
		public FsmGameObject eventObject;
		public FsmBool includeChild;

		public FsmOwnerDefault targetObject;
		public FsmString targetFsmName;

		public FsmGameObject storeEventObject;
		public FsmString eventClick;

		public bool resetOnExit;

		/// <summary>
		/// Keyed by component, so backing up the same component twice overwrites rather than
		/// duplicates. It is created on first use and dropped on exit.
		/// </summary>
		Dictionary<NGuiPlaymakerEvent, NguiEvent> backup;
		
		public override void Reset()
		{
			eventObject = null;
			includeChild = true;
			
			targetObject = null;
			targetFsmName = string.Empty;

			storeEventObject = null;
			eventClick = new FsmString(){ UseVariable = true };
			resetOnExit = false;
		}
		void AddBackup(NGuiPlaymakerEvent ev)
		{
			if (backup == null)
				backup = new Dictionary<NGuiPlaymakerEvent, NguiEvent>();

			backup[ev] = new NguiEvent(ev);
		}

		public override void OnEnter()
		{
			GameObject tmpTarget = Fsm.GetOwnerDefaultTarget(targetObject);
			// The variable's name is stored, not its value, matching how NguiEvent.SendEvent looks
			// up storeObject by name. An unset field gives an empty name.
			string eventObj = storeEventObject == null ? string.Empty : storeEventObject.Name;

			if (includeChild.Value)
			{
				// GetComponentsInChildren without arguments skips inactive children, so those keep
				// their routing.
				var nextEvents = eventObject.Value.GetComponentsInChildren<NGuiPlaymakerEvent>();
				foreach (var ev in nextEvents)
				{
					if (resetOnExit)
						AddBackup(ev);

					ev.targetObject = tmpTarget;
					ev.targetFsm = targetFsmName.Value;
					// A None eventClick keeps each component's existing click event.
					if (!eventClick.IsNone)
						ev.eventClick = eventClick.Value;
					ev.storeObject = eventObj;
				}
			}else
			{
				var ev = eventObject.Value.GetComponent<NGuiPlaymakerEvent>();

				if(ev != null)
				{
					if (resetOnExit)
						AddBackup(ev);

					ev.targetObject = tmpTarget;
					ev.targetFsm = targetFsmName.Value;
					if (!eventClick.IsNone)
						ev.eventClick = eventClick.Value;
					ev.storeObject = eventObj;

				}
			}
			Finish();
		}

		public override void OnExit()
		{
			if (backup == null)
				return;

			
			foreach (var kv in backup)
			{
				// A destroyed component compares equal to null through Unity's overloaded operator
				// and is skipped.
				if (kv.Key == null)
					continue;
				kv.Value.Set(kv.Key);
			}

			backup = null;
		}
		
	}
}
