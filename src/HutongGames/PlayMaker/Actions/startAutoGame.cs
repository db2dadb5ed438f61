/*
 * Playmaker action that starts auto play with the autoGameStart value, unless auto play is already
 * on or the user's autoTimeDelay is positive; in both cases it finishes in OnEnter, and OnExit
 * removes this Fsm from JsonPlaymaker.jsonList.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("CartoonDungeon")]
    public class startAutoGame : FsmStateAction
	{
        [RequiredField]
        public FsmBool autoGameStart;
		
		public startAutoGame()
		{
		}

		public override void OnEnter()
		{
            if(gameMgr.instance.isAutoGame || CDTables.rootJson["tables"]["user"]["autoTimeDelay"].AsInt > 0)
            {
                Finish();
                return;
            }

            gameMgr.instance.autoGameStart(autoGameStart.Value, 0);
            Finish();
        }

		public override void OnUpdate()
		{
		}

        public override void OnExit()
        {
            JsonPlaymaker.jsonList.Remove(Fsm);
        }
    }
}
