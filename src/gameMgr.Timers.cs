/*
 * Handles several game-manager jobs against the shared JSON data reached through CDTables:
 * unlocking dungeon packages and costumes, the video-ad daily connect reward, the timed auto and
 * speed modes with their cooldowns, a loading-overlay timeout, adding fellows and starting a
 * stage. Every countdown here works the same way. It reads a second count from the user table,
 * shows it, waits, then writes the decremented value back. Because the remaining time lives in the
 * data rather than in the coroutine, the check methods can resume a countdown from the saved value
 * with the matching start call. The UI is reached through fixed GameObject.Find paths, so these
 * methods depend on that scene hierarchy being present.
 */
using DMSimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class gameMgr : MonoBehaviour
{
    #region dungeon_init
    /// <summary>
    /// Creates the default not-bought record for a dungeon package and stores it under the given
    /// name. The normal and hard modes each start with one free entry and all pages and counters at
    /// 0.
    /// </summary>
    public void packageDungeonEnterJson(string name)
    {
        // Substring(4) drops the leading "/DB/", so GetData receives a path such as
        // "tables/user/cartoonNormalDungeon". Every lookup in this file follows the same pattern.
        string url = "/DB/tables/user/cartoonNormalDungeon";
        JSONNode cartoonNormalDungeon = CDTables.instance.GetData(url.Substring(4));
        JSONClass jsObject = new JSONClass();
        jsObject["name"] = name;
        jsObject["thisPackageBuy"].AsBool = false;
        jsObject["costumeBuy"].AsBool = false;
        jsObject["currentPage"].AsInt = 0;
        jsObject["hardCurrentPage"].AsInt = 0;
        jsObject["bestPage"].AsInt = 0;
        jsObject["currentEnterCount"].AsInt = 0;
        jsObject["freeEnterCount"].AsInt = 1;
        jsObject["hardCurrentEnterCount"].AsInt = 0;
        jsObject["hardFreeEnterCount"].AsInt = 1;
        jsObject["lastInitTimeDay"].AsInt = 0;
        cartoonNormalDungeon.Add(name, jsObject);
    }

    /// <summary>
    /// Runs after a package purchase. It marks the normal-dungeon record as bought, raises both
    /// free-entry counts to 3 and creates the matching saint-dungeon record. The first boss of the
    /// package's bossList becomes a fellowBook entry. The user data is then sent before any UI
    /// work.
    /// </summary>
    public void packageDungeonOpenComplete(string name)
    {
        string url = "/DB/tables/user/cartoonNormalDungeon";
        JSONNode cartoonNormalDungeon = CDTables.instance.GetData(url.Substring(4));
        url = "/DB/tables/user/cartoonSaintDungeon";
        JSONNode cartoonSaintDungeon = CDTables.instance.GetData(url.Substring(4));

        url = string.Format("/DB/playData/cartoonNormalDungeon/{0}/bossList", name);
        JSONNode bossLists = CDTables.instance.GetData(url.Substring(4));
        JSONArray bossList = bossLists.AsArray;

        // Indexing by name assumes packageDungeonEnterJson already created this record.
        cartoonNormalDungeon[name]["thisPackageBuy"].AsBool = true;
        cartoonNormalDungeon[name]["currentEnterCount"].AsInt = 0;
        cartoonNormalDungeon[name]["freeEnterCount"].AsInt = 3;
        cartoonNormalDungeon[name]["hardCurrentEnterCount"].AsInt = 0;
        cartoonNormalDungeon[name]["hardFreeEnterCount"].AsInt = 3;

        // getSaintTableName must return a path with the same four-character prefix, because
        // Substring(4) is applied to it as well.
        url = getSaintTableName(name);
        JSONNode cartoonSaintDungeonClass = CDTables.instance.GetData(url.Substring(4));
        JSONArray cartoonSaintDungeonArray = cartoonSaintDungeonClass.AsArray;


        JSONClass cartoonSaint = new JSONClass();
        cartoonSaint["name"] = name;
        // The saint takes the first boss prefab and the hp of the first row of its saint table as
        // its starting state.
        cartoonSaint["prefab"] = bossList[0].Value;
        cartoonSaint["currentHp"] = cartoonSaintDungeonArray[0]["hp"].Value;
        cartoonSaint["lv"].AsInt = 0;
        cartoonSaint["enterInitCount"].AsInt = 0;
        cartoonSaint["currentEnterCount"].AsInt = 0;
        cartoonSaint["freeEnterCount"].AsInt = 3;
        cartoonSaint["hardCurrentEnterCount"].AsInt = 0;
        cartoonSaint["hardFreeEnterCount"].AsInt = 3;
        cartoonSaint["lastInitTimeDay"].AsInt = 0;
        cartoonSaint["statHp"].AsInt = 0;
        cartoonSaint["statDamage"].AsInt = 0;
        cartoonSaint["statCritical"].AsInt = 0;
        cartoonSaint["statSkillChance"].AsInt = 0;

        // The saint record repeats the 3-free-entry defaults and starts at level 0 with all stat
        // bonuses at 0.
        cartoonSaintDungeon.Add(name, cartoonSaint);

        url = "/DB/tables/user/fellowBook";
        JSONNode fellowBookClass = CDTables.instance.GetData(url.Substring(4));
        JSONArray fellowBookArray = fellowBookClass.AsArray;
        fellowBookArray.Add(cartoonSaint["prefab"].Value);

        // The purchase is sent here, before the effect check, so it happens even when no UI effect
        // is loaded.
        CDnetworkMgr.instance.requsetSetUserData(false);

        GameObject packageEffectObj = resourceLoadMgr.instance.uiEffect;
        // The open/closed background swap, the effect, the default saint equip and the dungeonInit
        // call all sit inside this branch. When uiEffect is null, none of them run.
        if (packageEffectObj != null)
        {
            GameObject content = GameObject.Find("/root/UI Root/uiCamera/main/ui/dungeonPanel/dungeonTab/dungeonScorll");
            Transform packageTransform = content.transform.FindChild(name);
            Transform bgOpenObj = packageTransform.transform.FindChild("openBg");
            Transform bgCloseObj = packageTransform.transform.FindChild("closeBg");
            bgOpenObj.gameObject.SetActive(true);
            bgCloseObj.gameObject.SetActive(false);

            Vector3 startPos = packageTransform.position;
            // The effect is spawned at the package row's world position, reparented under UI Root
            // and scaled up to 110 to match the UI's units.
            GameObject temp = GameObject.Instantiate(packageEffectObj, startPos, Quaternion.identity);
            temp.transform.name = packageEffectObj.name;
            temp.transform.parent = GameObject.Find("UI Root").transform;
            temp.transform.localScale = new Vector3(110, 110, 110);
            Spine.Unity.SkeletonAnimation aniComponent = temp.GetComponent<Spine.Unity.SkeletonAnimation>();
            Spine.TrackEntry track = aniComponent.state.SetAnimation(0, "dungeon_bar", false);

            // The effect object is destroyed once the one-shot "dungeon_bar" animation's end time
            // has passed.
            GameObject.Destroy(temp, track.endTime);

            url = "/DB/tables/user/player/saintEquip";
            JSONNode saintEquipPackage = CDTables.instance.GetData(url.Substring(4));
            // A saintEquip value under three characters counts as no saint equipped. In that case
            // this package becomes the equipped saint and the summon skill button is initialised.
            if (saintEquipPackage.Value.Length < 3)
            {
                saintEquipPackage.Value = name;
                skillBtnInit("skillSummon");
            }

            dungeonInit();
        }
    }

    #endregion

    #region cos_init
    /// <summary>
    /// Plays the costume-unlock effect over the costume's "bg" child and sends the user data.
    /// Unlike the package path, the early return means nothing is sent when uiEffect is null.
    /// </summary>
    public void costumOpenComplete(string name)
    {
        GameObject costumEffectObj = resourceLoadMgr.instance.uiEffect;
        if (costumEffectObj == null)
        {
            return;
        }
        CDnetworkMgr.instance.requsetSetUserData(false);

        GameObject content = GameObject.Find("/root/UI Root/uiCamera/main/ui/dungeonPanel/cosPanel/cosScroll");
        Transform costumTransBg = content.transform.FindChild(name + "/bg");
        Vector3 startPos = costumTransBg.position;
        GameObject temp = GameObject.Instantiate(costumEffectObj, startPos, Quaternion.identity);
        temp.transform.name = costumEffectObj.name;
        temp.transform.parent = GameObject.Find("UI Root").transform;
        temp.transform.localScale = new Vector3(116, 116, 116);
        Spine.Unity.SkeletonAnimation aniComponent = temp.GetComponent<Spine.Unity.SkeletonAnimation>();
        Spine.TrackEntry track = aniComponent.state.SetAnimation(0, "Costume_open", false);

        // Same one-shot pattern as the package effect, using the "Costume_open" animation and
        // scale 116.
        GameObject.Destroy(temp, track.endTime);
    }
    #endregion

    /// <summary>
    /// Syncs each dungeon row's open and closed backgrounds with its thisPackageBuy flag. It walks
    /// the keys of the normal-dungeon table and skips any key with no child of that name in the
    /// scroll. If the table is not a JSONClass, nothing changes.
    /// </summary>
    private void packageDungeonOpenUi()
    {
        GameObject content = GameObject.Find("/root/UI Root/uiCamera/main/ui/dungeonPanel/dungeonTab/dungeonScorll");
        Transform packageTransform = null;

        string url = "/DB/tables/user/cartoonNormalDungeon";
        JSONNode cartoonNormalDungeon = CDTables.instance.GetData(url.Substring(4));
        JSONClass packageList = cartoonNormalDungeon as JSONClass;
        Transform bgOpenObj = null;
        Transform bgCloseObj = null;
        string packageName = string.Empty;
        bool packageBuy = false;
        if (packageList != null)
        {
            for (int i = 0; i < packageList.Count; i++)
            {
                packageName = packageList.GetKey(i);
                packageTransform = content.transform.FindChild(packageName);
                if (packageTransform != null)
                {
                    packageBuy = packageList[packageName]["thisPackageBuy"].AsBool;
                    bgOpenObj = packageTransform.transform.FindChild("openBg");
                    bgCloseObj = packageTransform.transform.FindChild("closeBg");
                    bgOpenObj.gameObject.SetActive(packageBuy);
                    bgCloseObj.gameObject.SetActive(!packageBuy);
                }
            }
        }
    }
    #region user 체크
    /// <summary>
    /// The reward panel is always redrawn first. A stored cool time of 0 or less is then clamped to
    /// 0 and left idle. A positive one resumes the countdown where the saved value left off.
    /// </summary>
    private void userConnectRewardCheck()
    {
        int sec = CDTables.rootJson["tables"]["user"]["dayConnectCoolTime"].AsInt;
        connectRewardInit();
        if (sec <= 0)
        {
            connectRewardReset();
        }
        else if (sec > 0)
        {
            StartCoroutine(connectRewardCoolTime());
        }
    }
    #endregion
    #region 시간 관련

    /// <summary>
    /// Callback passed to cfMgr.startVideoAds. Pause and menu lock are released whether or not the
    /// ad paid out.
    /// </summary>
    private void onShowVideoAds(bool rewardOk)
    {
        pauseUnity(false);
        setMenuLock(false);
        if (rewardOk)
        {
            // The view counter is incremented before the event check, so the event sees the count
            // that includes this view.
            int cnt = CDTables.rootJson["tables"]["user"]["history"]["cfViewCount"].AsInt;
            cnt++;
            CDTables.rootJson["tables"]["user"]["history"]["cfViewCount"].AsInt = cnt;
            if (eventMgr.instance.currentEventStep == eventMgr.EEVENTSTEP.eventStep1)
            {
                eventMgr.instance.eventStep1CompleteCheck(eventMgr.EEVENTSTEP1_TYPE.cfView, cnt, 0, false);
            }
            // A completed view grants the reward and starts the cool time through
            // connectRewardStart. The save runs last, so the new count and cool time are written
            // together.
            connectRewardStart();
            cfadmob();
            fileMgr.instance.fileSave();
        }
        else
        {
            // A failed or skipped view only shows the failure message for 5 seconds and grants
            // nothing.
            systemMessage(stringMgr.instance.getJsonToStringData("cfViewFail"), 5.0f);
        }
    }
    public void connectRewardBtn()
    {
        cfMgr.instance.startVideoAds(onShowVideoAds, false);
    }
    /// <summary>
    /// Draws the shop's connect-reward slot for the current dayConnect step. It shows the reward
    /// amount and icon, the 1-based step number and the button state.
    /// </summary>
    private void connectRewardInit()
    {
        bool complete = false;
        int index = CDTables.rootJson["tables"]["user"]["dayConnect"].AsInt;
        // dayConnect can reach the table's Count, because the countdown clamps it there. In that
        // case the last row is shown and the slot is marked complete. Example: with 7 rows,
        // dayConnect 7 shows row 6 as step "7" with the completed text.
        if (index >= CDTables.rootJson["connectReward"]["connectReward"].Count)
        {
            complete = true;
            index = CDTables.rootJson["connectReward"]["connectReward"].Count - 1;
        }
        JSONNode connectReward = CDTables.rootJson["connectReward"]["connectReward"][index];
        int secTime = connectReward["secTime"].AsInt;
        int payType = connectReward["payType"].AsInt;
        // payMul stays 1 on both paths, so the shown value is the row's payValue unchanged. The
        // gameCfBuf multiplier used in connectRewardStart is not reflected here.
        int payMul = 1;
        if (payType == (int)globalGameData.payType.cfBoost)
        {
            payMul = 1;
        }
        int value = connectReward["payValue"].AsInt * payMul;

        GameObject getBtnObj = GameObject.Find("/root/UI Root/uiCamera/main/ui/shopPanel/shopScroll/shop1/btn");
        UIButton btn = getBtnObj.GetComponent<UIButton>();
        btn.isEnabled = true;
        GameObject btnValueObj = GameObject.Find("/root/UI Root/uiCamera/main/ui/shopPanel/shopScroll/shop1/btn/value");
        UILabel btnText = btnValueObj.GetComponent<UILabel>();
        btnText.text = stringMgr.instance.getJsonToStringData("connectRewardBtn1");

        GameObject timeObj = GameObject.Find("/root/UI Root/uiCamera/main/ui/shopPanel/shopScroll/shop1");
        Transform packetValuebg = timeObj.transform.FindChild("valueText");
        UILabel packetValue = packetValuebg.GetComponent<UILabel>();


        Transform time = timeObj.transform.FindChild("time");
        UILabel timeVal = time.GetComponent<UILabel>();
        timeVal.text = stringMgr.instance.getJsonToStringData("connectRewardBtn2");

        Transform rewardValue = timeObj.transform.FindChild("rewardValue");
        UILabel rewardValueVal = rewardValue.GetComponent<UILabel>();
        rewardValueVal.text = value.ToString();

        Transform rewardIcon = timeObj.transform.FindChild("rewardIcon");
        UISprite rewardIconVal = rewardIcon.GetComponent<UISprite>();
        rewardIconVal.spriteName = getPayIcon(payType);

        rewardValueVal.gameObject.SetActive(true);
        rewardIconVal.gameObject.SetActive(true);

        // The step label is 1-based, so index 0 displays as "1".
        packetValue.text = (index + 1).ToString();

        // A running cool time replaces the claim text and disables the button; the completed text
        // below takes priority over both because it is applied last.
        if (CDTables.rootJson["tables"]["user"]["dayConnectCoolTime"].AsInt > 0)
        {
            btnText.text = stringMgr.instance.getJsonToStringData("connectRewardBtn4");
            btn.isEnabled = false;
        }

        if (complete)
        {
            btnText.text = stringMgr.instance.getJsonToStringData("connectRewardBtn3");
            timeVal.text = btnText.text;
            btn.isEnabled = false;
        }
    }
    /// <summary>
    /// Only zeroes the stored cool time. The panel is redrawn by the caller.
    /// </summary>
    private void connectRewardReset()
    {
        CDTables.rootJson["tables"]["user"]["dayConnectCoolTime"].AsInt = 0;
    }
    /// <summary>
    /// Grants the reward for the current dayConnect step, disables the button and stores the step's
    /// secTime as the new cool time. It then starts the countdown that later advances the step.
    /// This index is used without the end-of-table clamp applied in connectRewardInit.
    /// </summary>
    private void connectRewardStart()
    {
        int index = CDTables.rootJson["tables"]["user"]["dayConnect"].AsInt;

        JSONNode connectReward = CDTables.rootJson["connectReward"]["connectReward"][index];
        int secTime = connectReward["secTime"].AsInt;


        GameObject btnTextObj = GameObject.Find("/root/UI Root/uiCamera/main/ui/shopPanel/shopScroll/shop1/btn/value");
        UILabel btnText = btnTextObj.GetComponent<UILabel>();
        btnText.text = stringMgr.instance.getJsonToStringData("connectRewardBtn4");
        btnTextObj.transform.parent.GetComponent<UIButton>().isEnabled = false;

        CDTables.rootJson["tables"]["user"]["dayConnectCoolTime"].AsInt = secTime;

        // The reward type and amount are held in MadSimpleCrypto wrappers and read back through
        // Value for the switch and payRise.
        Mad.MadSimpleCrypto<int> payType = new Mad.MadSimpleCrypto<int>(connectReward["payType"].AsInt);
        Mad.MadSimpleCrypto<int> payValue = new Mad.MadSimpleCrypto<int>(connectReward["payValue"].AsInt);

        switch ((globalGameData.payType)payType.Value)
        {
            // Gold rows grant nothing on this path. Cash, mapae, mileage and jungsu are multiplied
            // by gameCfBuf and consume a boost through cfBoostRewardUse. cfBoost itself is granted
            // at face value and only refreshes the boost count text. Types not listed fall through
            // and grant nothing.
            case globalGameData.payType.gold:
                break;
            case globalGameData.payType.cash:
            case globalGameData.payType.mapae:
            case globalGameData.payType.mileage:
            case globalGameData.payType.jungsu:
                payRise((globalGameData.payType)payType.Value, payValue.Value * gameCfBuf, string.Empty, false, 3);
                cfBoostRewardUse();
                break;
            case globalGameData.payType.cfBoost:
                payRise((globalGameData.payType)payType.Value, payValue.Value, string.Empty, false, 3);
                cfBoostCountTextUpdate();
                break;
        }
        payType = null;
        payValue = null;
        StartCoroutine(connectRewardCoolTime());
    }

    /// <summary>
    /// Counts the stored cool time down once per second while updating the time label and progress
    /// bar. When it runs out, it advances dayConnect and redraws the panel.
    /// </summary>
    private IEnumerator connectRewardCoolTime()
    {
        int index = CDTables.rootJson["tables"]["user"]["dayConnect"].AsInt;
        JSONNode connectReward = CDTables.rootJson["connectReward"]["connectReward"][index];
        // coolTime is the full duration of the current step and serves as the bar's denominator.
        // Example: 150 seconds left of 300 sets the bar to 0.5.
        int coolTime = connectReward["secTime"].AsInt;
        GameObject timeObj = GameObject.Find("/root/UI Root/uiCamera/main/ui/shopPanel/shopScroll/shop1/time");
        UILabel time = timeObj.GetComponent<UILabel>();
        GameObject barObj = GameObject.Find("/root/UI Root/uiCamera/main/ui/shopPanel/shopScroll/shop1/barBg");
        UISlider barSlider = barObj.GetComponent<UISlider>();

        while (true)
        {

            // The remaining time is re-read from the data on every tick, so a change made
            // elsewhere, such as connectRewardReset, is picked up on the next pass.
            int sec = CDTables.rootJson["tables"]["user"]["dayConnectCoolTime"].AsInt;
            time.text = getStringTime3(sec);

            barSlider.value = (float)sec / (float)coolTime;

            yield return new WaitForSeconds(1);
            sec--;
            CDTables.rootJson["tables"]["user"]["dayConnectCoolTime"].AsInt = sec;
            // The loop ends only after 0 has been shown and the value drops to -1. A saved value
            // of 3 therefore shows 3, 2, 1, 0 over about four seconds.
            if (CDTables.rootJson["tables"]["user"]["dayConnectCoolTime"].AsInt < 0)
            {
                CDTables.rootJson["tables"]["user"]["dayConnect"].AsInt++;
                if (CDTables.rootJson["tables"]["user"]["dayConnect"].AsInt >= CDTables.rootJson["connectReward"]["connectReward"].Count)
                {
                    // The step is clamped to Count rather than Count - 1. That value is what lets
                    // connectRewardInit detect that every step is complete.
                    CDTables.rootJson["tables"]["user"]["dayConnect"].AsInt = CDTables.rootJson["connectReward"]["connectReward"].Count;
                }
                barSlider.value = 1;
                connectRewardInit();
                yield break;
            }
        }
    }

    /// <summary>
    /// Restores the speed label to its idle text and then resumes whichever saved phase is still
    /// running. Both the active time and its cooldown are checked independently, so both resume
    /// calls can fire.
    /// </summary>
    private void userSpeedTimeCheck()
    {
        string url = "/DB/tables/user/speedTime";
        JSONNode speedTime = CDTables.instance.GetData(url.Substring(4));
        gameSpeedLabel.text = stringMgr.instance.getJsonToStringData("speed");
        gameSpeedLabel.color = Color.white;
        if (speedTime.AsInt > 0)
        {
            speedGameStart(true, false, false);
        }

        url = "/DB/tables/user/speedTimeDelay";
        JSONNode speedTimeDelay = CDTables.instance.GetData(url.Substring(4));
        if (speedTimeDelay.AsInt > 0)
        {
            speedGameStart(false, true, false);
        }
    }
    /// <summary>
    /// Same pattern as userSpeedTimeCheck, for the auto mode's active time and its cooldown.
    /// </summary>
    private void userAutoTimeCheck()
    {
        string url = "/DB/tables/user/autoTime";
        JSONNode autoTime = CDTables.instance.GetData(url.Substring(4));
        autoTimeLabel.text = stringMgr.instance.getJsonToStringData("auto");
        autoTimeLabel.color = Color.white;
        if (autoTime.AsInt > 0)
        {
            autoGameStart(true, 0);
        }

        url = "/DB/tables/user/autoTimeDelay";
        JSONNode autoTimeDelay = CDTables.instance.GetData(url.Substring(4));
        if (autoTimeDelay.AsInt > 0)
        {
            autoGameStart(false, 0);
        }
    }
    /// <summary>
    /// Active-phase countdown of auto mode, shown in white. Unlike the other countdowns, each tick
    /// waits 1 / gameSpeed seconds instead of a fixed second.
    /// </summary>
    private IEnumerator autoGame()
    {

        while (true)
        {
            int sec = CDTables.rootJson["tables"]["user"]["autoTime"].AsInt;
            autoTimeLabel.text = getStringTime2(sec);
            autoTimeLabel.color = Color.white;


            yield return new WaitForSeconds(1 / gameSpeed);
            sec--;
            CDTables.rootJson["tables"]["user"]["autoTime"].AsInt = sec;
            // When the active time runs out, the cooldown length is copied from
            // playData/time/autoTimeDelay into the user table. autoGameStart(false, 0) then takes
            // over with that value.
            if (CDTables.rootJson["tables"]["user"]["autoTime"].AsInt < 0)
            {
                CDTables.rootJson["tables"]["user"]["autoTimeDelay"].AsInt = CDTables.rootJson["playData"]["time"]["autoTimeDelay"].AsInt;
                autoGameStart(false, 0);
                yield break;
            }
        }
    }
    /// <summary>
    /// Clears both auto counters and restores the idle label. This ends the cooldown phase.
    /// </summary>
    private void autoGameDelayInit()
    {
        CDTables.rootJson["tables"]["user"]["autoTime"].AsInt = 0;
        CDTables.rootJson["tables"]["user"]["autoTimeDelay"].AsInt = 0;
        autoTimeLabel.text = stringMgr.instance.getJsonToStringData("auto");
        autoTimeLabel.color = Color.white;
    }
    /// <summary>
    /// Cooldown countdown of auto mode, shown in red at a fixed 1-second tick. Past 0 it resets
    /// everything through autoGameDelayInit.
    /// </summary>
    private IEnumerator autoGameDelay()
    {
        while (true)
        {
            int sec = CDTables.rootJson["tables"]["user"]["autoTimeDelay"].AsInt;

            autoTimeLabel.text = getStringTime2(sec);
            autoTimeLabel.color = Color.red;

            yield return new WaitForSeconds(1);
            sec--;
            CDTables.rootJson["tables"]["user"]["autoTimeDelay"].AsInt = sec;
            if (CDTables.rootJson["tables"]["user"]["autoTimeDelay"].AsInt < 0)
            {
                autoGameDelayInit();
                yield break;
            }
        }
    }
    /// <summary>
    /// Active-phase countdown of speed mode. On expiry it loads the configured speedTimeDelay and
    /// switches to the delay phase through speedGameStart(false, false, false).
    /// </summary>
    private IEnumerator speedGame()
    {

        while (true)
        {
            int sec = CDTables.rootJson["tables"]["user"]["speedTime"].AsInt;
            gameSpeedLabel.text = getStringTime2(sec);
            gameSpeedLabel.color = Color.white;

            yield return new WaitForSeconds(1);
            sec--;
            CDTables.rootJson["tables"]["user"]["speedTime"].AsInt = sec;
            if (CDTables.rootJson["tables"]["user"]["speedTime"].AsInt < 0)
            {
                CDTables.rootJson["tables"]["user"]["speedTimeDelay"].AsInt = CDTables.rootJson["playData"]["time"]["speedTimeDelay"].AsInt;
                speedGameStart(false, false, false);
                yield break;
            }
        }
    }
    /// <summary>
    /// Clears both speed counters and restores the idle label. This ends the speed cooldown.
    /// </summary>
    private void speedGameDelayInit()
    {
        CDTables.rootJson["tables"]["user"]["speedTime"].AsInt = 0;
        CDTables.rootJson["tables"]["user"]["speedTimeDelay"].AsInt = 0;
        gameSpeedLabel.text = stringMgr.instance.getJsonToStringData("speed");
        gameSpeedLabel.color = Color.white;
    }
    /// <summary>
    /// Red cooldown display for speed mode, ticking every second until it drops below 0.
    /// </summary>
    private IEnumerator speedGameDelay()
    {
        while (true)
        {
            int sec = CDTables.rootJson["tables"]["user"]["speedTimeDelay"].AsInt;

            gameSpeedLabel.text = getStringTime2(sec);
            gameSpeedLabel.color = Color.red;

            yield return new WaitForSeconds(1);
            sec--;
            CDTables.rootJson["tables"]["user"]["speedTimeDelay"].AsInt = sec;
            if (CDTables.rootJson["tables"]["user"]["speedTimeDelay"].AsInt < 0)
            {
                speedGameDelayInit();
                yield break;
            }
        }
    }

    /// <summary>
    /// Stops monster and fellow spawning. The two stored coroutine handles are stopped only when
    /// set. The string overloads stop only coroutines started by name on this behaviour, as
    /// setFellowInfo does for CreateReZenFellow.
    /// </summary>
    public void stopCoroutineZen()
    {
        if (_createBossMonsterCoroutine != null)
            StopCoroutine(_createBossMonsterCoroutine);

        if (_createEnemyMonsterCoroutine != null)
            StopCoroutine(_createEnemyMonsterCoroutine);

        StopCoroutine("createPlayerAutoZenStart");
        StopCoroutine("CreateReZenFellow");
    }

    /// <summary>
    /// Stores the current LOCAL_SECOND as a string in lastConnectTime and saves the file
    /// immediately.
    /// </summary>
    private void userLastConnectTime()
    {
        int connectTime = LOCAL_SECOND;
        string url = "/DB/tables/user/lastConnectTime";
        JSONNode lastConnectTime = CDTables.instance.GetData(url.Substring(4));
        lastConnectTime.Value = connectTime.ToString();

        fileMgr.instance.fileSave();
    }
    #endregion
    #region stage init

    /// <summary>
    /// Shows or hides the "loading" child of /root. Nothing happens when /root is not found.
    /// </summary>
    public void networkLoading(bool view)
    {
        GameObject obj = GameObject.Find("/root");
        if (obj)
        {
            
            if (view)
            {
                // Each call with true starts the timeout coroutine by name afresh, so one runs and
                // counts loadingTimeout from 0; a false call does not stop it.
                StopCoroutine("timeoutCheck");
                loadingTimeout = 0;
                StartCoroutine("timeoutCheck");
                
            }
            obj.transform.FindChild("loading").gameObject.SetActive(view);
        }
    }
    /// <summary>
    /// The counter is incremented before each one-second wait. The overlay is therefore hidden on
    /// the pass where it reaches 6, about six seconds after networkLoading(true).
    /// </summary>
    private IEnumerator timeoutCheck()
    {
        while (true)
        {
            loadingTimeout++;
            yield return new WaitForSeconds(1);
            if (loadingTimeout > 5)
            {
                loadingTimeout = 0;
              
                networkLoading(false);
                yield break;
            }
        }
    }
    #endregion
    #region fellowAdd
    /// <summary>
    /// Adding a fellow the user already owns raises its upgradeValue by 1. A new fellow is recorded
    /// in fellowBook, gets one more open slot and a list entry with the grade from the base table,
    /// and gets a cloned UI row. An empty name is ignored.
    /// </summary>
    public void addTakeFellow(string fellowName)
    {
        if (fellowName == string.Empty)
        {
            return;
        }

        //강화
        JSONNode fellowInfo = findMyFellowInfo(fellowName);
        if (fellowInfo != null)
        {
            int upgradeValue = fellowInfo["upgradeValue"].AsInt;
            fellowInfo["upgradeValue"].AsInt = upgradeValue + 1;
            if (eventMgr.instance.currentEventStep == eventMgr.EEVENTSTEP.eventStep1)
            {
                eventMgr.instance.eventStep1CompleteCheck(eventMgr.EEVENTSTEP1_TYPE.fellowUpgrade, 0, 0, true);
            }
        }
        else
        {
            string url = "/DB/tables/user/fellowInfo";
            JSONNode userData = CDTables.instance.GetData(url.Substring(4));
            JSONClass userTables = userData as JSONClass;
            url = "/DB/tables/user/fellowBook";
            JSONNode FellowBook = CDTables.instance.GetData(url.Substring(4));
            JSONArray FellowBooks = FellowBook.AsArray;
            FellowBooks.Add(fellowName);

            // openSlot and openMaxSlot are both pre-incremented, so each new fellow raises both
            // counts by exactly one.
            int openSlot = 0;
            int openMaxSlot = 0;
            openSlot = userTables["openSlot"].AsInt;
            userTables["openSlot"].AsInt = ++openSlot;
            openMaxSlot = userTables["openMaxSlot"].AsInt;
            userTables["openMaxSlot"].AsInt = ++openMaxSlot;

            JSONArray fellowList = userTables["fellowList"].AsArray;
            url = "/DB/baseStateFellowList/arrayFellow";
            JSONNode fellowClass = CDTables.instance.GetData(url.Substring(4));
            //몬스터 테이블
            JSONNode fellowInfoClass = fellowClass[fellowName];
            int fellowGrade = fellowInfoClass["grade"].AsInt;

            //유저 테이블
            JSONClass userfellowInfo = new JSONClass();
            // Fields are stored as strings, matching how the other user-table entries are written.
            userfellowInfo["prefab"] = fellowName;
            userfellowInfo["level"] = 0.ToString();
            userfellowInfo["upgradeValue"] = 0.ToString();
            userfellowInfo["grade"] = fellowGrade.ToString();
            userfellowInfo["combat"] = 0.ToString();
            fellowList.Add(userfellowInfo);

            GameObject fellowIcon = GameObject.Find("/root/UI Root/uiCamera/main/ui/fellowPanel/fellowList/fellowScroll/fellowDummy");
            Vector3 baseIconPos = fellowIcon.transform.localPosition;

            GameObject temp = GameObject.Instantiate(fellowIcon, fellowIcon.transform.position, Quaternion.identity);
            // Rows are stacked 120 units apart below the dummy row and named by their 0-based
            // slot. Example: the third fellow (openMaxSlot 3) is placed 240 units lower and named
            // "2".
            Vector3 newIcon = baseIconPos + new Vector3(0, -120, 0) * (openMaxSlot - 1);
            temp.SetActive(true);
            temp.transform.parent = fellowIcon.transform.parent;
            temp.transform.localScale = fellowIcon.transform.localScale;
            temp.transform.localPosition = newIcon;
            temp.transform.name = (openMaxSlot - 1).ToString();
        }
        // The fellow list is rebuilt on both paths, so the upgrade and the new-fellow cases
        // refresh the same way.
        fellowListInitialize();

    }
    #endregion  
    #region stage_set

    /// <summary>
    /// Loads the fellow respawn interval and list from the user data and resets the spawn count.
    /// The respawn loop is restarted only when at least one fellow exists. Stopping it by name
    /// first keeps a single instance running.
    /// </summary>
    public void setFellowInfo()
    {
        fellowZenCount = 0;
        string url = "/DB/tables/user/fellowInfo";
        var fellowInfo = CDTables.instance.GetData(url.Substring(4));
        fellowZenTime = fellowInfo["zenTime"].AsFloat;
        fellowList = fellowInfo["fellowList"].AsArray;
        if (fellowList.Count > 0)
        {
            StopCoroutine("CreateReZenFellow");
            StartCoroutine("CreateReZenFellow");
        }
    }

    /// <summary>
    /// The order matters: the stage is cleared before fellow data is reloaded, and startStage
    /// spawns from that freshly set state.
    /// </summary>
    public void stageInit()
    {
        stageClear();
        setFellowInfo();
        startStage();
    }

    /// <summary>
    /// Fills the top bar, sets the stage background and spawns the player, portal, fellows and boss
    /// for the saved mission and stage. It then resumes a saint summon whose time has not run out.
    /// </summary>
    private void startStage()
    {
        googleAnalyticsMgr.instance._ga.LogScreen("일반 스테이지 진행");
        string root = "UI Root";
        string canvasPath = string.Format("/root/{0}/uiCamera/main/topUi/topTextBg", root);
        GameObject topBg = GameObject.Find(canvasPath);
        Transform titleObj = topBg.transform.FindChild("titleLabel");
        Transform stageObj = topBg.transform.FindChild("stageLabel");
        Transform missionObj = topBg.transform.FindChild("missionLabel");
        topBg.SetActive(true);
        missionObj.gameObject.SetActive(true);
        UILabel title = titleObj.GetComponent<UILabel>();
        UILabel mission = missionObj.GetComponent<UILabel>();
        UILabel stage = stageObj.GetComponent<UILabel>();

        string url = "/DB/tables/user/currentMission";
        JSONNode currentMission = CDTables.instance.GetData(url.Substring(4));
        // The mission and stage indices are stored 0-based and shown 1-based. Mission 0 displays
        // as "1" followed by the localised "gun" suffix.
        this.currentMission = int.Parse(currentMission.Value);
        mission.text = string.Format("{0}{1}", currentMission.AsInt + 1, stringMgr.instance.getJsonToStringData("gun"));
        missionObj.gameObject.SetActive(true);

        url = "/DB/tables/user/currentStage";
        JSONNode currentStage = CDTables.instance.GetData(url.Substring(4));
        this.currentStage = int.Parse(currentStage.Value);
        stage.text = string.Format("{0}{1}", (currentStage.AsInt + 1).ToString(), stringMgr.instance.getJsonToStringData("zzog"));

        url = "/DB/string/missionTitleText";
        JSONNode missionTitleText = CDTables.instance.GetData(url.Substring(4));
        JSONArray missionTitle = missionTitleText.AsArray;
        // The mission index picks a translation key from missionTitleText, which is then looked up
        // in the current language.
        string missionText = CDTables.rootJson["language"]["arrayTranslation"][missionTitle[currentMission.AsInt].Value][globalGameData.getLanguage()].Value;
        title.text = missionText;




        // The same labels are filled again in the "UI Root_width" hierarchy, so both layouts show
        // the same text. Only the first layout's top bar is explicitly activated.
        root = "UI Root_width";
        canvasPath = string.Format("/root/{0}/uiCamera/main/topUi/topTextBg", root);
        topBg = GameObject.Find(canvasPath);
        titleObj = topBg.transform.FindChild("titleLabel");
        stageObj = topBg.transform.FindChild("stageLabel");
        missionObj = topBg.transform.FindChild("missionLabel");
        title = titleObj.GetComponent<UILabel>();
        mission = missionObj.GetComponent<UILabel>();
        stage = stageObj.GetComponent<UILabel>();
        title.text = missionText;
        mission.text = string.Format("{0}{1}", currentMission.AsInt + 1, stringMgr.instance.getJsonToStringData("gun"));
        missionObj.gameObject.SetActive(true);

        this.currentStage = int.Parse(currentStage.Value);
        stage.text = string.Format("{0}{1}", (currentStage.AsInt + 1).ToString(), stringMgr.instance.getJsonToStringData("zzog"));

        url = "/DB/tables/user/bestStage";
        JSONNode bestStage = CDTables.instance.GetData(url.Substring(4));
        this.bestStage = int.Parse(bestStage.Value);

        currentStageStoneSkillStep = 0;
        monsterZenCount = 0;
        int missionStep = getStageUpgradeStep();
        int stageStep = getCurrentStageStep();
        JSONNode currentStageClass = jsStageArray[stageStep];
        JSONArray _bossList = currentStageClass["bossList"].AsArray;

        url = "/DB/stageDataArray/enemyGroup";
        JSONNode enemyGroup = CDTables.instance.GetData(url.Substring(4));
        JSONArray enemyGroups = enemyGroup.AsArray;

        int enemyNumber = currentStageClass["enemyGroup"].AsInt;
        JSONArray _enemyList = enemyGroups[enemyNumber]["enemy"].AsArray;
        Texture bgTexture;
        UITexture[] uiTexture = GameObject.Find("game Root/gameMap").GetComponentsInChildren<UITexture>();
        for (int i = 0; i < uiTexture.Length; i++)
        {
            // Every UITexture under game Root/gameMap gets the same background, loaded from "bg/"
            // plus the stage's stageName.
            bgTexture = Resources.Load("bg/" + currentStageClass["stageName"].Value, typeof(Texture)) as Texture;
            uiTexture[i].mainTexture = bgTexture;
        }




        createPlayer();

        createPotal(null, 0);
        createFellow();
        createBossEnemy(currentStageClass, _bossList, _enemyList, null, null, 0);

        url = "/DB/tables/user/player/skillSummonEndCollTime";
        JSONNode skillSummonEndCollTime = CDTables.instance.GetData(url.Substring(4));
        // Both lines reduce to addSec = saved skillSummonEndCollTime - summonCoolTime. Example:
        // cool time 60, summon time 30, bonus 0 and a saved 75 give a remaining value of 15 and
        // addSec 15. The saint is then resummoned for 15 seconds.
        int rtnCollTimeRemain = globalGameData.summonCoolTime + relicManager.instance.summonSecAdd + globalGameData.summonTime - skillSummonEndCollTime.AsInt;
        int addSec = (globalGameData.summonTime + relicManager.instance.summonSecAdd) - rtnCollTimeRemain;
        // A positive addSec resummons the saint only when the player object exists. Otherwise the
        // buff label is hidden and the saint buff is cleared.
        if (addSec > 0)
        {
            if (playerCharacterObj)
            {
                createFellowSaint(playerCharacterObj.transform.position, false, addSec);
            }
        }
        else
        {
            buffLabel.gameObject.SetActive(false);
            setSaintBuff(string.Empty);
        }

        characterStateDataMgr.instance.updateFellowStat();
    }

    /// <summary>
    /// Restarts the warning coroutine by name, so a new call replaces rather than stacks the
    /// running warning.
    /// </summary>
    public void startWarningTimeGo()
    {
        stopWarningCoroutine();
        StartCoroutine("startWarningTime");
    }


    /// <summary>
    /// Writes the hp of the first object in playerPool that carries a bossExtend into saintHp, as a
    /// string. This only happens when saintEquip is longer than three characters.
    /// </summary>
    public void saintHpSave()
    {
        string url = "/DB/tables/user/player";
        JSONNode user = CDTables.instance.GetData(url.Substring(4));
        JSONNode saintEquip = user["saintEquip"];
        JSONNode saintHp = user["saintHp"];

        if (saintEquip.Value.Length > 3)
        {
            bossExtend target = null;
            for (int i = 0; i < playerPool.Count; i++)
            {
                target = playerPool[i].GetComponent<bossExtend>();
                if (target)
                {
                    saintHp.Value = target._characterCtrl._hp.getNumToString();
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Shows the brush object and plays its one-shot "page swap" animation. The animation's end
    /// time is passed to endBrush, while endNextStageBlackBg starts at the same moment.
    /// </summary>
    public void startBrushAni()
    {
        Spine.Unity.SkeletonAnimation skeletonAnimation = null;
        float _delayTime = 0;
        brushObj.SetActive(true);
        Transform brushAniTr = brushObj.transform.FindChild("brushAni");
        skeletonAnimation = brushAniTr.GetComponent<Spine.Unity.SkeletonAnimation>();
        Spine.TrackEntry track = skeletonAnimation.state.SetAnimation(0, "page swap", false);
        _delayTime = track.endTime;

        StartCoroutine(endBrush(_delayTime));
        StartCoroutine(endNextStageBlackBg());
    }
    #endregion
    /// <summary>
    /// Does the same as startWarningTimeGo: stops the warning coroutine and starts it again by
    /// name.
    /// </summary>
    public void stoneSkillReset()
    {
        stopWarningCoroutine();
        StartCoroutine("startWarningTime");
    }
}
