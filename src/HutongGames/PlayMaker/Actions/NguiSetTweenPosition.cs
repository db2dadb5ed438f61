/*
 * Rewrites the from and to vectors of TweenPosition components in one tween group on the target,
 * optionally including children. OnEnter resolves the target and calls PlayTweeners, which only
 * assigns the vectors. The new to is either absolute or an offset added to or subtracted from the
 * tween's from.
 */
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("NGUI")]
	[Tooltip("Store Type : Float,Int,Vector2,Vector3")]
	public class NguiSetTweenPosition : FsmStateAction
	{
		[RequiredField]
		[Tooltip("The GameObject on which there is one or more NGUI tween.")]
		public FsmOwnerDefault tweenTarget;
		
		[Tooltip("If there are multiple tweens, you can choose which ones get activated by changing their group. Default is 0")]
		public FsmInt tweenGroup;
		public FsmVector3 from;
		public Operation operation = Operation.None;
		public FsmVector3 to;
		[Tooltip("Whether the tweens on the child game objects will be considered.")]
		public FsmBool includeChildren;
		
		public enum Operation {None, Add, Subtract};
		
		public override void Reset()
		{
			operation = Operation.None;
			tweenTarget = null;
			tweenGroup = null;
			includeChildren = false;
			
			from = new FsmVector3(){ UseVariable = true};
			to = new FsmVector3(){ UseVariable = true};
			
		}
		
		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(tweenTarget);
			// A missing target returns without calling Finish.
			if (go == null)
				return;
			
			PlayTweeners(go);
			Finish();
		}
		
		public void PlayTweeners(GameObject _tweenTarget){
			var tweens = includeChildren.Value ? _tweenTarget.GetComponentsInChildren<TweenPosition>() :
				_tweenTarget.GetComponents<TweenPosition>();
			foreach (var curTween in tweens)
			{
				if (curTween.tweenGroup != tweenGroup.Value)
					continue;
				
				// from is written first, so when both are set, Add and Subtract offset the new
				// from rather than the old one.
				if(!from.IsNone)
					curTween.from = from.Value;
				if(!to.IsNone)
				{
					switch(operation)
					{
					case Operation.None:
						curTween.to = to.Value;
						break;
						
					// Example: from (10,0,0) and to (5,0,0) give to (15,0,0) with Add, or (5,0,0)
					// with Subtract.
					case Operation.Add:
						curTween.to = curTween.from + to.Value;
						break;
						
					case Operation.Subtract:
						curTween.to = curTween.from - to.Value;
						break;
					}
				}
			}
		}
	}
}
