/*
 * Passes the JSON path held in jsSelectObj straight to the game manager's package dungeon open
 * completion, then finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("CartoonDungeon")]
	public class dungeonOpenComplete : FsmStateAction
	{

        [RequiredField]
        public FsmString jsSelectObj;

        public override void OnEnter()
        {
            gameMgr.instance.packageDungeonOpenComplete(jsSelectObj.Value);

			Finish();
		}
	}
}
