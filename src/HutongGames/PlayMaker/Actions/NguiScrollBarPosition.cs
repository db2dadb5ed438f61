/*
 * Sets a UIScrollBar's value from an FSM float and then calls ForceUpdate on the bar. This happens
 * once from OnEnter, or each frame when everyFrame is set.
 */
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("NGUI")]
	[Tooltip("Store Type : Float,Int,Vector2,Vector3")]
	public class NguiScrollBarPosition : FsmStateAction
	{
		[RequiredField]
		[CheckForComponent(typeof(UIScrollBar))]
		[Tooltip("The GameObject on which there is a UIScrollBar")]
		public FsmOwnerDefault gameObject;
		
		public FsmFloat setValue;

		public bool everyFrame;
		
		private UIScrollBar uiBar;
		
		public override void Reset()
		{
			gameObject = null;
			// Reset makes setValue a variable reference by default rather than a typed constant.
			setValue = new FsmFloat(){ UseVariable = true};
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

			uiBar = go.GetComponent<UIScrollBar>();
			
			if(uiBar == null)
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
			uiBar.value = setValue.Value;
			// ForceUpdate follows every assignment, including the first one made through OnEnter.
			uiBar.ForceUpdate();
		}
	}
}
