/*
 * Exchanges a fully levelled fellow for a random different fellow one tier higher, paid in
 * mileage. OnEnter prices the exchange and opens the upgrade popup with success as its callback.
 * success gathers candidates from the base fellow table, drops those already owned at maximum
 * upgrade, and picks one at random. It then charges the price and either raises the owned copy or
 * appends a new entry. Finally it removes the old fellow, refunds mileage from its upgrades, shows
 * the result and saves user data.
 */
using UnityEngine;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("CartoonDungeon")]
    public class fellowChangeGradeUpBtn : FsmStateAction
    {
        [RequiredField]
        public FsmString jsSelectObj;

        [RequiredField]
        public FsmString jsPlayDataObj;

        [RequiredField]
        public FsmString jsUserFellowListObj;

        [RequiredField]
        public FsmString jsBaseStateFellowListObj;

        /// <summary>
        /// Set in OnEnter and read later in success, so the price is fixed when the popup opens.
        /// </summary>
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
            // Real grade N reads entry N - 1, so grade 1 reads the first price.
            buyMileage = jsonPlayData["fellowUpgradeChangePrice"][grade - 1].AsLong;

            // fellowGradeUpBtn sets this same key to false before opening the same popup.
            jsonSelectObj["changeUpgrade"].AsBool = true;

            // Finish runs right after the popup is requested; the exchange itself happens only
            // when success is called back.
            gameMgr.instance.loadFellowUpgradePopupPrefab(success);

            Finish();
        }

        /// <summary>
        /// Re-reads the JSON nodes by path instead of reusing the OnEnter references, and checks
        /// the level again before anything is paid.
        /// </summary>
        void success()
        {
            DMSimpleJSON.JSONNode jsonSelectObj, jsonPlayData;
            jsonSelectObj = JsonPlaymaker.GetJsonFromKey(jsSelectObj.Value, this.Fsm);
            jsonPlayData = JsonPlaymaker.GetJsonFromKey(jsPlayDataObj.Value, this.Fsm);

            int level = jsonSelectObj["level"].AsInt;

            int maxLevel = jsonSelectObj["maxLevel"].AsInt;

            string message = string.Empty;

            // The fellow must be within one level of maxLevel: level 9 with maxLevel 10 passes,
            // while level 8 shows a notice instead.
            if (level + 1 < maxLevel)
            {
                message = stringMgr.instance.getJsonToStringData("fellowMaxLevelNeed");
                gameMgr.instance.loadNoticePopupPrefab(message, null);
                Finish();
                return;
            }

            string selectPrefab = jsonSelectObj["prefab"].Value;

            DMSimpleJSON.JSONNode jsonUserFellowList = JsonPlaymaker.GetJsonFromKey(jsUserFellowListObj.Value, this.Fsm);
            DMSimpleJSON.JSONArray userFellows = jsonUserFellowList.AsArray;

            List<string> grade6 = new List<string>();
            List<string> grade5 = new List<string>();
            List<string> grade4 = new List<string>();
            List<string> grade3 = new List<string>();

            DMSimpleJSON.JSONNode jsonBaseStateFellowList =
                JsonPlaymaker.GetJsonFromKey(jsBaseStateFellowListObj.Value, this.Fsm);
            DMSimpleJSON.JSONClass jsonBaseStateFellowListClass = jsonBaseStateFellowList as DMSimpleJSON.JSONClass;

            int baseGrade = 0;
            // Walks the base fellow table by index and files each changeable fellow's key one tier
            // above its base grade: base 2 into grade3, 3 into grade4 and 4 into grade5. Other
            // base grades are skipped.
            for (int i = 0; i < jsonBaseStateFellowListClass.Count; i++)
            {
                baseGrade = jsonBaseStateFellowListClass[i]["grade"].AsInt;

                

                if (jsonBaseStateFellowListClass[i]["isChangeGrade"].AsInt > 0)
                {
                    switch (baseGrade)
                    {
                        case 2:
                            grade3.Add(jsonBaseStateFellowListClass.GetKey(i));
                            break;

                        case 3:
                            grade4.Add(jsonBaseStateFellowListClass.GetKey(i));
                            break;

                        case 4:
                            grade5.Add(jsonBaseStateFellowListClass.GetKey(i));
                            break;
                    }
                }
            }

            // The selected fellow's own maxUpgrade serves as the cap for every owned fellow in the
            // check below.
            int maxFellowUpgradeValue = jsonBaseStateFellowList[selectPrefab]["maxUpgrade"].AsInt;

            string samePrefabCheck = string.Empty;
            for (int i = 0; i < userFellows.Count; i++)
            {
                // Owned fellows at or above that cap are removed from all three candidate lists,
                // so they cannot be drawn.
                if (userFellows[i]["upgradeValue"].AsInt >= maxFellowUpgradeValue)
                {
                    samePrefabCheck = userFellows[i]["prefab"].Value;

                    for (int j = 0; j < grade3.Count; j++)
                    {
                        if (grade3[j].Equals(samePrefabCheck))
                        {
                            grade3.Remove(samePrefabCheck);
                            break;
                        }
                    }

                    for (int j = 0; j < grade4.Count; j++)
                    {
                        if (grade4[j].Equals(samePrefabCheck))
                        {
                            grade4.Remove(samePrefabCheck);
                            break;
                        }
                    }

                    for (int j = 0; j < grade5.Count; j++)
                    {
                        if (grade5[j].Equals(samePrefabCheck))
                        {
                            grade5.Remove(samePrefabCheck);
                            break;
                        }
                    }
                }
            }

            string changeFellowPrefab = string.Empty;

            int randNum = 0;

            int userRealGrade = jsonSelectObj["userRealGrade"].AsInt;
            // Picks a random candidate one tier up, other than the selected prefab; real grades 3
            // to 6 all draw from grade5.
            switch (userRealGrade)
            {
                // Real grade 1 draws from grade3 after removing the selected prefab itself. An
                // empty list ends the action with a message, and nothing is charged.
                case 1:
                    grade3.Remove(selectPrefab);
                    if(grade3.Count == 0)
                    {
                        message = stringMgr.instance.getJsonToStringData("fellowMaxUpgradeValue");
                        gameMgr.instance.systemMessage(message, 5f);
                        Finish();
                        return;
                    }

                    randNum = Random.Range(0, grade3.Count);
                    changeFellowPrefab = grade3[randNum];
                    break;

                case 2:
                    grade4.Remove(selectPrefab);
                    if (grade4.Count == 0)
                    {
                        message = stringMgr.instance.getJsonToStringData("fellowMaxUpgradeValue");
                        gameMgr.instance.systemMessage(message, 5f);
                        Finish();
                        return;
                    }

                    randNum = Random.Range(0, grade4.Count);
                    changeFellowPrefab = grade4[randNum];
                    break;

                case 3:
                case 4:
                case 5:
                case 6:
                    grade5.Remove(selectPrefab);
                    if (grade5.Count == 0)
                    {
                        message = stringMgr.instance.getJsonToStringData("fellowMaxUpgradeValue");
                        gameMgr.instance.systemMessage(message, 5f);
                        Finish();
                        return;
                    }

                    randNum = UnityEngine.Random.Range(0, grade5.Count);
                    changeFellowPrefab = grade5[randNum];
                    break;
            }

            // Payment happens only after a candidate is chosen, and a failed payment returns
            // before any fellow data changes.
            if(!gameMgr.instance.payment(globalGameData.payType.mileage, (int)buyMileage, string.Empty, null))
            {
                Finish();
                return;
            }
                

            int type = 3;
            bool isAlreadyChange = false;
            int nextUpgradeValue = 0;
            int numGrade = 1;
            int diffGradePayRise = 0;
            
            // If the drawn prefab is already owned, that entry is upgraded in place instead of
            // adding a new one.
            for (int i = 0; i < userFellows.Count; i++)
            {
                if (userFellows[i]["prefab"].Value.Equals(changeFellowPrefab))
                {
                    int fellowGrade = userFellows[i]["grade"].AsInt;
                    int userGrade = jsonSelectObj["userRealGrade"].AsInt;

                    // New grade for the owned copy at real grade 3: an owned grade 4 stays 4, an
                    // owned grade 2 becomes 4, and an owned grade 3 also becomes 4.
                    if (fellowGrade > userGrade)
                    {
                        numGrade = fellowGrade;
                    }
                    else if (fellowGrade < userGrade)
                    {
                        numGrade = userGrade + 1;
                    }
                    else if (fellowGrade == userGrade)
                    {
                        numGrade = fellowGrade + 1;
                    }

                    // The upgrade count and grade are written only when the count is at most the
                    // cap. nextUpgradeValue keeps the new count and is passed on to
                    // loadFellowPrefab.
                    if (userFellows[i]["upgradeValue"].AsInt <= maxFellowUpgradeValue)
                    {
                        userFellows[i]["upgradeValue"].AsInt = userFellows[i]["upgradeValue"].AsInt + 1;
                        nextUpgradeValue = userFellows[i]["upgradeValue"].AsInt;
                        userFellows[i]["grade"].AsInt = numGrade;
                    }

                    // The selected fellow's upgradeValue minus one drives the refund below, so a
                    // value of 1 or less gives no refund.
                    diffGradePayRise = jsonSelectObj["upgradeValue"].AsInt - 1;
                    // During event step 1, this counts as a fellowUpgrade for the event's
                    // completion check.
                    if (eventMgr.instance.currentEventStep == eventMgr.EEVENTSTEP.eventStep1)
                    {
                        eventMgr.instance.eventStep1CompleteCheck(eventMgr.EEVENTSTEP1_TYPE.fellowUpgrade, 0, 0, true);
                    }

                    isAlreadyChange = true;
                    break;
                }
            }

            // Removes the exchanged fellow from the owned list; only the first entry with the same
            // prefab is removed.
            string prefab = jsonSelectObj["prefab"].Value;
            for (int i = 0; i < userFellows.Count; i++)
            {
                if (prefab.Equals(userFellows[i]["prefab"].Value))
                {
                    userFellows.Remove(i);
                    break;
                }
            }

            int payMileage = 0;

            // Refund for an in-place upgrade is fellowSellPrice at the selected fellow's grade
            // times (upgradeValue - 1): a sell price of 200 and upgradeValue 3 pay 400 mileage.
            if (isAlreadyChange && diffGradePayRise > 0)
            {
                int fellowGrade = jsonSelectObj["grade"].AsInt;
                int sellPrice = jsonPlayData["fellowSellPrice"][fellowGrade - 1].AsInt;

                payMileage = sellPrice * diffGradePayRise;

                gameMgr.instance.payRise(globalGameData.payType.mileage, payMileage, string.Empty, false, 3);
            }

            if (!isAlreadyChange)
            {
                // changeFellowPrefab is still empty when the real grade is outside 1 to 6; the buy
                // price just charged is then given back.
                if (changeFellowPrefab == string.Empty)
                {
                    gameMgr.instance.payRise(globalGameData.payType.mileage, (int)buyMileage, string.Empty, true, 10);
                }
                else
                {
                    // A newly gained fellow starts at level 0 with no upgrades and a combat flag
                    // of 0, one grade above the selected fellow's real grade.
                    numGrade = jsonSelectObj["userRealGrade"].AsInt + 1;
                    DMSimpleJSON.JSONClass json = new DMSimpleJSON.JSONClass();
                    json["prefab"] = changeFellowPrefab;
                    json["level"] = 0.ToString();
                    json["upgradeValue"] = 0.ToString();
                    json["grade"] = numGrade.ToString();
                    json["combat"] = 0.ToString();

                    int fellowGrade = jsonSelectObj["grade"].AsInt;
                    int sellPrice = jsonPlayData["fellowSellPrice"][fellowGrade - 1].AsInt;

                    // Here the refund uses the full upgradeValue instead of the minus-one count:
                    // price 200 and upgradeValue 3 pay 600.
                    payMileage = sellPrice * jsonSelectObj["upgradeValue"].AsInt;

                    gameMgr.instance.payRise(globalGameData.payType.mileage, payMileage, string.Empty, false, 3);

                    userFellows.Add(json);
                }
            }

            // The display name is the selected fellow's charName translated into the current
            // language.
            string characterName =
                CDTables.rootJson["language"]["arrayTranslation"][jsonSelectObj["charName"].Value][globalGameData.getLanguage()].Value;

            // nextUpgradeValue stays 0 when a new fellow was appended rather than an owned copy
            // raised.
            gameMgr.instance.loadFellowPrefab(changeFellowPrefab,
                type,
                nextUpgradeValue,
                numGrade,
                characterName,
                payMileage);

            // The info popup is destroyed and user data is sent only on the path that reaches
            // here, after all JSON changes.
            GameObject deleteObj = GameObject.Find("fellowInfoPopup");
            Object.Destroy(deleteObj);

            CDnetworkMgr.instance.requsetSetUserData(false);
        }
    }
}
