/*
 * Manages relics and several reward and popup screens for the game manager, and reads all of its
 * data from the CDTables JSON tree. checkRelic and relicRandom build the same list of candidate
 * relic indices from relicArray and drop the ones the user already owns. checkRelic then reports
 * whether any candidate remains, while relicRandom picks one at random, stores it in relicIndex
 * and writes level 1 into the user's relic table. relicInit and relicUserListPopupInitializeInit
 * walk the owned relics and hand each row to relicRowInit, which fills its labels, price and
 * buttons and appends a sort key to relicSortList; both callers clear that list first. The reward
 * view methods page four or five slots over a reward array, and the load methods instantiate popup
 * prefabs at the popupPoision anchor of whichever UI root matches the screen orientation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DMSimpleJSON;

public partial class gameMgr : MonoBehaviour
{
    public bool checkRelic()
    {
        // Substring(4) strips the leading "/DB/", so GetData receives "tables/user/relic"; every
        // table lookup in this file uses this same pattern.
        string findPath = "/DB/tables/user/relic";
        findPath = findPath.Substring(4);

        JSONNode userRelic = CDTables.instance.GetData(findPath);
        // The cast yields null when the node is missing or is not a JSON object, and the check
        // below treats that as a user who has never owned a relic.
        JSONClass userRelicInfo = userRelic as JSONClass;

        if (userRelicInfo == null)
        {
            //최초일상황 리턴
            return true;
        }

        findPath = "/DB/relicInfo/relicArray";
        findPath = findPath.Substring(4);

        JSONNode jsonTable = CDTables.instance.GetData(findPath);
        JSONArray jsonArray = jsonTable.AsArray;


        // Candidate relic indices are kept as strings to match the keys of the user relic object.
        // The rules mirror relicRandom with cheatAll false, so a true result here predicts that
        // relicRandom can pick something from the same tables.
        List<string> randomData = new List<string>();

        for (int i = 0; i < jsonArray.Count; ++i)
        {
            if (jsonArray[i]["rare"].AsInt == 0)//노말값일경우엔 넣기
            {
                randomData.Add(i.ToString());
            }

            // This text key admits the relic whatever its rarity.
            if (jsonArray[i]["text"].Value == "relic_text_str68")
            {
                randomData.Add(i.ToString());
            }

            // Each of the three event checks admits relics whose eventType is above zero, but only
            // while that event is the active gameEventType; with no matching event, such relics
            // stay out unless a rule above admits them.
            if (globalGameData.gameEventType == globalGameData.eventType.halloween2017
                && jsonArray[i]["eventType"].AsInt > 0)
            {
                randomData.Add(i.ToString());
            }
            if (globalGameData.gameEventType == globalGameData.eventType.firstSnow2017
                 && jsonArray[i]["eventType"].AsInt > 0)
            {
                randomData.Add(i.ToString());
            }
            if (globalGameData.gameEventType == globalGameData.eventType.event2018
                 && jsonArray[i]["eventType"].AsInt > 0)
            {
                randomData.Add(i.ToString());
            }
        }

        //userTable에서 얻은 테이블을 이전에 만들었던 리스트에서 지워주어야 한다.

        for (int i = 0; i < userRelicInfo.Count; ++i)
        {
            // Owned relics are keyed by the same index string, so owning key "12" removes
            // candidate "12".
            randomData.Remove(userRelicInfo.GetKey(i));
        }

        if (randomData.Count > 0)
        {
            return true;
        }

        // With no candidate left, the relicFail text is shown through systemMessage and false is
        // returned, which makes loadRelicPopupPrefab stop before opening anything.
        string systemMessage = stringMgr.instance.getJsonToStringData("relicFail");
        this.systemMessage(systemMessage, 1.0f);
        return false;
    }

    /// <summary>
    /// cheatAll admits every relic whatever its rarity. jsUserRelic may be null, and in that case
    /// the pick is written straight into CDTables.rootJson instead.
    /// </summary>
    public bool relicRandom(JSONArray jsArray, JSONClass jsUserRelic, bool cheatAll = false)
    {
        //최초 유물을 얻을떄
        List<string> randomData = new List<string>();

        for (int i = 0; i < jsArray.Count; ++i)
        {
            if (jsArray[i]["rare"].AsInt == 0 || cheatAll)//노말값일경우엔 넣기
            {
                randomData.Add(i.ToString());
            }

            // The rules are checked one by one and independently, so a normal relic that also
            // matches this text key or an active event is listed twice and is twice as likely to
            // be drawn.
            if (jsArray[i]["text"].Value == "relic_text_str68")
            {
                randomData.Add(i.ToString());
            }

            if (globalGameData.gameEventType == globalGameData.eventType.halloween2017
                && jsArray[i]["eventType"].AsInt > 0)
            {
                randomData.Add(i.ToString());
            }
            if (globalGameData.gameEventType == globalGameData.eventType.firstSnow2017
                 && jsArray[i]["eventType"].AsInt > 0)
            {
                randomData.Add(i.ToString());
            }
            if (globalGameData.gameEventType == globalGameData.eventType.event2018
                 && jsArray[i]["eventType"].AsInt > 0)
            {
                randomData.Add(i.ToString());
            }
            
        }

        //userTable에서 얻은 테이블을 이전에 만들었던 리스트에서 지워주어야 한다.

        if(jsUserRelic != null)
        {
            for (int i = 0; i < jsUserRelic.Count; ++i)
            {
                randomData.Remove(jsUserRelic.GetKey(i));
            }
        }

        if (randomData.Count > 0)
        {
            // Range with int arguments excludes its upper bound, so random is always a valid
            // position; with 4 candidates it is 0 to 3.
            int random = UnityEngine.Random.Range(0, randomData.Count);
            // The chosen index string is kept in the relicIndex field, which getRelicIndex returns
            // to other code.
            relicIndex = randomData[random];

            if (jsUserRelic != null)
            {
                // Setting lv to "1" adds the relic to the passed user object at level 1.
                jsUserRelic[relicIndex]["lv"] = "1";

                int relicNumber;
                // TryParse leaves relicNumber at 0 for a non-numeric key, so only the key "67"
                // enters the auto skill block.
                int.TryParse(relicIndex, out relicNumber);

                if(relicNumber == 67)
                {
                    // For relic 67, the stored autoSkillOnOff preference is reset to 0 and saved
                    // before the auto skill view and routine are turned on.
                    PlayerPrefs.SetInt(globalGameData.autoSkillOnOff, 0);
                    PlayerPrefs.Save();

                    autoSkillView(true);
                    autoSkillStart(true);
                }
            }
            else
            {
                // When user.relic holds a plain null value rather than an object, the key is
                // removed first so that the assignment below builds a fresh relic object holding
                // the new key.
                if(CDTables.rootJson["tables"]["user"]["relic"].Value == "null")
                {
                    CDTables.rootJson["tables"]["user"].Remove("relic");
                }

                CDTables.rootJson["tables"]["user"]["relic"][relicIndex]["lv"] = "1";
            }

            // relicManager.relicUpdate runs only on success, after the user data already holds the
            // new relic.
            relicManager.instance.relicUpdate();
            return true;
        }
        //이미 유물을 다 얻은경우클었을경우

        string systemMessage = stringMgr.instance.getJsonToStringData("relicFail");
        this.systemMessage(systemMessage, 1.0f);

        // On failure relicIndex is cleared, so getRelicIndex returns an empty string rather than
        // an earlier pick.
        relicIndex = string.Empty;
        return false;
    }

    public string getRelicIndex()
    {
        return relicIndex;
    }

    /// <summary>
    /// Fills the relic list popup. It first sets the four currency labels, then, if the user owns
    /// relics, the owned/total count and one row per owned relic.
    /// </summary>
    public void relicUserListPopupInitializeInit()
    {
        string findPath = "/DB/relicInfo/relicArray";
        findPath = findPath.Substring(4);

        JSONNode jsonTable = CDTables.instance.GetData(findPath);

        findPath = "/DB/tables/user";
        findPath = findPath.Substring(4);

        JSONNode userTable = CDTables.instance.GetData(findPath);
        JSONNode userRelic = userTable["relic"];

        // The popup must already be active in the scene, because every lookup below starts from
        // this panel.
        GameObject panel = GameObject.Find("relicUserListPopup/panel");

        // 보유금액 출력
        Transform pay1 = panel.transform.FindChild("pay1/label");
        Transform pay2 = panel.transform.FindChild("pay2/label");
        Transform pay3 = panel.transform.FindChild("pay3/label");
        Transform pay4 = panel.transform.FindChild("pay4/label");

        // The currency labels are set before the empty check, so they update even for a user who
        // owns no relics.
        gameObjectSetMgr.instance.setGameObjectLabel(pay1, userTable["cash"].Value);
        gameObjectSetMgr.instance.setGameObjectLabel(pay2, userTable["mapae"].Value);
        gameObjectSetMgr.instance.setGameObjectLabel(pay3, userTable["history"]["highMapae"].Value);
        gameObjectSetMgr.instance.setGameObjectLabel(pay4, userTable["history"]["eventPay"].Value);

        if (userRelic == null || userRelic.Count == 0)
        {
            return;
        }

        JSONArray jsonArray = jsonTable.AsArray;
        JSONClass userRelicInfo = userRelic as JSONClass;

        Transform countTr = panel.transform.FindChild("count");
        // The count label reads owned over total; three owned relics out of seventy table entries
        // shows "3/70".
        string str = string.Format("{0}/{1}", userRelicInfo.Count, jsonArray.Count);

        gameObjectSetMgr.instance.setGameObjectLabel(countTr, str);

        if (userRelicInfo == null)
        {
            return;
        }

        // The list is cleared before rebuilding because relicRowInit appends one entry per row.
        relicSortList.Clear();


        int index = 0;
        string key = string.Empty;

        Transform scroll = panel.transform.FindChild("relicScorll");
        for (int i = 0; i < userRelicInfo.Count; ++i)
        {
            key = userRelicInfo.GetKey(i);
            // Each key is both the index into relicArray and the name of the row object under
            // relicScorll, so key "5" fills child "5" with relicArray[5].
            index = int.Parse(key);

            // Negative keys are skipped and get no row.
            if (index < 0)
            {
                continue;
            }

            Transform relicScroll = scroll.FindChild(index.ToString());
            relicRowInit(i, index, jsonArray[index], userRelicInfo[key], relicScroll.gameObject);
        }
    }

    /// <summary>
    /// Does the same row fill as the popup, but for the relic panel in the main UI, where rows are
    /// found by absolute path under relicScorll.
    /// </summary>
    public void relicInit()
    {
        string findPath = "/DB/relicInfo/relicArray";
        findPath = findPath.Substring(4);

        JSONNode jsonTable = CDTables.instance.GetData(findPath);

        findPath = "/DB/tables/user/relic";
        findPath = findPath.Substring(4);

        JSONNode userRelic = CDTables.instance.GetData(findPath);

        // When there are no relics, the method returns before the clear below, so the panel and
        // relicSortList keep what they held.
        if (userRelic == null || userRelic.Count == 0)
        {
            return;
        }

        JSONArray jsonArray = jsonTable.AsArray;
        JSONClass userRelicInfo = userRelic as JSONClass;

        if (userRelicInfo == null)
        {
            return;
        }

        relicSortList.Clear();

        string parentPath = "/root/UI Root/uiCamera/main/ui/relicPanel/relicScorll";

        int index = 0;
        string key = string.Empty;
        string path = string.Empty;

        for (int i = 0; i < userRelicInfo.Count; ++i)
        {
            key = userRelicInfo.GetKey(i);
            index = int.Parse(key);

            // The path is parentPath followed by the index, so index 12 looks up
            // ".../relicScorll/12".
            path = string.Format("{0}/{1}", parentPath, index);
            GameObject scrollObj = GameObject.Find(path);

            if (index < 0)
            {
                continue;
            }
            relicRowInit(i, index, jsonArray[index], userRelicInfo[key], scrollObj);
        }
    }

    /// <summary>
    /// Writes one relic row and records its sort key. node is the relicArray entry and
    /// userRelicNode is the user's entry. The parameter relicIndex shadows the field of the same
    /// name, so the arithmetic at the end leaves the field untouched.
    /// </summary>
    private void relicRowInit(int index, int relicIndex, JSONNode node, JSONNode userRelicNode, GameObject obj)
    {
        Transform iconTr = obj.transform.FindChild("relicIcon");
        UISprite iconSlot = iconTr.GetComponent<UISprite>();
        iconSlot.spriteName = node["icon"].Value;

        Transform nameTr = obj.transform.FindChild("name");
        UILabel nameLa = nameTr.GetComponent<UILabel>();
        nameLa.text = CDTables.rootJson["language"]["arrayTranslation"][node["name"].Value][globalGameData.getLanguage()].Value;

        Transform spciTr = obj.transform.FindChild("spec1");
        UILabel specLa = spciTr.GetComponent<UILabel>();

        Transform lvTr = obj.transform.FindChild("lv");
        UILabel lvLa = lvTr.GetComponent<UILabel>();

        Transform btnTr = obj.transform.FindChild("btn");
        UIButton btn = btnTr.GetComponent<UIButton>();
        // The upgrade button and its value label and icon are switched back on at each call, so a
        // row's earlier state does not carry over.
        btn.isEnabled = true;

        Transform btnMax = obj.transform.FindChild("maxBtn");
        UIButton maxBtn = btnMax.GetComponent<UIButton>();

        Transform btnValue = obj.transform.FindChild("btn/value");
        UILabel valueslot = btnValue.GetComponent<UILabel>();
        valueslot.gameObject.SetActive(true);

        Transform btnIcon = obj.transform.FindChild("btn/icon");
        UISprite iconBtnSlot = btnIcon.GetComponent<UISprite>();
        iconBtnSlot.gameObject.SetActive(true);

        int payType = node["type"].AsInt;
        int rare = node["rare"].AsInt;
        int level = userRelicNode["lv"].AsInt;

        // When the user entry has no maxLevel, the table's maxLevel is written into it.
        if (userRelicNode["maxLevel"] == null)// 옛날버젼 유저준비때문에
            userRelicNode["maxLevel"].AsInt = node["maxLevel"].AsInt;

        int maxLevel = userRelicNode["maxLevel"].AsInt;

        // The stored maxLevel is raised to the table value when the table's is higher but is never
        // lowered; stored 10 with table 15 becomes 15 in the user data.
        if (maxLevel < node["maxLevel"].AsInt)
        {
            userRelicNode["maxLevel"].AsInt = node["maxLevel"].AsInt;
            maxLevel = node["maxLevel"].AsInt;
        }

        // The price depends on payType. Gold shows payValue as it is, cash and event currency
        // multiply it by level, and the two mapae types multiply by level up to the table maxLevel
        // and charge more for each level past it.
        string payValue = node["payValue"].Value;

        if (payType == (int)globalGameData.payType.gold)
        {
            iconBtnSlot.spriteName = "19_gold_icon_00";
            valueslot.text = payValue;
        }
        else if (payType == (int)globalGameData.payType.cash)
        {
            iconBtnSlot.spriteName = "21_jewelry_icon_00";
            // For example, payValue 20 at level 3 shows 60.
            valueslot.text = (int.Parse(payValue) * level).ToString();
        }
        else if (payType == (int)globalGameData.payType.eventType)
        {
            iconBtnSlot.spriteName = "eventPay";
            valueslot.text = (int.Parse(payValue) * level).ToString();
        }
        else if (payType == (int)globalGameData.payType.highMapae)
        {
            iconBtnSlot.spriteName = "highMapae";

            // Past the table maxLevel, each extra level costs ten times payValue: payValue 5,
            // maxLevel 10 and level 12 give 5*10 + 5*2*10 = 150.
            if (node["maxLevel"].AsInt <= level)
            {
                int tempPayValue = int.Parse(payValue);
                valueslot.text = (tempPayValue * node["maxLevel"].AsInt + tempPayValue * (level - node["maxLevel"].AsInt) * 10).ToString();
            }
            else
            {
                valueslot.text = (int.Parse(payValue) * level).ToString();
            }
        }
        else if (payType == (int)globalGameData.payType.mapae)
        {
            iconBtnSlot.spriteName = "20_Mapae_icon_00";
            // This uses the same split with a factor of 100: payValue 5, maxLevel 10 and level 12
            // give 50 + 1000 = 1050.
            if (node["maxLevel"].AsInt <= level)
            {
                int tempPayValue = int.Parse(payValue);
                valueslot.text = (tempPayValue * node["maxLevel"].AsInt + tempPayValue * (level - node["maxLevel"].AsInt) * 100).ToString();
            }
            else
            {
                valueslot.text = (int.Parse(payValue) * level).ToString();
            }
        }

        lvLa.text = string.Format("Lv {0}/{1}", level, maxLevel);

        float initValue = node["initValue"].AsFloat;
        float upgradeValue = node["upgradeValue"].AsFloat;
        // The effect grows linearly from level 1, so initValue 2, upgradeValue 0.5 and level 5
        // give 2 + 0.5*4 = 4. That value fills the {0} of the translated text, which is prefixed
        // with an NGUI color tag.
        float rewardValue = initValue + (upgradeValue * (level - 1));
        specLa.text = "[9FAFB0]" + string.Format(CDTables.rootJson["language"]["arrayTranslation"][node["text"].Value][globalGameData.getLanguage()].Value, rewardValue);

        btn.gameObject.SetActive(true);
        maxBtn.gameObject.SetActive(false);

        // At or above maxLevel, the upgrade button is swapped for the max button.
        if (level >= maxLevel)
        {
            btn.gameObject.SetActive(false);
            maxBtn.gameObject.SetActive(true);
        }

        // The sort key adds rare*1000 to the relic index, plus 10000 more when the relic is
        // exactly at maxLevel. Relic 7 with rare 2 gives 12007 at max and 2007 below it.
        relicIndex += (rare * 1000);
        relicSortInfo relic = new relicSortInfo();

        if (maxLevel == level)
        {
            relicIndex += 10000;
        }

        relic.index = relicIndex;
        relic.tr = obj.transform;


        relicSortList.Add(relic);
    }

    public void endDoorAniStart(float endTime)
    {
        StartCoroutine(endDoorAni(endTime));
    }

    private IEnumerator endDoorAni(float endTime)
    {
        // The wait shrinks as gameSpeed grows: endTime 3 at gameSpeed 2 waits 1.5 seconds of
        // scaled time before doorObj is hidden.
        yield return new WaitForSeconds(endTime / gameSpeed);
        doorObj.SetActive(false);
    }

    /// <summary>
    /// Shows five slots starting at array entry currentPage. Slot i shows entry currentPage + i,
    /// and a slot past the end of the array gets a null node and is hidden.
    /// </summary>
    public void stoneDestoryRewardViewUiUpdate(int currentPage, JSONArray array)
    {
        GameObject rewardView = GameObject.Find("/root/UI Root/uiCamera/main/ui/warPanel/stoneRewardView");

        JSONNode dataInfo = null;

        for (int i = 0; i < 5; ++i)
        {
            Transform tr = rewardView.transform.FindChild(i.ToString());
            tr = tr.transform.FindChild("obj");

            dataInfo = null;
            // For example, currentPage 10 with 12 entries fills slots 0 and 1 and hides slots 2 to
            // 4.
            if (currentPage + i < array.Count)
            {
                dataInfo = array[currentPage + i];
            }

            stoneDestoryRewardInit(currentPage + i, currentPage, tr, dataInfo);
        }
    }

    /// <summary>
    /// Fills one slot with both rewards of a stone entry: mapaeReward in pay and cashReward in
    /// pay1, with fellow and relic hidden.
    /// </summary>
    private void stoneDestoryRewardInit(int index, int currentPage, Transform Tr, JSONNode node)
    {
        if (node == null)
        {
            Tr.gameObject.SetActive(false);
            return;
        }

        Tr.gameObject.SetActive(true);

        string stoneStep = stringMgr.instance.getJsonToStringData("stoneStep");
        // The stage label is the one-based index followed by the stoneStep text, so index 10 shows
        // "11" and then that text.
        stoneStep = string.Format("{0}{1}", index + 1, stoneStep);

        Transform Stage = Tr.FindChild("stage");
        gameObjectSetMgr.instance.setGameObjectLabel(Stage, stoneStep);

        //현재 위치 셋팅
        Transform nowIcon = Tr.FindChild("nowIcon");
        // Only the first slot of the page has an index equal to currentPage, so nowIcon marks that
        // slot alone.
        nowIcon.gameObject.SetActive(currentPage == index);

        Transform pay1 = Tr.FindChild("pay1");
        pay1.gameObject.SetActive(true);


        Transform pay = Tr.FindChild("pay");
        Transform fellow = Tr.FindChild("fellow");
        Transform relic = Tr.FindChild("relic");

        fellow.gameObject.SetActive(false);
        relic.gameObject.SetActive(false);


        int value = node["mapaeReward"].AsInt;
        int type = (int)globalGameData.payType.mapae;
        Transform icon = pay.FindChild("rewardIcon");
        Transform lab = pay.FindChild("reward");

        gameObjectSetMgr.instance.setGameObjectLabel(lab, value.ToString());
        gameObjectSetMgr.instance.setGameObjectSprite(icon, getPayIcon(type));


        value = node["cashReward"].AsInt;
        type = (int)globalGameData.payType.cash;
        icon = pay1.FindChild("rewardIcon");
        lab = pay1.FindChild("reward");

        gameObjectSetMgr.instance.setGameObjectLabel(lab, value.ToString());
        gameObjectSetMgr.instance.setGameObjectSprite(icon, getPayIcon(type));
    }

    /// <summary>
    /// Pages the same five slots as the destroy view but fills them through stoneDefenceRewardInit.
    /// </summary>
    public void stoneDefenceRewardViewUiUpdate(int currentPage, JSONArray array)
    {
        GameObject rewardView = GameObject.Find("/root/UI Root/uiCamera/main/ui/warPanel/stoneRewardView");

        JSONNode dataInfo = null;

        for (int i = 0; i < 5; ++i)
        {
            Transform tr = rewardView.transform.FindChild(i.ToString());
            tr = tr.transform.FindChild("obj");

            dataInfo = null;
            if (currentPage + i < array.Count)
            {
                dataInfo = array[currentPage + i];
            }

            stoneDefenceRewardInit(currentPage + i, currentPage, tr, dataInfo);
        }
    }

    /// <summary>
    /// Shows a single reward whose icon comes from the entry's payType; pay1, fellow and relic stay
    /// hidden.
    /// </summary>
    private void stoneDefenceRewardInit(int index, int currentPage, Transform Tr, JSONNode node)
    {
        if (node == null)
        {
            Tr.gameObject.SetActive(false);
            return;
        }

        Tr.gameObject.SetActive(true);

        string stoneStep = stringMgr.instance.getJsonToStringData("stoneStep");
        stoneStep = string.Format("{0}{1}", index + 1, stoneStep);

        Transform Stage = Tr.FindChild("stage");
        gameObjectSetMgr.instance.setGameObjectLabel(Stage, stoneStep);

        //현재 위치 셋팅
        Transform nowIcon = Tr.FindChild("nowIcon");
        nowIcon.gameObject.SetActive(currentPage == index);

        Transform pay1 = Tr.FindChild("pay1");
        pay1.gameObject.SetActive(false);


        Transform pay = Tr.FindChild("pay");
        Transform fellow = Tr.FindChild("fellow");
        Transform relic = Tr.FindChild("relic");

        int value = node["payValue"].AsInt;

        pay.gameObject.SetActive(false);
        fellow.gameObject.SetActive(false);
        relic.gameObject.SetActive(false);

        int type = node["payType"].AsInt;
        Transform icon = pay.FindChild("rewardIcon");
        Transform lab = pay.FindChild("reward");

        gameObjectSetMgr.instance.setGameObjectLabel(lab, value.ToString());
        gameObjectSetMgr.instance.setGameObjectSprite(icon, getPayIcon(type));

        pay.gameObject.SetActive(true);
    }

    /// <summary>
    /// Uses four slots instead of five. The fellow table is read once here and passed to each slot
    /// for its grade and name lookups.
    /// </summary>
    public void packageDungeonRewardViewUiUpdate(int currentPage, JSONArray array)
    {
        GameObject rewardView = GameObject.Find("/root/UI Root/uiCamera/main/ui/dungeonPanel/dungeonTab/dungeonRewardView");

        string findPath = "/DB/baseStateFellowList/arrayFellow";
        findPath = findPath.Substring(4);

        JSONNode jsonFellowTable = CDTables.instance.GetData(findPath);

        JSONNode dataInfo = null;

        for (int i = 0; i < 4; ++i)
        {
            Transform tr = rewardView.transform.FindChild(i.ToString());
            tr = tr.transform.FindChild("obj");

            dataInfo = null;
            if (currentPage + i < array.Count)
            {
                dataInfo = array[currentPage + i];
            }

            rewardInit(currentPage + i, currentPage, tr, dataInfo, jsonFellowTable);
        }
    }

    /// <summary>
    /// Shows one reward group per slot, chosen in this order: relic if takeRelicRatio is above
    /// zero, otherwise fellow if takeFellowRatio is, otherwise currency if rewardValue is. With
    /// none of these, all three groups stay hidden.
    /// </summary>
    private void rewardInit(int index, int currentPage, Transform Tr, JSONNode node, JSONNode jsonFellowTable)
    {
        if (node == null)
        {
            Tr.gameObject.SetActive(false);
            return;
        }

        Tr.gameObject.SetActive(true);

        // The stage label is the one-based index followed by the zzog text.
        string floor = stringMgr.instance.getJsonToStringData("zzog");
        floor = string.Format("{0}{1}", index + 1, floor);

        Transform Stage = Tr.FindChild("stage");
        gameObjectSetMgr.instance.setGameObjectLabel(Stage, floor);

        //현재 위치 셋팅
        Transform nowIcon = Tr.FindChild("nowIcon");
        nowIcon.gameObject.SetActive(currentPage == index);

        Transform pay = Tr.FindChild("pay");
        Transform fellow = Tr.FindChild("fellow");
        Transform relic = Tr.FindChild("relic");

        long takeRelicValue = node["takeRelicRatio"].AsInt;
        int takeFellowValue = node["takeFellowRatio"].AsInt;
        int value = node["rewardValue"].AsInt;

        pay.gameObject.SetActive(false);
        fellow.gameObject.SetActive(false);
        relic.gameObject.SetActive(false);

        if (takeRelicValue > 0)
        {
            relic.gameObject.SetActive(true);
            Transform tx = relic.FindChild("text");
            gameObjectSetMgr.instance.setGameObjectLabel(tx, stringMgr.instance.getJsonToStringData("rewardPackageDunRelic"));
        }
        else if (takeFellowValue > 0)
        {
            fellow.gameObject.SetActive(true);
            string fellowName = node["takeFellowName"].Value;

            Transform tx = fellow.FindChild("text");

            Transform ftr = fellow.FindChild("fellowIcon");
            UISprite ficon = ftr.GetComponent<UISprite>();
            ficon.spriteName = fellowName;

            Transform bgTr = ftr.transform.FindChild("bg");
            UISprite bg = bgTr.GetComponent<UISprite>();

            Transform edgeTr = ftr.transform.FindChild("edge");
            UISprite edge = edgeTr.GetComponent<UISprite>();

            // The fellow name is the key into arrayFellow for grade and charName, and it is also
            // the icon's sprite name.
            int grade = jsonFellowTable[fellowName]["grade"].AsInt;
            string charName = jsonFellowTable[fellowName]["charName"].Value;
            charName = CDTables.rootJson["language"]["arrayTranslation"][charName][globalGameData.getLanguage()].Value;

            setCharacterGradeFrameImg(grade, bg, edge);

            string gradeText = instance.setCharacterGradeText(null, grade);

            // The shown percent is the ratio minus 10 with a floor of 1: ratio 25 shows 15%, and
            // ratio 8 shows 1%.
            float dropScale = takeFellowValue - 10; //기본확률 보정

            if(dropScale <= 0)
            {
                dropScale = 1;
            }

            string str = stringMgr.instance.getJsonToStringData("fellowDropText");
            // The text is the grade text and the translated name, then three spaces, then the
            // fellowDropText string and the percent.
            string ment = string.Format("{0}{1}   {2}{3}%", gradeText, charName, str,  dropScale);

            gameObjectSetMgr.instance.setGameObjectLabel(tx, ment);
        }
        else if (value > 0)
        {
            //타입에 따라 정보를 다르게 보여준다

            int type = node["rewardType"].AsInt;
            Transform icon = pay.FindChild("rewardIcon");
            Transform lab = pay.FindChild("reward");

            gameObjectSetMgr.instance.setGameObjectLabel(lab, value.ToString());
            gameObjectSetMgr.instance.setGameObjectSprite(icon, getPayIcon(type));

            pay.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Each popup loader picks the portrait root when resolutionelusPortrait is set, instantiates
    /// the prefab at the popupPoision anchor, and returns without doing anything if the prefab is
    /// not found in Resources.
    /// </summary>
    public void loadChePopupPrefab()
    {
        string rootPath = "UI Root";
        if (resolutionelusPortrait) rootPath = "UI Root_width";

        string path = string.Format("/root/{0}/popupPoision", rootPath);

        GameObject popupPos = GameObject.Find(path);

        GameObject prefab = Resources.Load("prefab/popup/chePopup") as GameObject;

        if (prefab == null)
        {
            return;
        }

        // Instantiate gets no parent here, so the popup is placed at the anchor's world position
        // without being made its child.
        GameObject obj = Instantiate(prefab, popupPos.transform.position, Quaternion.identity);

        // Renaming drops the "(Clone)" suffix that Unity appends, so the instance carries the
        // prefab's name.
        obj.transform.name = prefab.name;
    }

    public void loadApplicationQuitPopupPrefab()
    {
        string rootPath = "UI Root";
        if (resolutionelusPortrait) rootPath = "UI Root_width";

        string path = string.Format("/root/{0}/popupPoision", rootPath);

        GameObject popupPos = GameObject.Find(path);

        GameObject prefab = Resources.Load("prefab/popup/applicationQuitPopup") as GameObject;

        if (prefab == null)
        {
            return;
        }

        GameObject obj = Instantiate(prefab, popupPos.transform.position, Quaternion.identity);

        obj.transform.name = prefab.name;
    }

    /// <summary>
    /// Opens only when checkRelic finds a relic left to obtain; otherwise checkRelic has already
    /// shown the fail message.
    /// </summary>
    public void loadRelicPopupPrefab()
    {
        if(!checkRelic())
        {
            return;
        }

        // relicTabMove goes to the first PlayMakerFSM named mainFSM on /root/UI Root. If that
        // object is not found, the event is skipped and the popup still opens.
        GameObject uiRoot = GameObject.Find("/root/UI Root");

        if (uiRoot)
        {
            string fsmName = "mainFSM";

            foreach (PlayMakerFSM fsm in uiRoot.GetComponents<PlayMakerFSM>())
            {
                if (fsm.FsmName != fsmName) continue;

                fsm.SendEvent("relicTabMove");
                break;
            }
        }

        string rootPath = "UI Root";
        if (resolutionelusPortrait) rootPath = "UI Root_width";

        string path = string.Format("/root/{0}/popupPoision", rootPath);

        GameObject popupPos = GameObject.Find(path);

        GameObject prefab = Resources.Load("prefab/popup/relicPopup") as GameObject;

        if (prefab == null)
        {
            return;
        }

        GameObject obj = Instantiate(prefab, popupPos.transform.position, Quaternion.identity);

        obj.transform.name = prefab.name;
    }

    /// <summary>
    /// This and the remaining loaders repeat the same pattern and differ only in the prefab path
    /// they load.
    /// </summary>
    public void loadFellowShopPopupPrefab()
    {
        string rootPath = "UI Root";
        if (resolutionelusPortrait) rootPath = "UI Root_width";

        string path = string.Format("/root/{0}/popupPoision", rootPath);

        GameObject popupPos = GameObject.Find(path);

        GameObject prefab = Resources.Load("prefab/popup/fellowShopPopup") as GameObject;

        if (prefab == null)
        {
            return;
        }

        GameObject obj = Instantiate(prefab, popupPos.transform.position, Quaternion.identity);

        obj.transform.name = prefab.name;
    }

    public void loadDungeonResultPopupPrefab()
    {
        string rootPath = "UI Root";
        if (resolutionelusPortrait) rootPath = "UI Root_width";

        string path = string.Format("/root/{0}/popupPoision", rootPath);

        GameObject popupPos = GameObject.Find(path);

        GameObject prefab = Resources.Load("prefab/popup/DungeonResultPopup") as GameObject;

        if (prefab == null)
        {
            return;
        }

        GameObject obj = Instantiate(prefab, popupPos.transform.position, Quaternion.identity);

        obj.transform.name = prefab.name;
    }

    public void loadStoneDefenceResultPopupPrefab()
    {
        string rootPath = "UI Root";
        if (resolutionelusPortrait) rootPath = "UI Root_width";

        string path = string.Format("/root/{0}/popupPoision", rootPath);

        GameObject popupPos = GameObject.Find(path);

        GameObject prefab = Resources.Load("prefab/popup/stoneDefenceResultPopup") as GameObject;

        if (prefab == null)
        {
            return;
        }

        GameObject obj = Instantiate(prefab, popupPos.transform.position, Quaternion.identity);

        obj.transform.name = prefab.name;
    }

    public void saintDungeonResultPopup()
    {
        string rootPath = "UI Root";
        if (resolutionelusPortrait) rootPath = "UI Root_width";

        string path = string.Format("/root/{0}/popupPoision", rootPath);

        GameObject popupPos = GameObject.Find(path);

        GameObject prefab = Resources.Load("prefab/popup/saintDungeonResultPopup") as GameObject;

        if (prefab == null)
        {
            return;
        }

        GameObject obj = Instantiate(prefab, popupPos.transform.position, Quaternion.identity);

        obj.transform.name = prefab.name;
    }

    public void packageDungeonResultPopup()
    {
        string rootPath = "UI Root";
        if (resolutionelusPortrait) rootPath = "UI Root_width";

        string path = string.Format("/root/{0}/popupPoision", rootPath);

        GameObject popupPos = GameObject.Find(path);

        GameObject prefab = Resources.Load("prefab/popup/packageDungeonResultPopup") as GameObject;

        if (prefab == null)
        {
            return;
        }

        GameObject obj = Instantiate(prefab, popupPos.transform.position, Quaternion.identity);

        obj.transform.name = prefab.name;
    }
}
