/*
 * Raises an owned fellow's grade by one for a mileage price. OnEnter prices it from the selected
 * fellow's real grade, clears the change flag and opens the upgrade popup with success as its
 * callback. success checks the level and charges the price, then resets the owned entry's level to
 * 0 and raises its grade. It then shows the result with type 2, closes the info popup and saves
 * user data.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("CartoonDungeon")]
	public class fellowGradeUpBtn : FsmStateAction
	{
        [RequiredField]
        public FsmString jsSelectObj;

        [RequiredField]
        public FsmString jsPlayDataObj;

        [RequiredField]
        public FsmString jsUserFellowListObj;

        [RequiredField]
        public FsmString jsBaseStateFellowListObj;

        long buyMileage;

        public override void Reset()
        {
            jsSelectObj = string.Empty;

            jsPlayDataObj = "/DB/playData";
            jsUserFellowListObj = "/DB/tables/user/fellowInfo/fellowList";

            jsBaseStateFellowListObj = "/DB/baseStateFellowList/arrayFellow";
        }

        public override void OnEnter()
        {
            DMSimpleJSON.JSONNode jsonSelectObj, jsonPlayData;
            jsonSelectObj = JsonPlaymaker.GetJsonFromKey(jsSelectObj.Value, this.Fsm);
            jsonPlayData = JsonPlaymaker.GetJsonFromKey(jsPlayDataObj.Value, this.Fsm);

            int grade = jsonSelectObj["userRealGrade"].AsInt;
            // Same indexing as the exchange action but from fellowUpgradePrice: real grade 2 reads
            // the second price.
            buyMileage = jsonPlayData["fellowUpgradePrice"][grade - 1].AsLong;

            jsonSelectObj["changeUpgrade"].AsBool = false;

            gameMgr.instance.loadFellowUpgradePopupPrefab(success);

            Finish();
		}

        void success()
        {
            DMSimpleJSON.JSONNode jsonSelectObj, jsonPlayData;
            jsonSelectObj = JsonPlaymaker.GetJsonFromKey(jsSelectObj.Value, this.Fsm);
            jsonPlayData = JsonPlaymaker.GetJsonFromKey(jsPlayDataObj.Value, this.Fsm);

            int level = jsonSelectObj["level"].AsInt;

            int maxLevel = jsonSelectObj["maxLevel"].AsInt;

            string message = string.Empty;

            // Level must be at least maxLevel - 1: level 19 with maxLevel 20 passes, while 18
            // shows the notice.
            if (level + 1 < maxLevel)
            {
                message = stringMgr.instance.getJsonToStringData("fellowMaxLevelNeed");
                gameMgr.instance.loadNoticePopupPrefab(message, null);
                Finish();
                return;
            }

            // Nothing in the fellow list changes if the payment fails.
            if (!gameMgr.instance.payment(globalGameData.payType.mileage, (int)buyMileage, string.Empty, null))
            {
                Finish();
                return;
            }

            DMSimpleJSON.JSONNode jsonUserFellowList = JsonPlaymaker.GetJsonFromKey(jsUserFellowListObj.Value, this.Fsm);
            DMSimpleJSON.JSONArray userFellows = jsonUserFellowList.AsArray;

            int type = 2;

            string prefab = jsonSelectObj["prefab"].Value;
            DMSimpleJSON.JSONArray array = jsonUserFellowList.AsArray;
            int upgradeValue = 0;
            int numGrade = 1;

            // Only the first owned entry with the same prefab is changed: a grade 3 entry becomes
            // grade 4 with its level reset to 0, and its upgradeValue is kept.
            for (int i = 0; i < array.Count; i++)
            {
                if (array[i]["prefab"].Value.Equals(prefab))
                {
                    array[i]["level"].AsInt = 0;
                    upgradeValue = array[i]["upgradeValue"].AsInt;
                    numGrade = array[i]["grade"].AsInt + 1;
                    array[i]["grade"].AsInt = numGrade;

                    break;
                }
            }

            string characterName =
                CDTables.rootJson["language"]["arrayTranslation"][jsonSelectObj["charName"].Value][globalGameData.getLanguage()].Value;

            // numGrade stays 1 and upgradeValue stays 0 when no owned entry matches the prefab.
            gameMgr.instance.loadFellowPrefab(prefab,
                type,
                upgradeValue,
                numGrade,
                characterName,
                0);

            GameObject deleteObj = GameObject.Find("fellowInfoPopup");
            Object.Destroy(deleteObj);

            CDnetworkMgr.instance.requsetSetUserData(false);
        }
	}
}
