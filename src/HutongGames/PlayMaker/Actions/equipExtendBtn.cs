/*
 * Buys all remaining levels of one equipment tier at once. OnEnter reads the equipment table and
 * the player's level from the FSM's JSON, finds which numbered slot's extendBtn is the clicked
 * findObj, and hands that slot to quickLevelUp. quickLevelUp sums the gold cost of each remaining
 * level into one payment. If the payment succeeds, it writes the raised level back into the same
 * JSON node.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("CartoonDungeon")]
	public class equipExtendBtn : FsmStateAction
	{
        [RequiredField]
        public FsmString jsEquipList;

        public FsmString jsUserEquipLv;

        public FsmGameObject findObj;

        public FsmString gameObjectRootPath;

        public FsmBool weapon;

        int userEquipLevel;
        int userEquipMaxLevel;
        int MAXLEVEL = globalGameData.equipMaxLevel;
        DMSimpleJSON.JSONNode jsonEquipLv;
        numUnitAlphabet tempNum = new numUnitAlphabet();

        public override void Reset()
        {
            jsEquipList = "/DB/equip";
            jsUserEquipLv = "/DB/tables/user/player/weaponLv";
        }

        public override void OnEnter()
        {
            DMSimpleJSON.JSONNode jsonEquipList;
            jsonEquipList = JsonPlaymaker.GetJsonFromKey(jsEquipList.Value, this.Fsm);

            DMSimpleJSON.JSONArray array;

            array = jsonEquipList.AsArray;

            jsonEquipLv = JsonPlaymaker.GetJsonFromKey(jsUserEquipLv.Value, this.Fsm);
            userEquipLevel = jsonEquipLv.AsInt;


            GameObject root = GameObject.Find(@"/root/UI Root/uiCamera/main/ui/heroPanel");
            string findObjPath = string.Empty;

            MAXLEVEL = globalGameData.equipMaxLevel;
            userEquipMaxLevel = array.Count;

            // Slot count is the table length divided by MAXLEVEL, minus five: 600 rows with
            // MAXLEVEL 30 give 15 slots, indexed 0 to 14.
            int maxEquip = userEquipMaxLevel / MAXLEVEL - 5;

            for (int i = 0; i < maxEquip; i++)
            {
                findObjPath = string.Format(@"{0}/{1}/extendBtn", 
                    gameObjectRootPath.Value, i);

                GameObject extendBtn = GameObject.Find(findObjPath);

                // Only the slot whose button object is findObj is processed, and the highest index
                // is flagged as the last slot.
                if(findObj.Value == extendBtn)
                {
                    quickLevelUp(i, array, extendBtn, i == maxEquip - 1);
                }
            }

            Finish();
		}

        void quickLevelUp(int index, DMSimpleJSON.JSONArray node, GameObject obj, bool lastEquip)
        {
            int maxEquip = userEquipLevel / MAXLEVEL;
            int nowLevel = userEquipLevel % MAXLEVEL;

            if (lastEquip)
            {
                // The last slot counts from 85 in steps of 30: level 100 gives (100 - 85) % 30 =
                // 15, and a level below 85 is clamped to 0.
                nowLevel = (userEquipLevel - 85) % 30;
                if(nowLevel < 0)
                {
                    nowLevel = 0;
                }
                else
                {
                    maxEquip = 17;

                    if(userEquipLevel == 115)
                    {
                        maxEquip = 18;
                    }
                }

                // OnEnter also reads MAXLEVEL, and it reloads the value from globalGameData on
                // each enter.
                MAXLEVEL = 30;
            }
            else
            {
                if(maxEquip == 18)
                {
                    maxEquip = 17;
                }
            }


            //동일하게 증강해도, 남은 강화 횟수로 강화됨.
            numUnitAlphabet resultMoney = new numUnitAlphabet();
            string tmpUserMoney = "0";
            int addEquipLv = 0;
            // Sums one table row per remaining level, starting at the current level's row:
            // MAXLEVEL 30 and nowLevel 12 add 18 rows.
            for (int i = 0; i < MAXLEVEL - nowLevel; i++)
            {
                tmpUserMoney = node[userEquipLevel + i]["gold"].Value;
                tempNum.setStringToNum(tmpUserMoney);

                resultMoney += tempNum;
                addEquipLv++;
            }

            tmpUserMoney = resultMoney.getNumToString();

            // The whole sum is charged as one gold payment; on failure the FSM event is sent and
            // the stored level is left unchanged.
            if (gameMgr.instance.payment(globalGameData.payType.gold, 0, tmpUserMoney, null))
            {
                jsonEquipLv.AsInt = userEquipLevel + addEquipLv;

                Finish();
            }
            else
            {
                Fsm.Event("돈 없음");
            }
        }
    }
}
