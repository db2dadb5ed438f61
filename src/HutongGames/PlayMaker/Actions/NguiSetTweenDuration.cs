/*
 * Follows the same flow as NguiSetTweenDelay but writes duration. Each component of the named
 * behaviour type whose tweenGroup matches, on the target alone or on its children too, gets the
 * FSM float.
 */
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("NGUI")]
	public class NguiSetTweenDuration : FsmStateAction
	{
		[RequiredField]
		public FsmOwnerDefault gameObject;
		
		[UIHint(UIHint.Script)]
		[RequiredField]
		public FsmString behaviour;
		
		public FsmInt tweenGroup;
		public FsmBool includeChild;

		public FsmFloat duration;
		
		public override void Reset()
		{
			tweenGroup = 0;
			behaviour = "UITweener";
			gameObject = null;
			includeChild = false;
			
		}
		
		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go == null)
			{
				Finish();
				return;
			}
			UITweener tween = null;
			
			var tweens = includeChild.Value ? go.GetComponentsInChildren(Type.GetType(behaviour.Value)) :
				go.GetComponents(Type.GetType(behaviour.Value));
			foreach (var child in tweens)
			{
				// A tween with a different tweenGroup keeps its current duration.
				if (tweenGroup.Value != (child as UITweener).tweenGroup)
					continue;
				tween = (child as UITweener);
				tween.duration = duration.Value;
			}
			
			Finish();
		}
	}
}
