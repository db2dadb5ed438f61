/*
 * Plays one NGUI tween on a target object, chosen by component type name and tween group, with
 * options for direction, reset, starting factor and waiting for the end. OnEnter resolves the type
 * from the behaviour string and takes the first component of that type in the requested group. It
 * configures that tween and calls Play. When waiting is requested, a one-shot onFinished callback
 * sets IsFinish, and OnUpdate polls that flag to send waitFinishEvent or finish the action.
 * Otherwise the action finishes at once.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("NGUI")]
    [Tooltip("Store Type : Float,Int,Vector2,Vector3")]
    public class NguiTweenPlay : FsmStateAction
    {
        [RequiredField]
        [Tooltip("The GameObject to activate/deactivate.")]
        public FsmOwnerDefault gameObject;

        [UIHint(UIHint.Script)]
        [RequiredField]
        public FsmString behaviour;
        public FsmInt tweenGroup;
        public FsmBool playReverse;
        public FsmBool resetToBeginning;

        [HasFloatSlider(0, 1)]
        public FsmFloat setFactor;
        public FsmBool setCurrentValueToStart;
        public FsmBool setEndToFrom;

        public FsmBool waitFinish;
        public FsmEvent waitFinishEvent;

        /// <summary>
        /// Set by the tween's completion callback and polled by OnUpdate; cleared on each entry so
        /// a previous run cannot end this one early.
        /// </summary>
        bool IsFinish;

        public override void Reset()
        {
            tweenGroup = 0;
            setCurrentValueToStart = false;
            setFactor = new FsmFloat { UseVariable = true };
            behaviour = null;
            gameObject = null;
            playReverse = false;
            resetToBeginning = true;
            setEndToFrom = false;
            waitFinishEvent = null;
            waitFinish = false;
        }

        public override void OnEnter()
        {
            IsFinish = false;
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go == null)
            {
                Finish();
                return;
            }

            UITweener tw = null;
            // behaviour must be a type name that System.Type.GetType can resolve; each match is
            // cast to UITweener to compare its group.
            foreach (Object o in go.GetComponents(System.Type.GetType(behaviour.Value)))
            {
                if (tweenGroup.Value != (o as UITweener).tweenGroup)
                    continue;

                tw = o as UITweener;
                break;
            }

            if (tw == null)
            {
                Finish();
                return;
            }
            if(resetToBeginning.Value)
                tw.ResetToBeginning();

            // The completion callback is needed for any of these three options. With setEndToFrom,
            // it also copies the tween's finished value into its start.
            if (setEndToFrom.Value || waitFinishEvent != null || waitFinish.Value)
            {
                var onFinish = new EventDelegate(() =>
                    {
                        if (setEndToFrom.Value)
                            tw.SetStartToCurrentValue();
                        IsFinish = true;
                    });

                EventDelegate.Add(tw.onFinished, onFinish, true);
            }

            // Applied after the optional reset, so a factor such as 0.5 starts the tween halfway
            // instead of at the beginning.
            if (!setFactor.IsNone)
                tw.tweenFactor = setFactor.Value;

            tw.Play(!playReverse.Value);
            // Sampling at the current factor pushes that value onto the target right away, rather
            // than on the tween's next update.
            if (setCurrentValueToStart.Value)
                tw.Sample(tw.tweenFactor, false);

            // Without a wait, the action ends now and the tween carries on by itself.
            if(!waitFinish.Value && waitFinishEvent == null)
                Finish();
        }

        #region Update

        public override void OnUpdate()
        {
            // IsFinish is only set by the onFinished callback, so nothing happens here until the
            // tween completes.
            if (IsFinish)
            {
                if (waitFinishEvent != null)
                    Fsm.Event(waitFinishEvent);

                if (waitFinish.Value)
                    Finish();
            }
        }

        #endregion
    }
}
