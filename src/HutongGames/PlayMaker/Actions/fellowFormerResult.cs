/*
 * Loads the fellow prefab named in the selected character info JSON through the game manager,
 * passing type 3 with zero upgrade value, grade and mileage and an empty name, then finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("CartoonDungeon")]
	public class fellowFormerResult : FsmStateAction
	{
        [RequiredField]
        public FsmString jsSelectObj;

        public FsmEvent cashSuccessEvent;
        public FsmEvent cashFailEvent;

        public override void Reset()
        {
            jsSelectObj = "/DB/selectCharacterInfo";
        }

        public override void OnEnter()
        {
            DMSimpleJSON.JSONNode jsonSelectObj;
            jsonSelectObj = JsonPlaymaker.GetJsonFromKey(jsSelectObj.Value, this.Fsm);

            int type = 3;
            gameMgr.instance.loadFellowPrefab(jsonSelectObj["prefab"].Value, type, 0, 0, string.Empty, 0);
            Finish();
		}
	}
}
