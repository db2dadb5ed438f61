/*
 * Temporarily reroutes a target's NGuiPlaymakerEvent so its click event goes to this FSM as
 * nguiEvent, with the event object stored under storeObject. OnExit restores the saved settings
 * through NguiSetEventTarget.NguiEvent and, if sendTargetEvent is set, replays the original event
 * to the original receiver.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("NGUI")]
	[Tooltip("NguiSetEventTarget.")] 
	public class NguiSetEventIntercept : FsmStateAction
	{
		
		public FsmGameObject targetObject;

		public FsmString storeObject;
		public FsmEvent nguiEvent;

		public FsmBool sendTargetEvent;

		NGuiPlaymakerEvent ev;
		NguiSetEventTarget.NguiEvent backup;

		public override void Reset()
		{
			targetObject = null;
			nguiEvent = null;
			sendTargetEvent = false;
		}
		
		public override void OnEnter()
		{
			ev = targetObject.Value ? targetObject.Value.GetComponent<NGuiPlaymakerEvent>() : null;
			if(ev)
			{
				// The snapshot is taken before any field changes, so OnExit can restore all six
				// fields.
				backup = new NguiSetEventTarget.NguiEvent(ev);
				ev.targetObject = Owner;
				ev.targetFsm = Fsm.Name;
				ev.eventClick = nguiEvent.Name;
				ev.eventChange = null;
				ev.storeObject = storeObject.Value;
				ev.storeValue = null;
			}
			Finish();
		}
		public override void OnExit()
		{
			// Nothing was rerouted when OnEnter found no target with NGuiPlaymakerEvent.
			if(!ev)
				return;
			backup.Set(ev);

			if (sendTargetEvent.Value)
				backup.SendEvent();
		}
		
	}
}
