/*
 * Two reward buttons parse the selected object's name as an integer and pass it to the game
 * manager's step 0 or step 3 event reward. The first casts it to the step-one event type enum.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("CartoonDungeon")]
	public class eventPopStep0RewardBtn : FsmStateAction
    {
        public FsmGameObject selectObj;

        public override void Reset()
        {

        }

        public override void OnEnter()
        {
            GameObject nowObj = selectObj.Value;

            // A button name that is not a whole number makes int.Parse throw before Finish is
            // reached.
            gameMgr.instance.eventPopStep0Reward((eventMgr.EEVENTSTEP1_TYPE)(int.Parse(nowObj.name)));
            Finish();
        }
	}

    [ActionCategory("CartoonDungeon")]
    public class eventPopStep3RewardBtn : FsmStateAction
    {
        public FsmGameObject selectObj;

        public override void Reset()
        {

        }

        public override void OnEnter()
        {
            GameObject nowObj = selectObj.Value;

            gameMgr.instance.eventPopStep3Reward(int.Parse(nowObj.name));
            Finish();
        }
    }
}
