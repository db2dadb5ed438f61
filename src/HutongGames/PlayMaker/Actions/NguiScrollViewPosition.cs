/*
 * Moves a UIScrollView by writing FSM floats into its vertical and horizontal scroll bars, then
 * calling UpdatePosition on the view. OnEnter finds the view and runs the update once, then
 * finishes unless everyFrame keeps it running.
 */
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("NGUI")]
	[Tooltip("Store Type : Float,Int,Vector2,Vector3")]
	public class NguiScrollViewPosition : FsmStateAction
	{
		[RequiredField]
		[Tooltip("The GameObject on which there is a UILabel")]
		[CheckForComponent(typeof(UIScrollView))]
		public FsmOwnerDefault gameObject;
		
		public FsmFloat horizontalValue;
		public FsmFloat verticalValue;

		public bool everyFrame;
		
		private UIScrollView uiScrollView;

		public override void Reset()
		{
			gameObject = null;
			// Both floats default to variable references; an axis left as None is skipped in
			// OnUpdate.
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
			// An axis set to None leaves its scroll bar untouched, so one action can drive a
			// single direction. UpdatePosition runs either way.
			if (!verticalValue.IsNone)
			{
				uiScrollView.verticalScrollBar.value = verticalValue.Value;
			}
			if (!horizontalValue.IsNone)
			{
				uiScrollView.horizontalScrollBar.value = horizontalValue.Value;	
			}
			uiScrollView.UpdatePosition();
			
		}
	}
}
