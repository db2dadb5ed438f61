/*
 * Copies the current values of a UIScrollView's vertical and horizontal scroll bars into FSM float
 * variables, once on entry or each frame with everyFrame. After reading, it calls UpdatePosition
 * on the view, so each read also triggers the view's position update.
 */
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("NGUI")]
	[Tooltip("Store Type : Float,Int,Vector2,Vector3")]
	public class NguiScrollViewPositionGet : FsmStateAction
	{
		[RequiredField]
		[Tooltip("The GameObject on which there is a UILabel")]
		[CheckForComponent(typeof(UIScrollView))]
		public FsmOwnerDefault gameObject;

		[UIHint(UIHint.Variable)]
		public FsmFloat horizontalValue;

		[UIHint(UIHint.Variable)]
		public FsmFloat verticalValue;
		
		public bool everyFrame;
		
		private UIScrollView uiScrollView;

		public override void Reset()
		{
			gameObject = null;
			
			// Defaulting to variable references means an output left unassigned stays None and is
			// never written.
			horizontalValue = new FsmFloat(){ UseVariable = true};
			verticalValue = new FsmFloat(){ UseVariable = true};
		}
		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			if  (go == null)
			{
				LogWarning("no gameObject");
				Finish();
				return;
			}

			uiScrollView = go.GetComponent<UIScrollView>();
			
			if(uiScrollView == null)
			{
				LogWarning("no UILabel");
				Finish();
				return;
			}
			OnUpdate();
			if (!everyFrame)
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
			// Only axes bound to a variable are read; a None output is skipped rather than
			// assigned.
			if (!verticalValue.IsNone)
			{
				verticalValue.Value = uiScrollView.verticalScrollBar.value;
			}
			if (!horizontalValue.IsNone)
			{
				horizontalValue.Value = uiScrollView.horizontalScrollBar.value;
			}
			uiScrollView.UpdatePosition();
			
		}
	}
}
