/*
 * Drives a row of sliders from one TweenValue so that a rising number fills them in order, each
 * whole unit filling one slider and showing its paired max widget. OnEnter caches each slider's
 * UISlider and tweens from the previous end to a number read from a JSON key. It also installs
 * ValueUpdate as the tween's callback. ValueUpdate splits the tweened value into a whole index and
 * a fraction. For example, 2.4 fills sliders 0 and 1, shows their widgets and sets slider 2 to
 * 0.4.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("NGUI")]
    public class NguiSlidersSwitch : FsmStateAction
    {
        [RequiredField]
        public TweenValue value;
        public FsmString jsTo;
        [CompoundArray("SliderLists", "UISlider", "Max Widget")]
        [RequiredField]
        public FsmGameObject[] sliders;
        public FsmGameObject[] maxWidget;

        public FsmEvent finishEvent;

        private UISlider[] uiSliders;

        /// <summary>
        /// The whole-number part seen on the last update, so the widgets are only rebuilt when the
        /// value crosses an integer.
        /// </summary>
        int oldTo;

        public override void Reset()
        {
            jsTo = "/JS/";
            value = null;
            sliders = null;
            maxWidget = null;
            finishEvent = null;
        }

        public override void OnEnter()
        {
            uiSliders = new UISlider[sliders.Length];
            for (int i = 0; i < sliders.Length; i++)
            {
                uiSliders[i] = sliders[i].Value.GetComponent<UISlider>();
            }

            // Starting from the old end lets a new target animate onward from where the previous
            // run stopped.
            oldTo = (int)value.to;

            value.from = value.to;
            value.to = JsonPlaymaker.GetStringFromKey(jsTo.Value, Fsm).toFloat();
            value.ResetToBeginning();
            value.PlayForward();

            value.callbackObject = ValueUpdate;

            Finish();
        }


        void ValueUpdate()
        {
            // Clamped to the slider count, so a value at or past the last slider marks every
            // slider full without indexing past the end.
            var to = Mathf.Clamp((int)value.thisVlaue, 0, maxWidget.Length);

            if (to != oldTo)
                MaxWidgetActive(to);

            if(to < maxWidget.Length)
                uiSliders[to].value = value.thisVlaue - to;

            oldTo = to;

            // finishEvent is sent when the tweened value equals the target.
            if (value.to == value.thisVlaue && finishEvent != null)
            {
                Fsm.Event(finishEvent);
            }
        }

        void MaxWidgetActive(int activeCount)
        {
            for (int i = 0; i < activeCount; i++)
            {
                if (!maxWidget[i].IsNone && maxWidget[i].Value != null)
                    maxWidget[i].Value.SetActive(true);
                uiSliders[i].value = 1;
            }

            for (int i = activeCount; i < maxWidget.Length; i++)
            {
                if (!maxWidget[i].IsNone && maxWidget[i].Value != null)
                    maxWidget[i].Value.SetActive(false);

                // The slider at activeCount is skipped here because ValueUpdate sets its fraction
                // right after.
                if(i != activeCount)
                    uiSliders[i].value = 0;
            }
        }
    }
}
