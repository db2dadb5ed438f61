/*
 * Sets NGUI's global sound volume to the given float when the state is entered, then finishes; the
 * volume defaults to 0.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("NGUI")]
    [Tooltip("Sets the Text used by the GUIText Component attached to a Game Object.")]

    public class NguiSoundSetVolume : FsmStateAction
    {
        public FsmFloat volume;

        public override void Reset()
        {
            volume = 0;
        }

        public override void OnEnter()
        {

            NGUITools.soundVolume = volume.Value;

            Finish();
        }
    }
}
