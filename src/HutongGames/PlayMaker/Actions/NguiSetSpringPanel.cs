/*
 * Points a SpringPanel on the target GameObject at an FSM Vector3 and enables it, then finishes at
 * once. If the object or panel is missing, the action ends without changing anything.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("NGUI")]
	[Tooltip("NguiSetSpringPanel.")]
	public class NguiSetSpringPanel : FsmStateAction
	{

		[RequiredField]
		[Tooltip("The GameObject on which there is one or more NGUI spring panel.")]
		public FsmOwnerDefault springpanelTarget;

		public FsmVector3 target;

		public override void Reset()
		{
			springpanelTarget = null;
			target = null;
		}

		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(springpanelTarget);
			if (go == null)
			{
				Finish();
				return;
			}

			SpringPanel panel = go.GetComponent<SpringPanel>();
			if (panel == null)
			{
				Finish();
				return;
			}
			panel.target = target.Value;
			panel.enabled = true;

			Finish();
		}
	}
}
