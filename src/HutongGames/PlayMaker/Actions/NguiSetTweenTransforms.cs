/*
 * Points NGUI TweenTransform and TweenTransformCamera components on a target object at new start
 * and end transforms when the state is entered, then finishes. OnEnter resolves the target and
 * calls PlayTweeners. PlayTweeners reads the transforms of the from and to objects once, then
 * assigns them to every tween of both types whose group matches, optionally reaching into
 * children. Both component kinds receive the same pair, so one action retargets camera and
 * non-camera transform tweens together.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{

    [Tooltip("Store Type : Float,Int,Vector2,Vector3")]
    [ActionCategory("NGUI")]
    public class NguiSetTweenTransforms : FsmStateAction
    {
        [RequiredField]
        [Tooltip("The GameObject on which there is one or more NGUI tween.")]
        public FsmOwnerDefault tweenTarget;

        [Tooltip("If there are multiple tweens, you can choose which ones get activated by changing their group. Default is 0")]
        public FsmInt tweenGroup;
        public FsmGameObject from;
        [RequiredField]
        public FsmGameObject to;

        [Tooltip("Whether the tweens on the child game objects will be considered.")]
        public FsmBool includeChildren;


        public override void Reset()
        {
            tweenTarget = null;
            tweenGroup = null;
            includeChildren = false;
            from = null;
            to = null;
        }

        public override void OnEnter()
        {
            var target = Fsm.GetOwnerDefaultTarget(tweenTarget);
            if (target == null)
                return;

            PlayTweeners(target);
            Finish();
        }

        public void PlayTweeners(GameObject _tweenTarget)
        {
            //laod from
            Transform _from = from.Value != null ? from.Value.transform : null;
            Transform _to = to.Value.transform;

            var uiTweeners = includeChildren.Value
                                 ? _tweenTarget.GetComponentsInChildren<TweenTransform>()
                                 : _tweenTarget.GetComponents<TweenTransform>();

            foreach (var tweener in uiTweeners)
            {
                // Only tweens whose group equals tweenGroup are retargeted; the others keep their
                // transforms.
                if (tweener.tweenGroup != tweenGroup.Value)
                    continue;

                tweener.from = _from;
                tweener.to = _to;
            }

            // Camera transform tweens are gathered in a second pass that follows the same child
            // and group rules.
            var uiCameraTweeners = includeChildren.Value
                                 ? _tweenTarget.GetComponentsInChildren<TweenTransformCamera>()
                                 : _tweenTarget.GetComponents<TweenTransformCamera>();

            foreach (var tweener in uiCameraTweeners)
            {
                if (tweener.tweenGroup != tweenGroup.Value)
                    continue;

                tweener.from = _from;
                tweener.to = _to;
            }
        }
    }
}
