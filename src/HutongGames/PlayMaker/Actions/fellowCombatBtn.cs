/*
 * Toggles whether one owned fellow takes part in combat. The button path and the list index both
 * come from jsSelectObj, which must be a numeric string. The fellow's combat flag in the user JSON
 * is flipped between 0 and 1, and the run button sprites are swapped to match.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("CartoonDungeon")]
	public class fellowCombatBtn : FsmStateAction
	{
        [RequiredField]
        public FsmString jsSelectObj;

        [RequiredField]
        public FsmString jsUserFellowInfo;

        [RequiredField]
        public FsmString runBtnPath;

        public override void Reset()
        {
            jsUserFellowInfo = "/DB/tables/user/fellowInfo";
        }

        public override void OnEnter()
        {
            string findGameObject = string.Format("{0}/{1}/fellowInfo/runbtn", runBtnPath.Value, jsSelectObj.Value);
            GameObject runBtnObj = GameObject.Find(findGameObject);
            UIButton runBtn = runBtnObj.GetComponent<UIButton>();

            DMSimpleJSON.JSONNode jsonSelectObj;
            jsonSelectObj = JsonPlaymaker.GetJsonFromKey(jsUserFellowInfo.Value, this.Fsm);

            int maxCombat = globalGameData.fellowMaxCombat;
            DMSimpleJSON.JSONArray userFellows = jsonSelectObj["fellowList"].AsArray;

            int selectIndex = int.Parse(jsSelectObj.Value);

            int nowUserFellowCombatCount = 0;
            // Counts every fellow with a non-zero combat flag, including the selected one if it is
            // already in combat.
            for (int i = 0; i < userFellows.Count; i++)
            {
                if(userFellows[i]["combat"].AsInt != 0)
                {
                    nowUserFellowCombatCount++;
                }
            }

            int userCombat = userFellows[selectIndex]["combat"].AsInt;

            // Only a flag of exactly 1 turns combat off; any other value, such as 0, goes to the
            // join branch.
            if (userCombat == 1)
            {
                userFellows[selectIndex]["combat"] = 0.ToString();
                runBtn.normalSprite = "13_upgrade_normal_04";
                runBtn.pressedSprite = "13_upgrade_select_05";
                runBtn.disabledSprite = "13_upgrade_disable_03";
            }
            else
            {
                // Joining is refused once the count reaches fellowMaxCombat: with a maximum of 3
                // and 3 fellows in combat, combatFail1 is shown and nothing changes.
                if(maxCombat <= nowUserFellowCombatCount)
                {
                    string message = stringMgr.instance.getJsonToStringData("combatFail1");
                    gameMgr.instance.systemMessage(message, 1.0f);
                    Finish();
                    return;
                }

                string fellow3dModel = userFellows[selectIndex]["prefab"].Value;
                string modeCombatFellow = string.Empty;
                // Joining is also refused when a player pool object already has the same name as
                // this fellow's prefab.
                for(int i = 0; i <gameMgr.instance.playerPool.Count; i++)
                {
                    modeCombatFellow = gameMgr.instance.playerPool[i].name;
                    if(modeCombatFellow.Equals(fellow3dModel))
                    {
                        string message = stringMgr.instance.getJsonToStringData("combatFail2");
                        gameMgr.instance.systemMessage(message, 1.0f);
                        Finish();
                        return;
                    }
                }
                //이미 전투에 참여해있는 수와 최대 참여 수 및 모델 프리팹 비교

                runBtn.normalSprite = "13_upgrade_normal_05";
                runBtn.pressedSprite = "13_upgrade_select_06";
                runBtn.disabledSprite = "13_upgrade_disable_04";
                // The flag is stored as the string "1", matching the "0" written when the fellow
                // leaves combat.
                userFellows[selectIndex]["combat"] = 1.ToString();
            }

            Finish();
		}
	}
}
