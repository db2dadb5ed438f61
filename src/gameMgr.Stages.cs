/*
 * Runs the stage flow of the main game loop: clearing a stage with its rewards and saves, stepping
 * back a stage, the timed warnings that make the enemy portal hit every fighter, spawning the
 * player, the two portals and the saint summon, and applying the saint buff. nextStage and
 * prevStage both stop the warning and spawn coroutines, darken the screen, destroy everything in
 * playerPool and monsterPool through stageClear, and then rebuild the stage through setFellowInfo
 * and startStage. The stage position is kept as currentMission and currentStage, and
 * getCurrentStageStep folds it into a table row index. Spawns always register in playerPool or
 * monsterPool, which the buff, speech and clear loops walk, skipping null entries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public partial class gameMgr : MonoBehaviour {
    /// <summary>
    /// Escalating warning timer: the first warning fires after warningTime seconds and each later
    /// one after warningUpgradeTime, each with a larger damage share; it loops until stopped from
    /// stopWarningCoroutine.
    /// </summary>
    IEnumerator startWarningTime() {
        int arrayDataStage = getCurrentStageStep();
        // By operator precedence this exits for the first 100 table steps outside a dungeon, or in
        // any saint dungeon, whatever the step.
        if ((arrayDataStage < 100) && !isDungeon || dungeonManager.instance._isSaintDungeon == true)
            yield break;

        int step = 0;
        int time = 0;
        // Warning level 0 means no warning has fired yet; step and damage only grow while the loop
        // runs.
        float damagePer = 0;


        while (true) {
            // One tick per game-speed-scaled second, so at gameSpeed 2 the timer counts
            // half-second ticks and warnings come twice as fast in real time.
            yield return new WaitForSeconds(1f / gameSpeed);
            time++;
            if (step > 0) {

                // The check is strict, so with warningUpgradeTime 10 the next warning fires on the
                // eleventh tick after the previous one.
                if (time > globalGameData.warningUpgradeTime) {
                    time = 0;
                    step++;
                    // Damage grows linearly with the step: if warningUpgradeDamageValue were 0.1,
                    // steps 1, 2 and 3 give 0.1, 0.2 and 0.3.
                    damagePer = step * globalGameData.warningUpgradeDamageValue;
                    // The handle is kept so stopWarningCoroutine can stop a warning already in
                    // progress; a newer warning overwrites the older handle.
                    startWarningBgCoroutine = StartCoroutine(startWarningBg(damagePer));
                }
            }
            else {
                if (time > globalGameData.warningTime) {
                    time = 0;
                    step++;
                    // The first warning uses the same per-step value as later ones, so it carries
                    // one step's worth of damage.
                    damagePer = step * globalGameData.warningUpgradeDamageValue;
                    startWarningBgCoroutine = StartCoroutine(startWarningBg(damagePer));
                }
            }
        }
    }
    /// <summary>
    /// Fades the warning overlay in over 0.7 scaled seconds, keeps it up for warningAttackDelay,
    /// hides it, then waits two more seconds before the portal attack.
    /// </summary>
    IEnumerator startWarningBg(float damagePer) {

        TweenAlpha tween = warningBg.GetComponent<TweenAlpha>();

        warningBg.SetActive(true);
        tween.duration = 0.7f / gameSpeed;
        tween.from = 0;
        tween.to = 1f;
        // Resetting before enabling restarts the fade from alpha 0 even if an earlier warning left
        // the tween at its end.
        tween.ResetToBeginning();
        tween.enabled = true;

        yield return new WaitForSeconds(globalGameData.warningAttackDelay / gameSpeed);

        warningBg.SetActive(false);
        yield return new WaitForSeconds(2f / gameSpeed);

        enemyPotalSkillStart(damagePer);
    }

    /// <summary>
    /// Plays the enemy portal's skill animation and schedules the damage; with no enemy portal
    /// nothing happens.
    /// </summary>
    void enemyPotalSkillStart(float damagePer) {
        if (enemyPotalObj == null)
            return;
        enemyPotalObj.enemyPotalStartSkill();
        // The handle is stored so stopWarningCoroutine can cancel damage that is still pending.
        enemyGargoyleSkillStartCoroutine = StartCoroutine(enemyGargoyleSkillStart(damagePer));
    }


    /// <summary>
    /// After about two thirds of a scaled second, the delay before the skill lands, each live entry
    /// in playerPool takes the warning's damage share from the enemy portal.
    /// </summary>
    IEnumerator enemyGargoyleSkillStart(float damagePer) {
        yield return new WaitForSeconds(0.6666f / gameSpeed);

        for (int i = 0; i < playerPool.Count; i++) {
            GameObject player = playerPool[i];
            if (player != null) {
                characterCtrl playerCtrl = player.GetComponent<characterCtrl>();
                // Every player-side entry is hit, including the player portal and summons, since
                // the pool is not filtered by type here.
                playerCtrl.gargoyleUnderAttack(damagePer, enemyPotalObj);
            }
        }

    }
    /// <summary>
    /// Hides the black stage-change overlay after a short scaled delay.
    /// </summary>
    IEnumerator endNextStageBlackBg() {
        yield return new WaitForSeconds(0.1f / gameSpeed);
        nextStageBlackBg.SetActive(false);
    }

    /// <summary>
    /// Hides the brush effect after the given time, scaled by game speed.
    /// </summary>
    IEnumerator endBrush(float endTime) {
        yield return new WaitForSeconds(endTime / gameSpeed);
        brushObj.SetActive(false);
    }

    /// <summary>
    /// Cancels the whole warning chain: the overlay, the timer loop by name, and any fade or damage
    /// coroutine whose handle was stored.
    /// </summary>
    public void stopWarningCoroutine() {
        warningBg.SetActive(false);
        // Stopping by string only reaches coroutines that were started with the same string name.
        StopCoroutine("startWarningTime");
        if (startWarningBgCoroutine != null) {
            StopCoroutine(startWarningBgCoroutine);
        }
        if (enemyGargoyleSkillStartCoroutine != null) {
            StopCoroutine(enemyGargoyleSkillStartCoroutine);
        }

    }

    /// <summary>
    /// Gives a 40% chance to raise either the weapon or the armor level by one, each chosen with
    /// equal odds.
    /// </summary>
    void equipLevelUp() {
        string tableDataString = "/DB/tables/user/player";
        // Substring(4) drops the leading "/DB/", so the lookup uses "tables/user/player"; the same
        // pattern repeats for every table path in this file.
        DMSimpleJSON.JSONNode userDataJson = CDTables.instance.GetData(tableDataString.Substring(4));

        int weaponLv = userDataJson["weaponLv"].AsInt;
        int armorLv = userDataJson["armorLv"].AsInt;

        tableDataString = "/DB/equip/weaponInfo";
        DMSimpleJSON.JSONNode weaponDataJson = CDTables.instance.GetData(tableDataString.Substring(4));
        tableDataString = "/DB/equip/armorInfo";
        DMSimpleJSON.JSONNode armorDataJson = CDTables.instance.GetData(tableDataString.Substring(4));

        DMSimpleJSON.JSONArray weaponArray = weaponDataJson.AsArray;
        DMSimpleJSON.JSONArray armorArray = armorDataJson.AsArray;

        // The integer Random.Range excludes its upper bound, so lvUPType is 0 or 1 and per runs 0
        // to 99.
        int lvUPType = UnityEngine.Random.Range(0, 2);
        int per = UnityEngine.Random.Range(0, 100);
        // Values 0 to 39 pass, which is 40 of the 100 possible outcomes.
        if (per < 40) {
            if (lvUPType == 0) {
                weaponLv++;
                // The new level is stored only while it is still a valid index into the equipment
                // table, so the level can never point past the last entry.
                if (weaponArray.Count > weaponLv)
                    userDataJson["weaponLv"].AsInt = weaponLv;
            }
            else {
                armorLv++;
                if (armorArray.Count > armorLv)
                    userDataJson["armorLv"].AsInt = armorLv;
            }
        }
    }

    /// <summary>
    /// Ends the current stage with rewards, advances the stage position, saves it, and builds the
    /// next stage; it is started by name from nextStageClear.
    /// </summary>
    IEnumerator nextStage() {

        // Warnings and spawn timers are stopped first so nothing fires into a stage that is about
        // to be destroyed.
        stopWarningCoroutine();
        stopCoroutineZen();

        // The saint's current HP is saved before the stage is torn down so a later summon can
        // restore it.
        saintHpSave();
        string uiRootStr = "UI Root";

        // The portrait layout uses a different UI root, so the skill button path must follow the
        // active resolution.
        if (resolutionelusPortrait == true)
            uiRootStr = "UI Root_width";

        string path = string.Format("/root/{0}/uiCamera/main/ui/skillBtn", uiRootStr);
        GameObject skillBtn = GameObject.Find(path);
        skillBtn.SetActive(true);

        TweenAlpha tween = nextStageBlackBg.GetComponent<TweenAlpha>();
        nextStageBlackBg.SetActive(true);
        tween.delay = 0.2f / gameSpeed;
        tween.duration = 0.4f / gameSpeed;
        tween.from = 0;
        tween.to = 1f;
        tween.ResetToBeginning();
        tween.enabled = true;

        // isStageClear stays true through the reward and transition phase and is cleared just
        // before the next stage is built.
        isStageClear = true;
        isSkillStart = false;
        specialSkillBg.SetActive(false);

        // Monsters are set to zero HP while the player side goes idle, the mirror of prevStage's
        // stageClearPlayerAllDie.
        stageClearMonsterAllDie();

        // Rewards are only paid for a non-negative stage index.
        if (currentStage >= 0) {

            // 클리어 골드 수령
            string clearGoldPath = "/DB/stageDataArray/stageDataArray";
            DMSimpleJSON.JSONNode clearGoldPathJs = CDTables.instance.GetData(clearGoldPath.Substring(4));
            DMSimpleJSON.JSONArray clearGoldArray = clearGoldPathJs.AsArray;
            // The gold reward comes from the row at the folded table step, not the absolute stage,
            // so rewards repeat with each cycle of maxStage.
            numUnitAlphabet temSgoldObj = new numUnitAlphabet(clearGoldArray[getCurrentStageStep()]["clearGold"].Value);

            temSgoldObj *= characterStateDataMgr.instance.stageClearGoldUpAdd;

            string clearGold = temSgoldObj.getNumToString();
            // 클리어 보상
            payRise(globalGameData.payType.gold, 0, clearGold);

            // 클리어 경험치 테이블에서 주어진 경험치와 캐릭터의 경험치를 합산 후  저장
            string userExpPath = "/DB/tables/user/player/exp";
            DMSimpleJSON.JSONNode userCurrentExpJs = CDTables.instance.GetData(userExpPath.Substring(4));
            path = "/DB/stageDataArray/stageDataArray";
            DMSimpleJSON.JSONNode stageClearExpTableJs = CDTables.instance.GetData(path.Substring(4));
            DMSimpleJSON.JSONArray expArray = stageClearExpTableJs.AsArray;
            long userCurrentExp = userCurrentExpJs.AsLong;
            int realValue = getCurrentStageStep();
            int stageClearExp = expArray[realValue]["clearExp"].AsInt;
            // Experience is scaled by the relic bonus and truncated: clearExp 100 with expPlusPer
            // 1.25 adds 125, with 1.255 it adds 125 as well.
            long userExp = userCurrentExp + (long)((double)stageClearExp * relicManager.instance.expPlusPer);
            CDTables.instance.SetData(userExpPath.Substring(4), userExp.ToString());

            //젬 
            // (보스)미션 클리어 보상
            // The stage counted from the start, not wrapped into one table cycle.
            int stage = currentMission * globalGameData.maxStageCount + currentStage;
            // bestStage 갱신 여부에 따른 리더보드 전송
            if (bestStage < stage) {
                bestStage = stage;
                // The leaderboard gets the new best plus 100.
                CDsocial.instance.onSendLeaderboardBestStage(bestStage + 100);
                path = "/DB/tables/user/bestStage";
                CDTables.instance.SetData(path.Substring(4), bestStage.ToString());
                // Cash scales with the absolute stage: stage 500 gives 1, stage 501 gives 2, stage
                // 1001 gives 3.
                int cashReward = 1;
                if (stage <= 500)
                    cashReward = 1;
                else if (stage <= 1000)
                    cashReward = 2;
                else
                    cashReward = 3;
                payRise(globalGameData.payType.cash, cashReward);
                if (enemyPotalObj) {
                    // The floating reward icon is only shown while an enemy portal exists to
                    // anchor it.
                    soundMgr.instance.PlaySound("", globalGameData.soundVolume);
                    getUpAni((int)globalGameData.payType.cash, cashReward.ToString(), enemyPotalObj._poisonEffectTransform.position);
                }
            }
            // 스테이지 클리어 보상
            int soulStone = expArray[realValue]["soulStone"].AsInt;
            payRise(globalGameData.payType.soulStone, soulStone);
            if (enemyPotalObj) {
                getUpAni((int)globalGameData.payType.soulStone, soulStone.ToString(), enemyPotalObj._fireEffectTransform.position);
                getUpAni((int)globalGameData.payType.gold, temSgoldObj.getAlphabetStr(), enemyPotalObj._iceEffectTransform.position);
            }
        }

        // Both spawn counters restart at zero for the new stage.
        fellowZenCount = 0;
        monsterZenCount = 0;

        currentStage++;

        // The stage wraps into the next mission: with maxStageCount 100, stage 99 advances to 100,
        // which becomes stage 0 of the next mission.
        if (currentStage >= globalGameData.maxStageCount) {
            currentStage = 0;
            currentMission++;
        }

        // 스텝일때만 체크해.
        if (eventMgr.instance.currentEventStep == eventMgr.EEVENTSTEP.eventStep1) {
            eventMgr.instance.eventStep1CompleteCheck(eventMgr.EEVENTSTEP1_TYPE.stage, getCurrentStageStep());
        }

        //업적 체크 플레이어 스테이지 클리어
        int page = getCurrentStageStep();
        achievementMgr.instance.pageAchievmentCheck(page);

        // When a story scene starts, the coroutine ends here: the advanced position stays in
        // memory but is not written, and the next stage is not built.
        if (storyManager.instance.checkSceneStart(page) == true) {
            yield break;
        }
        //  미션과 스테이지 저장
        path = "/DB/tables/user/currentMission";
        CDTables.instance.SetData(path.Substring(4), currentMission.ToString());
        path = "/DB/tables/user/currentStage";
        CDTables.instance.SetData(path.Substring(4), currentStage.ToString());
        // An analytics event is sent on every twentieth folded step, including step 0.
        if (page % 20 == 0)
            googleAnalyticsMgr.instance._ga.LogEvent("stage", "normal", page.ToString(), page);
        // The saved file receives the new mission and stage before the next stage starts building.
        fileMgr.instance.fileSave();

        // This delay lets the black overlay finish its 0.2 plus 0.4 second fade before the stage
        // is rebuilt.
        yield return new WaitForSeconds(0.6f / gameSpeed);
        soundMgr.instance.PlaySound("next", globalGameData.soundVolume);

        startBrushAni();

        userLevelUpdate();

        // The flag is cleared before stageClear and startStage, so the new stage starts in normal
        // play.
        isStageClear = false;

        // stageClear destroys all pooled objects and empties both pools, so setFellowInfo and
        // startStage fill them from scratch.
        stageClear();

        setFellowInfo();

        startStage();
        achievementBtnNewImgCheck();

        // 카메라 스타트로 되돌림
        followCam.instance.setStartPos();

        if (currentMission == 0 && currentStage == 0) {
            GameObject opening = GameObject.Find("/root/UI Root/uiCamera/sceneEffect");
            opening.SetActive(false);
            loadTutorialPopupPrefab();
        }
        // The review popup is offered once, at stage 34 of the first mission; the history flag is
        // set before the popup so it never repeats.
        if (currentMission == 0 && currentStage == 34 && CDTables.rootJson["tables"]["user"]["history"]["review"].AsInt == 0) {
            CDTables.rootJson["tables"]["user"]["history"]["review"].AsInt = 1;
            string comment = stringMgr.instance.getJsonToStringData("review");
            loadNoticePopupPrefab(comment, reviewStart);
        }
        // The free relic and fellow shop offers fire one step before their configured stage and
        // only until their view flag is set, which is not set here.
        if (page == CDTables.rootJson["playData"]["freeItem"]["freeRelicStage"].AsInt - 1 && CDTables.rootJson["tables"]["user"]["history"]["freeRelicView"].AsBool == false) {
            loadRelicPopupPrefab();
        }
        //아이템 제안..
        if (page == CDTables.rootJson["playData"]["freeItem"]["freeFellowShopRandomStage"].AsInt - 1 && CDTables.rootJson["tables"]["user"]["history"]["freeFellowShopRandomView"].AsBool == false) {
            loadFellowShopPopupPrefab();
        }
        // The opening message shows once, on step 1, guarded by the history flag that is set right
        // away.
        if (page == 1 && CDTables.rootJson["tables"]["user"]["history"]["startGameMent"].AsBool == false) {
            CDTables.rootJson["tables"]["user"]["history"]["startGameMent"].AsBool = true;
            loadNoticePopupPrefab(stringMgr.instance.getJsonToStringData("gameMent"), null);


        }
        dungeonPanelLock.SetActive(false);


    }
    void reviewStart() {
        Application.OpenURL(globalGameData.reviewUrl);
    }
    /// <summary>
    /// Steps back one stage without any rewards, saves the position, and rebuilds the stage; it is
    /// started by name from prevStageClear.
    /// </summary>
    IEnumerator prevStage() {
        stopWarningCoroutine();
        stopCoroutineZen();

        saintHpSave();

        // The player side is set to zero HP and monsters go idle; entries with bossExtend are
        // spared.
        stageClearPlayerAllDie();

        TweenAlpha tween = nextStageBlackBg.GetComponent<TweenAlpha>();
        nextStageBlackBg.SetActive(true);
        tween.delay = 0.2f / gameSpeed;
        tween.duration = 0.4f / gameSpeed;
        tween.from = 0;
        tween.to = 1f;
        tween.ResetToBeginning();
        tween.enabled = true;

        isStageClear = true;
        isSkillStart = false;
        specialSkillBg.SetActive(false);

        fellowZenCount = 0;
        monsterZenCount = 0;

        currentStage--;

        // A negative stage wraps to the last stage of the previous mission: stage -1 becomes
        // maxStageCount - 1, and going below mission 0 pins the position at mission 0, stage 0.
        if (currentStage < 0) {
            currentStage = globalGameData.maxStageCount + currentStage;
            currentMission--;
            if (currentMission < 0) {
                currentMission = 0;
                currentStage = 0;
            }
        }
        string path = "/DB/tables/user/currentMission";
        CDTables.instance.SetData(path.Substring(4), currentMission.ToString());
        path = "/DB/tables/user/currentStage";
        CDTables.instance.SetData(path.Substring(4), currentStage.ToString());

        // Unlike nextStage, there is no story check, so the saved position always matches memory
        // before the rebuild.
        fileMgr.instance.fileSave();

        yield return new WaitForSeconds(0.6f / gameSpeed);
        soundMgr.instance.PlaySound("next", globalGameData.soundVolume);

        startBrushAni();

        isStageClear = false;

        stageClear();

        setFellowInfo();

        startStage();

        dungeonPanelLock.SetActive(false);
        followCam.instance.setStartPos();
    }
    /// <summary>
    /// Destroys the object when present; it returns false in both branches.
    /// </summary>
    bool removeCharacter(GameObject obj) {
        if (obj != null) {
            Destroy(obj.gameObject);
            // This clears only the local parameter, not the list entry.
            obj = null;
            return false;
        }
        else
            return false;
    }


    /// <summary>
    /// Starts or stops speech on every live entry in both pools.
    /// </summary>
    public void speechOn(bool on) {
        for (int i = 0; i < playerPool.Count; i++) {
            if (playerPool[i] == null)
                continue;
            characterCtrl ctrl = playerPool[i].GetComponent<characterCtrl>();
            if (on)
                ctrl.startSpeech();
            else
                ctrl.stopSpeech();
        }
        for (int i = 0; i < monsterPool.Count; i++) {
            if (monsterPool[i] == null)
                continue;
            characterCtrl ctrl = monsterPool[i].GetComponent<characterCtrl>();
            if (on)
                ctrl.startSpeech();
            else
                ctrl.stopSpeech();
        }
    }

    /// <summary>
    /// Zeroes HP on every player-side entry except those with bossExtend, and puts every monster
    /// into the idle animation.
    /// </summary>
    public void stageClearPlayerAllDie() {
        for (int i = 0; i < playerPool.Count; i++) {
            if (playerPool[i] == null)
                continue;
            bossExtend boss = playerPool[i].GetComponent<bossExtend>();
            if (boss)
                continue;
            characterCtrl ctrl = playerPool[i].GetComponent<characterCtrl>();
            ctrl._hp = new numUnitAlphabet("0");
        }
        for (int i = 0; i < monsterPool.Count; i++) {
            if (monsterPool[i] == null)
                continue;
            characterCtrl ctrl = monsterPool[i].GetComponent<characterCtrl>();
            ctrl._aniMgr.setIdleAni();
        }
    }
    /// <summary>
    /// Puts every player-side entry into the idle animation and zeroes HP on every monster,
    /// including the enemy portal.
    /// </summary>
    public void stageClearMonsterAllDie() {
        for (int i = 0; i < playerPool.Count; i++) {
            if (playerPool[i] == null)
                continue;
            characterCtrl ctrl = playerPool[i].GetComponent<characterCtrl>();
            ctrl._aniMgr.setIdleAni();
        }
        for (int i = 0; i < monsterPool.Count; i++) {
            if (monsterPool[i] == null)
                continue;
            characterCtrl ctrl = monsterPool[i].GetComponent<characterCtrl>();
            ctrl._hp = new numUnitAlphabet("0");
        }
    }

    /// <summary>
    /// Destroys every pooled object through removeCharacter; the two Clear calls are what empty the
    /// lists afterward.
    /// </summary>
    public void stageClear() {
        playerPool.RemoveAll(x => removeCharacter(x));
        monsterPool.RemoveAll(x => removeCharacter(x));
        playerPool.Clear();
        monsterPool.Clear();
    }

    public void nextStageClear() {
        StartCoroutine("nextStage");
    }
    public void prevStageClear() {
        StartCoroutine("prevStage");
    }


    public void stopStagecoroutione() {

    }
    /// <summary>
    /// Lowers the live fellow count and clamps it at zero, so extra death reports cannot push it
    /// negative.
    /// </summary>
    public void fellowDieCount() {
        fellowZenCount--;
        if (fellowZenCount <= 0)
            fellowZenCount = 0;
    }
    /// <summary>
    /// Folds the absolute stage into the table range: with maxStageCount 100 and maxStage 500,
    /// mission 6 stage 20 is absolute 620 and step 120.
    /// </summary>
    public int getCurrentStageStep() {
        return (currentMission * globalGameData.maxStageCount + currentStage) % maxStage;
    }
    /// <summary>
    /// Counts completed table cycles: the same mission 6 stage 20 example gives 620 / 500 = 1.
    /// </summary>
    public int getStageUpgradeStep() {
        return (currentMission * globalGameData.maxStageCount + currentStage) / maxStage;
    }


    #region fileAdGoogle

    //----------------------------------------
    public void cfView() {
        // The result is handled in cfViewComplete.
        cfMgr.instance.startVideoAds(cfViewComplete);
    }
    /// <summary>
    /// Shows an interstitial ad, but only to users whose recorded total purchase amount is zero.
    /// </summary>
    public void cfadmob() {
        int price = CDTables.rootJson["tables"]["user"]["iapTotalPrice"].AsInt;
        if ( price > 0 ) {
            return; // 과금한 유저는 영상 나오지 않도록
        }
        cfMgr.instance.startAdmob(admobComplete);
    }
    /// <summary>
    /// Always unpauses and unlocks the menu; a completed view raises the view count, reports it to
    /// event step 1, respawns the player, shows an ad, and saves.
    /// </summary>
    void cfViewComplete(bool ok) {
        pauseUnity(false);
        setMenuLock(false);
        if (ok) {
            int viewCount = CDTables.rootJson["tables"]["user"]["history"]["cfViewCount"].AsInt;
            viewCount++;
            CDTables.rootJson["tables"]["user"]["history"]["cfViewCount"].AsInt = viewCount;
            if (eventMgr.instance.currentEventStep == eventMgr.EEVENTSTEP.eventStep1) {
                eventMgr.instance.eventStep1CompleteCheck(eventMgr.EEVENTSTEP1_TYPE.cfView, viewCount);
            }
            // A completed view revives the player right away.
            createPlayer();
            cfadmob();
            fileMgr.instance.fileSave();
        }
        else {
            // A failed view only shows a message; the player is not revived.
            systemMessage(stringMgr.instance.getJsonToStringData("cfViewFail"), 5f);
        }
    }

    /// <summary>
    /// Falls back to an interstitial ad when a video fails, then grants either the speed-up or the
    /// connection reward as if the video had played.
    /// </summary>
    public void videoFialAndcfadmob(bool gameSpeedUp) {
        if (gameSpeedUp == true)
            cfMgr.instance.startAdmob(videoFialAndcfadmobCompleteForGameSpeed);
        else
            cfMgr.instance.startAdmob(videoFialAndcfadmobCompleteForConnectReward);
    }

    void videoFialAndcfadmobCompleteForGameSpeed() {
        cfViewCompleteForGameSpeedUp(true);
    }
    void videoFialAndcfadmobCompleteForConnectReward() {
        onShowVideoAds(true);
    }
    /// <summary>
    /// Clears the pause, menu lock and loading state; only a success starts the speed-up.
    /// </summary>
    void cfViewCompleteForGameSpeedUp(bool ok) {
        pauseUnity(false);
        setMenuLock(false);
        networkLoading(false);
        if (ok) {

            speedGameStart(true, false, false);
        }
        else {

        }
    }
    /// <summary>
    /// Saves once the interstitial finishes.
    /// </summary>
    void admobComplete() {
        fileMgr.instance.fileSave();
    }

    #endregion

    /// <summary>
    /// Ends the player's entry animation after its length, scaled by game speed, then walks or
    /// idles.
    /// </summary>
    IEnumerator playerStartAni(characterCtrl ctrl, float endTime, bool walk = true) {
        yield return new WaitForSeconds(endTime / gameSpeed);
        ctrl._playerStartAni = false;
        if (ctrl._aniMgr != null) {
            if (walk == false)
                ctrl._aniMgr.setIdleAni();
            else
                ctrl._aniMgr.setWalkAni();
        }
    }
    /// <summary>
    /// Waits the configured revive time, scaled by game speed, and respawns the player.
    /// </summary>
    IEnumerator createPlayerAutoZenStart() {
        float zenTime = CDTables.rootJson["playData"]["time"]["playerReviveZenTimeSec"].AsFloat;
        yield return new WaitForSeconds(zenTime / gameSpeed);
        createPlayer();
    }
    public void createPlayerAutoZen() {
        StartCoroutine("createPlayerAutoZenStart");
    }

    /// <summary>
    /// Spawns the player and makes it the current playerCharacterObj; a pending auto-revive is
    /// stopped first so a second player is not spawned.
    /// </summary>
    public void createPlayer() {
        StopCoroutine("createPlayerAutoZenStart");
        skillSilinceLock.SetActive(false);
        skillSilinceLock_width.SetActive(false);
        // The fever bar is shown only once the fever value has reached 3.
        if (globalGameData.feverValue >= 3f) {
            feverBar.SetActive(true);
        }
        // The upper bound is excluded, so the spawn point is 1 to Length - 1; point 0 is never
        // used, and the first stage always uses point 5.
        int createPoint = UnityEngine.Random.Range(1, playerPoints.Length);
        if (currentMission == 0 && currentStage == 0)
            createPoint = 5;
        GameObject obj = Instantiate(resourceLoadMgr.instance.player, playerPoints[createPoint].position, Quaternion.identity);
        obj.transform.parent = GameObject.Find("game Root").transform;
        obj.transform.localScale = getCharacterSize(resourceLoadMgr.instance.player.name); ;
        obj.name = resourceLoadMgr.instance.player.name;
        characterCtrl ctrl = obj.GetComponent<characterCtrl>();
        ctrl.oderSort(createPoint);
        ctrl._aniMgr._skeletonAni.timeScale = gameSpeed;
        playerCtrl playerCtrl_ = obj.GetComponent<playerCtrl>();
        playerCharacterObj = playerCtrl_;
        // Inserting at index 0 puts the player ahead of portals and summons in playerPool.
        playerPool.Insert(0, obj);
        // A saint buff still active carries over to the freshly spawned player.
        if (_saintBuff != ESAINTBUFF.none) {
            setSaintBuff(_saintBuff);
        }
        followCam.instance.cameraTargetChange(null);
        string tableDataString = "/DB/tables/user/player/exp";
        DMSimpleJSON.JSONNode dataJs = CDTables.instance.GetData(tableDataString.Substring(4));

        // The entry animation plays only on the first stage outside a dungeon, and only for users
        // with some experience.
        if (dataJs.AsLong > 0 && currentMission == 0 && currentStage == 0 && !isDungeon) {
            float endTime = ctrl._aniMgr.setFormerAni();
            ctrl._playerStartAni = true;
            StartCoroutine(playerStartAni(ctrl, endTime, true));
            followCam.instance.startFormer();
        }

        // The total HP is cached here so saint summons can scale their HP from it.
        playerCharacterTotalHp = characterStateDataMgr.instance.getPlayerTotalHpState();

        playerSkillColliderPool.Clear();
        updatePlayerStat();

        // The damage state is stored as a hundredth: a total of 250 becomes 2.5.
        playerDamage = characterStateDataMgr.instance.getPlayerTotalDamageState() * 0.01f;
    }

    /// <summary>
    /// Copies the player's HP, damage, critical and deadly values into the HUD; with no player
    /// object nothing changes.
    /// </summary>
    public void updatePlayerStat() {
        numUnitAlphabet damage = null;
        numUnitAlphabet hp = null;
        numUnitAlphabet totalHp = null;
        float critical = 0;
        float deadly = 0;

        if (playerCharacterObj) {
            critical = characterStateDataMgr.instance.getPlayerTotalCritical();
            deadly = characterStateDataMgr.instance.getPlayerTotalDeadly();
            damage = playerCharacterObj._characterCtrl._damage;
            hp = playerCharacterObj._characterCtrl._hp;
            totalHp = playerCharacterObj._characterCtrl._totalHp;

            playerSlider.value = playerCharacterObj._characterCtrl._hpSlider.value;
            playerHpText.text = hp.getAlphabetStr() + "/" + totalHp.getAlphabetStr();
            playerDamageText.text = damage.getAlphabetStr();
            playerCriticalText.text = critical.ToString() + "(%)";
            playerDeadlyText.text = deadly.ToString() + "(%)";
        }
    }

    /// <summary>
    /// Spawns the player portal and the enemy portal from the same gargoyle prefab, with a skin
    /// chosen by stage; a dungeon passes its stat array and row index.
    /// </summary>
    public void createPotal(DMSimpleJSON.JSONArray array = null, int dungeonStage = 0) {
        // The skin rises every 100 stages and stops at 14: stage 250 uses skin 2, stage 1500 uses
        // 14.
        int skinIndex = currentStage / 100;
        if (skinIndex >= 14) {
            skinIndex = 14;
        }

        DMSimpleJSON.JSONNode relicArray = null;
        // Without an array the portals get a null state node.
        if (array != null) {
            relicArray = array[dungeonStage];
        }

        GameObject obj = resourceLoadMgr.instance.gargoyle;
        Spine.Unity.SkeletonAnimation spineComp = obj.GetComponent<Spine.Unity.SkeletonAnimation>();
        // The skin is set on the prefab itself before instantiating, so both copies inherit it.
        spineComp.initialSkinName = skinIndex.ToString();
        GameObject enemyObj = Instantiate(obj, potalPoints[1].position, Quaternion.identity);
        enemyObj.transform.parent = GameObject.Find("game Root").transform;
        enemyObj.transform.localScale = new Vector3(70f, 70f, 70f);
        enemyObj.name = obj.name;
        int oderSort = 4;
        characterCtrl ctrl = enemyObj.GetComponent<characterCtrl>();
        ctrl.characterType(characterCtrl.ECHARACTERTYPE.playerPotal, oderSort);
        ctrl.oderSort(oderSort);
        ctrl.stopSpeech();
        ctrl.setCharState(relicArray);
        ctrl._aniMgr._skeletonAni.timeScale = gameSpeed;
        // The player portal's HP matches the player's total HP; the enemy portal's HP is left to
        // setCharState.
        ctrl._hp = characterStateDataMgr.instance.getPlayerTotalHpState();
        ctrl._totalHp = ctrl._hp;
        playerPotalObj = ctrl;
        playerPool.Add(enemyObj);

        // Go monsterPotal
        GameObject enemyPotalobj = Instantiate(obj, potalPoints[2].position, Quaternion.identity);
        enemyPotalobj.transform.parent = GameObject.Find("game Root").transform;
        enemyPotalobj.transform.localScale = new Vector3(70f, 70f, 70f);
        enemyPotalobj.name = obj.name;
        ctrl = enemyPotalobj.GetComponent<characterCtrl>();
        ctrl.characterType(characterCtrl.ECHARACTERTYPE.enemyPotal, oderSort);
        ctrl.oderSort(oderSort);
        ctrl.stopSpeech();
        ctrl.setCharState(relicArray);
        ctrl._aniMgr._skeletonAni.timeScale = gameSpeed;
        // Warnings and reward icons read enemyPotalObj, so they follow this instance.
        enemyPotalObj = ctrl;
        monsterPool.Add(enemyPotalobj);
    }

    // 성자 소환수 작동..
    public void createFellowSaint(Vector3 position, bool firstSummon, int remainTime = 0) {

        string tableDataString = "/DB/tables/user/player";
        DMSimpleJSON.JSONNode dataJs = CDTables.instance.GetData(tableDataString.Substring(4));
        DMSimpleJSON.JSONNode saintEquip = dataJs["saintEquip"];
        string saintName = saintEquip.Value;
        DMSimpleJSON.JSONNode saintHp = dataJs["saintHp"];

        // A re-summon with a saved HP of "0" or " " clears the buff instead of spawning.
        if ( firstSummon == false ) {
            if (saintHp.Value.Equals("0") || saintHp.Value.Equals(" "))
            {
                setSaintBuff(""); // 잘못 된 hp값을 지녔으면 버프 종료
                return; // HP값이 0 인 성자를 불러주면 안되기 때문에 return
            }
        }


        tableDataString = "/DB/tables/user/cartoonSaintDungeon";
        DMSimpleJSON.JSONNode saintDataJs = CDTables.instance.GetData(tableDataString.Substring(4));

        // Missing table data ends the call silently with no summon and no buff change.
        if ( saintDataJs == null ) {
            return;
        }

        DMSimpleJSON.JSONNode saintDataArray = saintDataJs[saintName];  // 꺼내온 성자 테이블
        if ( saintDataArray == null ) {
            return;
        }

        string prefabName = saintDataArray["prefab"].Value;


        GameObject saintPrefab = resourceLoadMgr.instance.getPrefab(prefabName);
        if ( saintPrefab == null ) {
            return;
        }

        // Only the height is fixed to the player line; the caller's x and z are kept.
        position.y = playerPoints[1].position.y; // 캐릭터 출력..

        GameObject obj = Instantiate(saintPrefab, Vector3.zero, Quaternion.identity);

        obj.transform.parent = GameObject.Find("game Root").transform;
        obj.transform.localScale = getCharacterSize(prefabName);
        obj.name = prefabName;
        obj.transform.position = position;
        playerPool.Add(obj);
        characterCtrl ctrl_ = obj.GetComponent<characterCtrl>();

        ctrl_.characterType(characterCtrl.ECHARACTERTYPE.fellow, 0);
        ctrl_.oderSort(0);
        ctrl_._aniMgr._skeletonAni.timeScale = gameSpeed;
        tableDataString = "/DB/baseStateFellowList/arrayFellow";
        DMSimpleJSON.JSONNode fellowTableJs = CDTables.instance.GetData(tableDataString.Substring(4));
        DMSimpleJSON.JSONNode fellowData = fellowTableJs[prefabName];

        // The stat is an integer, and the integer sum below is divided by 10000 only at the end.
        int hpStat = saintDataArray["statHp"].AsInt;    // 캐릭터의 총 stat 수치.
        numUnitAlphabet value = new numUnitAlphabet();
        float perValue = 0;    // 기본 퍼센티지

        //hp
        int hpDefault = fellowData["hp"].AsInt;
        int hpAdd = fellowData["hpValue"].AsInt;
        // With hp 500, hpValue 100 and statHp 5, this gives (500 + 500) / 10000 + 1 = 1.1, so the
        // saint gets 110% of the player's total HP.
        perValue = (hpDefault + (hpAdd * hpStat)) / 10000.0f + 1.0f; // 레벨당 증가퍼센티지 + 기본 퍼센티지
        numUnitAlphabet summonHp = new numUnitAlphabet(playerCharacterTotalHp.getNumToString()) * perValue;
        ctrl_._hp = new numUnitAlphabet(summonHp.getNumToString());
        ctrl_._totalHp = new numUnitAlphabet(summonHp.getNumToString());

        // A re-summon restores the saved HP but keeps the freshly computed maximum.
        if ( firstSummon == false ) {
            ctrl_._hp = new numUnitAlphabet(saintHp.Value);
        }

        soundMgr.instance.PlaySound("suhosin_in", globalGameData.soundVolume);

        // The new HP is written back at once, so the next re-summon reads it.
        saintHpSave();

        setSaintBuff(saintName);

        // A positive remaining time starts the summon timer against the full duration, which the
        // relic bonus extends.
        if ( remainTime > 0 ) {
            bossExtend extend_ = obj.GetComponent<bossExtend>();
            extend_.summonSet(remainTime, globalGameData.summonTime + relicManager.instance.summonSecAdd);
        }
    }

    /// <summary>
    /// Maps the buff type to its dungeon name and applies it through the string overload; an
    /// unmatched value maps to the empty name, which clears the buff.
    /// </summary>
    public void setSaintBuff(ESAINTBUFF type) {
        string name = string.Empty;

        switch (type) {

            case ESAINTBUFF.animal:
                name = "animalDungeon";
                break;

            case ESAINTBUFF.religiousBody:
                name = "religiousBodyDungeon";
                break;

            case ESAINTBUFF.indie:
                name = "indieDungeon";
                break;

            case ESAINTBUFF.drifting:
                name = "driftingDungeon";
                break;

            case ESAINTBUFF.hsiYuChi:
                name = "hsiYuChiDungeon";
                break;

        }

        setSaintBuff(name);
    }

    /// <summary>
    /// Sets _saintBuff from a dungeon name and applies the resulting percentage to each player-side
    /// fighter, excluding bossExtend and portal entries; an unknown name ends the buff.
    /// </summary>
    public void setSaintBuff(string name) {
        string arrayDataString = "/DB/baseStateFellowList";
        DMSimpleJSON.JSONNode saintBufDataJs = CDTables.instance.GetData(arrayDataString.Substring(4));

        string saintBufKey = string.Empty;
        characterCtrl.EATTRIBUTETYPE attribute = characterCtrl.EATTRIBUTETYPE.none;

        // Each boss on the player side whose attribute matches the buff's attribute adds 0.1 to
        // the relic multiplier.
        float matchingBossAdd = 0.1f;

        float attributeAdd = 0f;

        float per = 1.0f;
        string str = string.Empty;

        switch (name) {
            case "animalDungeon":
                _saintBuff = ESAINTBUFF.animal;
                saintBufKey = "saintAnimal";
                attribute = characterCtrl.EATTRIBUTETYPE.stun;
                per = relicManager.instance.saintStunBuffAddPer;
                str = "damageUp";
                break;
            case "religiousBodyDungeon":
                _saintBuff = ESAINTBUFF.religiousBody;
                saintBufKey = "saintReligiousBody";
                attribute = characterCtrl.EATTRIBUTETYPE.poison;
                per = relicManager.instance.saintPoisonBuffAddPer;
                str = "speedUp";
                break;
            case "indieDungeon":
                _saintBuff = ESAINTBUFF.indie;
                saintBufKey = "saintIndie";
                attribute = characterCtrl.EATTRIBUTETYPE.fire;
                per = relicManager.instance.saintFireBuffAddPer;
                str = "skillDamageUp";
                break;
            case "driftingDungeon":
                _saintBuff = ESAINTBUFF.drifting;
                saintBufKey = "saintDrifting";
                attribute = characterCtrl.EATTRIBUTETYPE.ice;
                per = relicManager.instance.saintIceBuffAddPer;
                str = "hpUp";
                break;
            case "hsiYuChiDungeon":
                _saintBuff = ESAINTBUFF.hsiYuChi;
                // This case reads the same buff table entry as animalDungeon.
                saintBufKey = "saintAnimal";
                attribute = characterCtrl.EATTRIBUTETYPE.fire;
                per = relicManager.instance.saintFireBuffAddPer;
                str = "damageUp";
                break;
            default:
                _saintBuff = ESAINTBUFF.none;
                per = 1.0f;
                break;
        }

        float saintBufAdd = 0;
        // A key is set only when a case matched, so the default case keeps saintBufAdd at 0.
        if ( saintBufKey.Length > 1 ) {
            DMSimpleJSON.JSONNode saintBufInfoDataJs = saintBufDataJs["fellowBufEffect"][saintBufKey];
            // The table value is a whole percentage: 20 becomes 0.2.
            saintBufAdd = saintBufInfoDataJs["value"].AsFloat / 100f;
        }

        characterCtrl ctrl;
        for ( int i = 0; i < playerPool.Count; i++ ) {
            if ( playerPool[i] == null )
                continue;

            bossExtend boss = playerPool[i].GetComponent<bossExtend>();
            if ( boss )
                continue;
            // Only bossCtrl entries without bossExtend count toward the attribute bonus.
            bossCtrl bossController = playerPool[i].GetComponent<bossCtrl>();
            if ( bossController ) {
                ctrl = playerPool[i].GetComponent<characterCtrl>();
                if ( attribute == ctrl._attribute ) {
                    attributeAdd += matchingBossAdd;
                }
            }
        }

        buffLabel.gameObject.SetActive(_saintBuff != ESAINTBUFF.none);

        // With a base of 0.2, a relic multiplier of 1.0 and one matching boss, per is 0.2 * 1.1 =
        // 0.22; the label shows 22% and startBuff gets 1.22.
        per = saintBufAdd * (per + attributeAdd);

        for ( int i = 0; i < playerPool.Count; i++ ) {
            if ( playerPool[i] == null )
                continue;

            bossExtend boss = playerPool[i].GetComponent<bossExtend>();
            if ( boss )
                continue;

            // Portals never receive the saint buff.
            potalCtrl potal = playerPool[i].GetComponent<potalCtrl>();
            if ( potal )
                continue;

            ctrl = playerPool[i].GetComponent<characterCtrl>();

            // A fighter losing the drifting buff gets back its maximum HP from before the raise,
            // its current HP keeping its ratio, so the next drifting saint raises it from there.
            if ( ctrl._buff == ESAINTBUFF.drifting && _saintBuff != ESAINTBUFF.drifting ) {
                float hpRatio = ctrl._hp / ctrl._totalHp;
                ctrl._totalHp = ctrl._totalHpBeforeBuff;
                ctrl._hp = ctrl._totalHp * hpRatio;
            }

            // The none case ends the buff on each fighter and leaves the label hidden.
            if ( _saintBuff == ESAINTBUFF.none ) {
                ctrl.endBuff();
            }
            else {
                // The previous buff is read before startBuff replaces it, so the HP raise further
                // down can tell a new drifting buff from a repeated one.
                ESAINTBUFF buffBefore = ctrl._buff;
                ctrl.startBuff(_saintBuff, ctrl._shadowEffectTransform.position, (1.0f + per)); // 특성정보 추가

                string buffStr = stringMgr.instance.getJsonToStringData(str) + " " + string.Format("{0:0.##}%", (per * 100));
                buffLabel.text = buffStr;

                if ( _saintBuff == ESAINTBUFF.drifting && buffBefore != ESAINTBUFF.drifting ) {
                    // The drifting buff multiplies HP by 1 + per, as the label shows, once for a
                    // fighter that did not have it yet.
                    ctrl._hp = ctrl._hp * (1.0f + per);
                    ctrl._totalHpBeforeBuff = ctrl._totalHp;
                    ctrl._totalHp = ctrl._totalHp * (1.0f + per);
                }
            }
        }
    }
}
