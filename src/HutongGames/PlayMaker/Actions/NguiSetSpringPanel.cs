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
			// Returns without calling Finish, so the state stays in this action when there is no
			// target or no SpringPanel.
			if (go == null)
				return;

			SpringPanel panel = go.GetComponent<SpringPanel>();
			if (panel == null)
				return;
			panel.target = target.Value;
			panel.enabled = true;

			Finish();
		}
	}
}
