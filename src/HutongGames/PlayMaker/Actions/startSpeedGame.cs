/*
 * Playmaker action that starts speed mode unless gameSpeed is already 2 or more or the user's
 * speedTimeDelay is positive. Below player level 79 it starts at once; from level 79 a notice
 * popup offers it, and confirming opens a video ad that leads to cfViewComplete. Like the auto
 * action, OnExit removes this Fsm from JsonPlaymaker.jsonList.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("CartoonDungeon")]
    public class startSpeedGame : FsmStateAction
	{		
		public startSpeedGame()
		{
		}

		public override void OnEnter()
		{
            if(gameMgr.instance.gameSpeed >= 2 || CDTables.rootJson["tables"]["user"]["speedTimeDelay"].AsInt > 0)
            {
                Finish();
                return;
            }

            if (CDTables.rootJson["tables"]["user"]["player"]["lv"].AsInt >= 79)
            {
                gameMgr.instance.loadNoticePopupPrefab(stringMgr.instance.getJsonToStringData("cfBoost"), cfStart);
            }
            else
            {
                gameMgr.instance.speedGameStart(true, false, true);
            }
            
            Finish();
        }

        void cfStart()
        {
            gameMgr.instance.networkLoading(true);
            cfMgr.instance.startVideoAds(cfViewComplete, true);
        }

        /// <summary>
        /// Loading, pause and menu lock are cleared whether or not the ad succeeded; only a
        /// successful view shows the AdMob ad and starts speed mode, with the third argument false,
        /// unlike the direct path.
        /// </summary>
        void cfViewComplete(bool ok)
        {
            gameMgr.instance.pauseUnity(false);
            gameMgr.instance.setMenuLock(false);
            gameMgr.instance.networkLoading(false);
            if (ok)
            {

                cfMgr.instance.startAdmob(admobComplete);

                gameMgr.instance.speedGameStart(true, false, false);
            }
        }
        void admobComplete()
        {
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
