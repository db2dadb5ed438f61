/*
 * Sets the delay on each component of the named behaviour type whose tweenGroup matches, on the
 * target alone or on its children too, then finishes.
 */
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("NGUI")]
	[Tooltip("Store Type : Float,Int,Vector2,Vector3")] 
	public class NguiSetTweenDelay : FsmStateAction
	{
		[RequiredField]
		[Tooltip("The GameObject to activate/deactivate.")]
		public FsmOwnerDefault gameObject;
		
		[UIHint(UIHint.Script)]
		[RequiredField]
		public FsmString behaviour;
		
		public FsmInt tweenGroup;
		public FsmBool includeChild;

		public FsmFloat delay;
		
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
			
			// The type is resolved from its name with Type.GetType, and each found component is
			// cast to UITweener before use.
			var tweens = includeChild.Value ? go.GetComponentsInChildren(Type.GetType(behaviour.Value)) :
				go.GetComponents(Type.GetType(behaviour.Value));
			foreach (var child in tweens)
			{
				// Tweens in other groups are left alone; with group 0, only components whose
				// tweenGroup is 0 get the new delay.
				if (tweenGroup.Value != (child as UITweener).tweenGroup)
					continue;
				tween = (child as UITweener);
				tween.delay = delay.Value;
			}
			
			Finish();
		}
	}
}
