/*
 * Sets the static UIButton.blockWidget to the target's UIWidgetContainer, or to null if there is
 * no target. With resetOnExit, the previous value is put back when the state exits.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("NGUI")]
	[Tooltip("NguiSetEventTarget.")] 
	public class NguiSetEventBlock : FsmStateAction
	{
		
		public FsmOwnerDefault targetObject;

		public bool resetOnExit;

		private UIWidgetContainer backup;

		public override void Reset()
		{
			targetObject = null;
			resetOnExit = true;
		}
		
		public override void OnEnter()
		{
			GameObject tmpTarget = Fsm.GetOwnerDefaultTarget(targetObject);
			
			// The old value is saved before it is overwritten, so OnExit can restore it.
			backup = UIButton.blockWidget;
			UIButton.blockWidget = (tmpTarget == null) ? null : tmpTarget.GetComponent<UIWidgetContainer>();
			Finish();
		}

		public override void OnExit()
		{
			if(resetOnExit)
				UIButton.blockWidget = backup;


		}
		
	}
}
