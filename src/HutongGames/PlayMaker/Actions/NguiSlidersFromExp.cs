/*
 * Reads a current and a maximum value as strings from JSON keys and converts them to floats. It
 * shows them as "current / max" on an optional label, sets the progress bar to their ratio, then
 * finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("NGUI")]
    public class NguiSlidersFromExp : FsmStateAction
    {
        [RequiredField]
        public UIProgressBar progress;
        public UILabel label;

        public FsmString expJs;
        public FsmString maxJs;

        public override void Reset()
        {
            progress = null;
            label = null;

            expJs = "/JS/";
             maxJs = "/JS/";
        }

        public override void OnEnter()
        {
            var exp = JsonPlaymaker.GetStringFromKey(expJs.Value, Fsm).toFloat();
            var max = JsonPlaymaker.GetStringFromKey(maxJs.Value, Fsm).toFloat();
            if(label != null)
                label.text = string.Format("{0} / {1}", exp, max);

            // For example, 30 out of 120 sets the bar to 0.25.
            progress.value = exp/max;

            Finish();
        }

     
    }
}
