/*
 * Writes new start and end rotations into NGUI TweenRotation components on a target object when
 * the state is entered, then finishes at once. OnEnter resolves the owner-default target and hands
 * it to PlayTweeners. PlayTweeners gathers the tweens on the object, or on it and its children,
 * skips those whose group differs from tweenGroup, and overwrites their from and to. The end value
 * can be set outright or taken relative to the tween's start. For example, with Add and a to of
 * (0,90,0), a start of (0,45,0) gives an end of (0,135,0).
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("NGUI")]
    [Tooltip("Store Type : Float,Int,Vector2,Vector3")]
    public class NguiSetTweenRotation : FsmStateAction
    {
        /// <summary>
        /// Chooses how the to field becomes the tween's end: None copies it, while Add and Subtract
        /// offset the tween's from by it.
        /// </summary>
        public enum Operation
        {
            None,
            Add,
            Subtract,
        }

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

        public override void Reset()
        {
            operation = Operation.None;
            tweenTarget = null;
            tweenGroup = null;
            includeChildren = false;
            // Variables with no name read as None, so by default PlayTweeners leaves both tween
            // ends untouched unless a value is supplied.
            from = new FsmVector3 { UseVariable = true };
            to = new FsmVector3 { UseVariable = true };
        }

        public override void OnEnter()
        {
            var target = Fsm.GetOwnerDefaultTarget(tweenTarget);
            // With no target the action returns without calling Finish, so it never reaches
            // PlayTweeners.
            if (target == null)
                return;

            PlayTweeners(target);
            Finish();
        }

        public void PlayTweeners(GameObject _tweenTarget)
        {
            var uiTweeners = includeChildren.Value
                                 ? _tweenTarget.GetComponentsInChildren<TweenRotation>()
                                 : _tweenTarget.GetComponents<TweenRotation>();

            foreach (var tweener in uiTweeners)
            {
                if (tweener.tweenGroup != tweenGroup.Value)
                    continue;

                if (!from.IsNone)
                    tweener.from = from.Value;

                if (!to.IsNone)
                {
                    switch (operation)
                    {
                        case Operation.None:
                            tweener.to = to.Value;
                            break;
                        case Operation.Add:
                            // from is written just above, so Add and Subtract use the new start
                            // when one was given and the tween's existing start otherwise.
                            tweener.to = tweener.from + to.Value;
                            break;
                        case Operation.Subtract:
                            tweener.to = tweener.from - to.Value;
                            break;
                    }
                }
            }
        }
    }
}
