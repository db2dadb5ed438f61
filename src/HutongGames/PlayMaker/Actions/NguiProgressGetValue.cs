/*
 * Reads a UIProgressBar's value into an FSM float variable. It does this once when the state is
 * entered, or on each update while everyFrame is set, so the variable follows the bar.
 */
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("NGUI")]
	[Tooltip("Store Type : Float,Int,Vector2,Vector3")]
	public class NguiProgressGetValue : FsmStateAction
	{
		[RequiredField]
		[Tooltip("The GameObject on which there is a UILabel")]
		[CheckForComponent(typeof(UIProgressBar))]
		public FsmOwnerDefault gameObject;

		[RequiredField]
		[UIHint(UIHint.Variable)]
		public FsmFloat value;
		
		[Tooltip("Repeat every frame while the state is active. Useful to change the text over time")]
		public bool everyFrame;
		
		/// <summary>
		/// Looked up once in OnEnter, so the per-frame reads skip the component search.
		/// </summary>
		private UIProgressBar uiProgress;

		public override void Reset()
		{
			gameObject = null;
			value = 0f;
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
			uiProgress = go.GetComponent<UIProgressBar>();
			
			if(uiProgress == null)
			{
				LogWarning("no UILabel");
				Finish();
				return;
			}
			
			SetProgress();
			if (!everyFrame)
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
			SetProgress();
		}

		/// <summary>
		/// The copy goes from bar to variable; NguiProgressSetValue does the reverse.
		/// </summary>
		private void SetProgress()
		{
			value.Value = uiProgress.value;
		}
	}
}
