/*
 * Animates a progress bar between two numbers read from JSON, where a lookup table turns each
 * number into a level and a fraction within that level. When the start's level equals the table's
 * entry count, the bar is filled and the finish event fires at once. Otherwise the bar jumps to
 * the start fraction. If a TweenProgress sits on the bar and the two numbers differ, it then
 * tweens to the end fraction. When the numbers fall in different levels, the tween first runs to
 * full, sends lvUpEvent, then replays from empty to the end fraction. The action finishes right
 * away while the tween keeps running.
 */
using UnityEngine;

using DMSimpleJSON;
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("NGUI")]
    public class NguiSlidersFromTable : FsmStateAction
    {
        [RequiredField]
        public UIProgressBar progress;
        /// <summary>
        /// The TweenProgress taken from the bar in OnEnter; the completion callbacks reconfigure
        /// and replay it.
        /// </summary>
        TweenProgress value;
        public UILabel label;

        public FsmString fromJs, toJs, tableJs;
        public FsmEvent lvUpEvent;
        public FsmEvent finishEvent;

        public override void Reset()
        {
            progress = null;
            label = null;

            fromJs = "/JS/";
            toJs = "/JS/";
            tableJs = "/JS/";

            lvUpEvent = null;
            finishEvent = null;
        }

        public override void OnEnter()
        {
            var from = JsonPlaymaker.GetStringFromKey(fromJs.Value, Fsm).toInt();
            var to= JsonPlaymaker.GetStringFromKey(toJs.Value, Fsm).toInt();
            var table = JsonPlaymaker.GetJsonFromKey(tableJs.Value, Fsm) as JSONClass;

            var fromLv = Tables.GetLv(table, from);
            var toLv = Tables.GetLv(table, to);

            if (fromLv == table.Count)
            {
                progress.value = 1;
                FinishEvent();
                Finish();
                return;
            }

            value = progress.GetComponent<TweenProgress>();

            var fromRatio = Tables.GetRemainderRatio(table, from);
            var toRatio = Tables.GetRemainderRatio(table, to);

            progress.value = fromRatio;

            SetLabel();

            // Without a tween, or with equal numbers, the bar stays at the start fraction and
            // finishEvent is sent immediately.
            if (value == null || from == to)
            {
                FinishEvent();
                Finish();
                return;
            }

            if (fromLv == toLv)
            {
                // Within one level the tween simply runs from the start fraction to the end
                // fraction, e.g. 0.2 to 0.6.
                value.from = fromRatio;
                value.to = toRatio;
                value.tweenFactor = 0;
            
                if(finishEvent!= null)
                    EventDelegate.Add(value.onFinished, FinishEvent, true);

                value.PlayForward();
            }else{
                value.from = 0;
                value.to = 1;
                // A 0-to-1 range started at fromRatio continues the bar from where it stands, e.g.
                // from 0.7 on to full.
                value.tweenFactor = fromRatio;
                // This one-shot callback runs when the bar fills. It sends lvUpEvent and replays
                // the tween from empty to toRatio with no delay, then registers finishEvent for
                // the end of that second run. Only one level boundary is animated, however far
                // apart the levels are.
                EventDelegate.Add(value.onFinished, () =>
                {
                    Fsm.Event(lvUpEvent);

                    value.from = 0;
                    value.to = toRatio;
                    value.delay = 0;
                    value.ResetToBeginning();
                    value.tweenFactor = 0;
                    value.PlayForward();

                    if(finishEvent!= null)
                        EventDelegate.Add(value.onFinished, FinishEvent, true);

                    }, true);
            
                value.PlayForward();
            }

            Finish();
        }

        public override void OnUpdate()
        {
            SetLabel();
        }

        void SetLabel()
        {
            if (label == null)
                return;
        }

        void FinishEvent(){
            Fsm.Event(finishEvent);
        }
    }
}
