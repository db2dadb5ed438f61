/*
 * Drives the stone defence popup, the skill cooldown buttons and relic drops for gameMgr, reading
 * and writing the shared JSON tree through CDTables. Stone slot levels live in stoneCompomentList.
 * A first tap selects a slot. A second tap fuses equal levels, moves a stone into an empty slot or
 * swaps two stones. Animation coroutines hold stoneCompmentLock until their SpringPosition
 * settles, then redraw through stoneManagerInit. Summoning fills the first empty slot at level 1
 * and spends a slot charge, and tier levels in stoneList set upgrade prices and stat bars. Skill
 * buttons store an end-cooldown value and start startSkill, and relic code rolls a weighted grade,
 * then adds a relic row or raises an owned relic's stored maxLevel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DMSimpleJSON;

public partial class gameMgr : MonoBehaviour {

    /// <summary>
    /// Handles a tap on stone slot index, using stoneSelectCompoment as two-tap state where -1
    /// means nothing is picked. The first tap on a slot with a level above zero picks it. The
    /// second tap acts on the picked slot and the tapped one, unless an animation holds
    /// stoneCompmentLock. stoneCompomentList is changed here, before or as the animation starts,
    /// and the closing loop redraws the selection markers.
    /// </summary>
    public void stoneCompomentBtn(int index) {
        soundMgr.instance.PlaySound("buttonSound", globalGameData.soundVolume);

        // Each path has its first four characters, "/DB/", cut off before it is passed to GetData,
        // so this one looks up "tables/user/history/stoneDefence".
        string jsonPath = "/DB/tables/user/history/stoneDefence";
        JSONNode jsonNodeList = CDTables.instance.GetData(jsonPath.Substring(4));
        JSONArray jsonArrayList = jsonNodeList["stoneCompomentList"].AsArray;

        // useSelect decides whether the closing loop shows the markers; fusionSelect decides
        // whether a second tap clears the selection or returns early.
        bool useSelect = false;
        bool fusionSelect = false;

        GameObject stoneComponet = GameObject.Find("stoneDefenceManagerPopup/panel/stoneComponet");
        if(stoneSelectCompoment == -1) {
            useSelect = true;
            stoneSelectCompoment = index;

            int stoneLevel = jsonArrayList[stoneSelectCompoment].AsInt;

            // An empty slot (level 0) cannot be picked, so the selection goes back to -1 and the
            // method returns without redrawing any markers.
            if(stoneLevel <= 0) {
                stoneSelectCompoment = -1;
                stoneCompmentLock = false;
                return;
            }
        } else {
            // While a move, fusion or swap animation runs, a second tap does nothing here. It
            // falls through to the loop with useSelect false, which hides every marker while the
            // stored pick stays as it is.
            if(!stoneCompmentLock) {
                fusionSelect = true;
                jsonPath = "/DB/stoneState/stoneStateList";
                JSONNode jsonNodeStateList = CDTables.instance.GetData(jsonPath.Substring(4));

                int stoneLevel = jsonArrayList[stoneSelectCompoment].AsInt;
                int stoneChangeLevel = jsonArrayList[index].AsInt;

                // tr and iconTr belong to the tapped slot, tr1 and iconTr1 to the picked one. Both
                // icons are reset to depth 11, and any icon that flies is raised to 15 so it draws
                // above the others.
                Transform tr = stoneComponet.transform.FindChild(index.ToString());
                Transform tr1 = stoneComponet.transform.FindChild(stoneSelectCompoment.ToString());

                Transform iconTr = tr.FindChild("icon");
                Transform iconTr1 = tr1.FindChild("icon");
                UISprite uisprite = iconTr.GetComponent<UISprite>();
                uisprite.depth = 11;

                uisprite = iconTr1.GetComponent<UISprite>();
                uisprite.depth = 11;

                // Tapping the picked slot again only cancels the pick: fusionSelect stays true, so
                // the selection is cleared below.
                if(stoneSelectCompoment == index) {

                } else if(stoneLevel == stoneChangeLevel) {

                    // Equal levels fuse into the tapped slot one level up, as long as the result
                    // does not exceed the number of stone states. Example: two level-3 stones give
                    // 4, and with 10 states 4 <= 10, so the picked slot becomes 0 and the tapped
                    // slot 4. If stoneList entry upgradeValue - 1 still has lv 0, it is set to 1,
                    // and stoneUpgradeInit then unlocks every lower entry too.
                    int upgradeValue = stoneChangeLevel + 1;

                    if (upgradeValue <= jsonNodeStateList.Count) {
                        jsonArrayList[stoneSelectCompoment].AsInt = 0;
                        jsonArrayList[index].AsInt = upgradeValue;

                        if (CDTables.rootJson["tables"]["user"]["history"]["stoneDefence"]["stoneList"][upgradeValue - 1]["lv"].AsInt == 0) {
                            CDTables.rootJson["tables"]["user"]["history"]["stoneDefence"]["stoneList"][upgradeValue - 1]["lv"].AsInt = 1;
                            stoneUpgradeInit();
                        }
                        uisprite = iconTr1.GetComponent<UISprite>();
                        uisprite.depth = 15;

                        SpringPosition springPosition = iconTr1.GetComponent<SpringPosition>();
                        // The picked icon springs toward the tapped slot. The coroutine waits for
                        // the spring to stop before resetting the icon and redrawing.
                        springPosition.target = iconTr.position;
                        springPosition.enabled = true;

                        StartCoroutine(stoneCompomentFusion(tr, iconTr1, iconTr1.position, springPosition));
                    } else {
                        string systemMsg = stringMgr.instance.getJsonToStringData("stoneHelp8");
                        systemMessage(systemMsg, 2.0f);

                        // At the top level the fusion is refused with a message and fusionSelect
                        // is cleared. The method then returns with the pick kept and the markers
                        // left as they were.
                        fusionSelect = false;
                    }
                }else if(stoneChangeLevel == 0) {
                    uisprite = iconTr1.GetComponent<UISprite>();
                    uisprite.depth = 15;
                    SpringPosition springPosition = iconTr1.GetComponent<SpringPosition>();
                    springPosition.target = iconTr.position;
                    springPosition.enabled = true;

                    StartCoroutine(stoneCompomentMove(iconTr1, iconTr1.position, springPosition));

                    jsonArrayList[stoneSelectCompoment].AsInt = 0;
                    jsonArrayList[index].AsInt = stoneLevel;
                } else {
                    // Different non-zero levels swap: both icons fly toward each other's slot and
                    // the two levels are exchanged in the data.
                    uisprite = iconTr1.GetComponent<UISprite>();
                    uisprite.depth = 15;
                    uisprite = iconTr.GetComponent<UISprite>();
                    uisprite.depth = 15;
                    SpringPosition springPosition1 = iconTr1.GetComponent<SpringPosition>();
                    springPosition1.target = iconTr.position;
                    springPosition1.enabled = true;
                    SpringPosition springPosition = iconTr.GetComponent<SpringPosition>();
                    springPosition.target = iconTr1.position;
                    springPosition.enabled = true;

                    StartCoroutine(stoneCompomentChange(iconTr1, iconTr1.position, iconTr, iconTr.position, springPosition1, springPosition));

                    jsonArrayList[stoneSelectCompoment].AsInt = stoneChangeLevel;
                    jsonArrayList[index].AsInt = stoneLevel;
                }

                // Every branch except the refused fusion ends here, with the pick cleared and the
                // loop hiding the markers.
                if (!fusionSelect) {
                    return;
                }else {
                    stoneSelectCompoment = -1;
                    useSelect = false;
                }
            }
        }
        int stoneStepLevel = 0;
        int stepValue = 0;
        // The loop expects 20 slot children named "0" to "19" under stoneComponet, and at least 20
        // entries in stoneCompomentList. Each marker's alpha tween is reset to run from 1 to 0
        // before its mode is chosen.
        for (int i = 0; i < 20; i++) {
            stoneStepLevel = jsonArrayList[i].AsInt;
            Transform stoneItemTr = stoneComponet.transform.FindChild(i.ToString());

            Transform stepLabel = stoneItemTr.FindChild("stepLabel");
            Transform numLabel = stoneItemTr.FindChild("numLabel");
            Transform icon = stoneItemTr.FindChild("icon");
            Transform select = stoneItemTr.FindChild("selectIcon");

            select.gameObject.SetActive(useSelect);

            TweenAlpha tweenAlpha = select.GetComponent<TweenAlpha>();

            tweenAlpha.from = 1.0f;
            tweenAlpha.to = 0.0f;

            tweenAlpha.ResetToBeginning();

            UISprite uisprite = select.GetComponent<UISprite>();

            // With a pick active, sprite 08_selectUI_01 marks the picked slot at full alpha.
            // 08_selectUI_02 blinks on every other slot holding the same level, a fusion target,
            // and 08_selectUI_00 marks the rest. Empty slots never blink, because the picked level
            // is above zero.
            if (useSelect) {
                if (stoneSelectCompoment == i) {
                    tweenAlpha.enabled = false;
                    uisprite.alpha = 1.0f;
                    stepValue = 1;
                } else if (stoneStepLevel == jsonArrayList[stoneSelectCompoment].AsInt) {
                    tweenAlpha.enabled = true;
                    uisprite.alpha = 0.0f;
                    stepValue = 2;
                } else {
                    tweenAlpha.enabled = false;
                    uisprite.alpha = 1.0f;
                    stepValue = 0;
                }
                string stepBkIcon = string.Format("08_selectUI_{0:00}", stepValue);

                gameObjectSetMgr.instance.setGameObjectSprite(select, stepBkIcon);
            }
        }
    }

    /// <summary>
    /// Holds stoneCompmentLock while the picked icon springs to an empty slot, checking every 0.02
    /// seconds. Once the SpringPosition is no longer active and enabled, the icon goes back to its
    /// own slot origin and stoneManagerInit redraws from the data, which has already moved. The
    /// lock is then released.
    /// </summary>
    private IEnumerator stoneCompomentMove(Transform tr, Vector3 ori, SpringPosition sp) {

        stoneCompmentLock = true;

        soundMgr.instance.PlaySound("boss2_hit", globalGameData.soundVolume);

        while (true) {
            if (!sp.isActiveAndEnabled) {
                tr.position = ori;
                stoneManagerInit();

                soundMgr.instance.PlaySound("boss7_skill", globalGameData.soundVolume);

                stoneCompmentLock = false;
                yield break;
            }
            yield return new WaitForSeconds(0.02f);
        }
    }

    /// <summary>
    /// Waits the same way as the move coroutine. On arrival it also plays the release effect at the
    /// tapped slot, stoneComponetTr, through stoneSummonAni(false, ...).
    /// </summary>
    private IEnumerator stoneCompomentFusion(Transform stoneComponetTr, Transform tr, Vector3 ori, SpringPosition sp) {

        stoneCompmentLock = true;

        soundMgr.instance.PlaySound("boss2_hit", globalGameData.soundVolume);

        while (true) {
            if (!sp.isActiveAndEnabled) {
                stoneSummonAni(false, stoneComponetTr.position);
                tr.position = ori;

                stoneManagerInit();

                soundMgr.instance.PlaySound("boss29_skill", globalGameData.soundVolume);

                stoneCompmentLock = false;
                yield break;
            }
            yield return new WaitForSeconds(0.02f);
        }
    }

    /// <summary>
    /// Waits until both springs have stopped, so neither icon is reset while the other is still
    /// moving. It then puts both icons back at their origins and redraws.
    /// </summary>
    private IEnumerator stoneCompomentChange(Transform tr, Vector3 ori, Transform tr1, Vector3 ori1, SpringPosition sp, SpringPosition sp1) {

        stoneCompmentLock = true;

        soundMgr.instance.PlaySound("boss2_hit", globalGameData.soundVolume);

        while (true) {
            if (!sp.isActiveAndEnabled && !sp1.isActiveAndEnabled) {

                tr.position = ori;
                tr1.position = ori1;
                stoneManagerInit();

                soundMgr.instance.PlaySound("boss7_skill", globalGameData.soundVolume);

                stoneCompmentLock = false;
                yield break;
            }
            yield return new WaitForSeconds(0.02f);
        }
    }

    /// <summary>
    /// Summons into the first slot whose level is 0, and only that slot, because of the break.
    /// currentStoneSlot works as a charge count. With 1 left it drops to 0, the slot becomes level
    /// 1 and the summon button is disabled. With 0 left the count would reach -1, so stoneHelp10 is
    /// shown and nothing changes. With no empty slot, stoneHelp9 is shown.
    /// </summary>
    public void stoneSummonBtn() {

        soundMgr.instance.PlaySound("hit_beat01", globalGameData.soundVolume);

        string jsonPath = "/DB/tables/user/history/stoneDefence";
        JSONNode jsonStoneDefence = CDTables.instance.GetData(jsonPath.Substring(4));
        JSONArray jsonArrayList = jsonStoneDefence["stoneCompomentList"].AsArray;



        bool summonFlag = false;
        for (int i = 0; i < jsonArrayList.Count; i++) {
            int stoneStepLevel = jsonArrayList[i].AsInt;
            if(stoneStepLevel == 0) {
                GameObject stoneComponet = GameObject.Find("stoneDefenceManagerPopup/panel/stoneComponet");
                
                summonFlag = true;

                int slot = jsonStoneDefence["currentStoneSlot"].AsInt;
                slot -= 1;

                if (slot < 0) {
                    string systemMsg = stringMgr.instance.getJsonToStringData("stoneHelp10");
                    systemMessage(systemMsg, 2.0f);
                } else {
                    jsonArrayList[i].AsInt = 1;
                    jsonStoneDefence["currentStoneSlot"].AsInt = slot;

                    // A summon makes sure stoneList entry 0 is unlocked, and redraws the upgrade
                    // bars when it had to unlock it.
                    if (CDTables.rootJson["tables"]["user"]["history"]["stoneDefence"]["stoneList"][0]["lv"].AsInt == 0) {
                        CDTables.rootJson["tables"]["user"]["history"]["stoneDefence"]["stoneList"][0]["lv"].AsInt = 1;
                        stoneUpgradeInit();
                    }

                    if (slot == 0) {
                        UIButton btn = stoneComponet.transform.FindChild("summonBtn").GetComponent<UIButton>();
                        btn.isEnabled = false;
                    }

                    Transform tr = stoneComponet.transform.FindChild(i.ToString());
                    stoneSummonAni(true, tr.position);
                }

                break;
            }
        }

        if (!summonFlag) {
            string systemMsg = stringMgr.instance.getJsonToStringData("stoneHelp9");
            systemMessage(systemMsg, 2.0f);
        }
    }

    /// <summary>
    /// Plays the summon or release Spine animation at a slot's world position. A release also
    /// spawns a hammer effect from uiEffect, sorted at 26 above the pooled effect at 25, and
    /// destroys it when its animation's endTime passes. The pooled item from getDamageEffectItem
    /// goes back through setDamageEffectItem with its animation's end time. stoneManagerInit is
    /// scheduled 0.1 seconds later only when such an item was available.
    /// </summary>
    void stoneSummonAni(bool summon, Vector3 position) {
        string stoneAniName = string.Empty;
        if (summon) {
            stoneAniName = "summon";
        } else {
            stoneAniName = "release";
        }


        if (!summon) {
            GameObject hitEff = Instantiate(resourceLoadMgr.instance.uiEffect, position, Quaternion.identity);
            hitEff.transform.parent = GameObject.Find("game Root").transform;
            hitEff.transform.localScale = new Vector3(80, 80, 80);
            hitEff.transform.position = position + new Vector3(0.05f, -0.03f, 0);
            Spine.Unity.SkeletonAnimation skeletonAnimation = hitEff.GetComponent<Spine.Unity.SkeletonAnimation>();
            Renderer ren = skeletonAnimation.GetComponent<Renderer>();
            ren.sortingOrder = 26;
            skeletonAnimation.state.SetAnimation(0, "hammer", false);
            Spine.TrackEntry te = skeletonAnimation.state.GetCurrent(0);
            Destroy(hitEff, te.endTime);
        }
        GameObject go = resourceLoadMgr.instance.getDamageEffectItem();
        if (go) {
            go.transform.parent = GameObject.Find("game Root").transform;
            go.transform.localScale = new Vector3(25, 25, 25);
            go.transform.position = position + new Vector3(-0.02f, -0.06f, 0);

            Spine.Unity.SkeletonAnimation skeletonAnimation = go.GetComponent<Spine.Unity.SkeletonAnimation>();
            Renderer ren = skeletonAnimation.GetComponent<Renderer>();
            ren.sortingOrder = 25;
            skeletonAnimation.state.SetAnimation(0, stoneAniName, false);
            Spine.TrackEntry te = skeletonAnimation.state.GetCurrent(0);

            resourceLoadMgr.instance.setDamageEffectItem(go, te.endTime);

            StartCoroutine(stoneSummonComplete(0.1f));
        }
    }
    private IEnumerator stoneSummonComplete(float endTime) {
        yield return new WaitForSeconds(endTime);
        stoneManagerInit();
    }

    /// <summary>
    /// Refreshes the soul stone label, then normalises tier unlocks and redraws every upgrade bar.
    /// Walking stoneList from the last entry down, once any entry with lv above 0 has been seen,
    /// every lower entry still at 0 is set to 1. Example: lv values [0, 0, 3, 0] become [1, 1, 3,
    /// 0].
    /// </summary>
    public void stoneUpgradeInit() {

        string jsonPath = "/DB/stoneState/stoneStateList";
        JSONNode jsonNodeStateList = CDTables.instance.GetData(jsonPath.Substring(4));

        GameObject stoneLabel = GameObject.Find("stoneDefenceManagerPopup/panel/stonePay/stoneLabel");
        string soulStone = CDTables.rootJson["tables"]["user"]["soulStone"].Value;
        gameObjectSetMgr.instance.setGameObjectLabel(stoneLabel.transform, soulStone);

        JSONArray jsonArrayList = jsonNodeStateList.AsArray;

        jsonPath = "/DB/tables/user/history/stoneDefence/stoneList";
        JSONNode jsonStoneDefenceList = CDTables.instance.GetData(jsonPath.Substring(4));
        JSONArray jsonArraystoneDefenceList = jsonStoneDefenceList.AsArray;

        bool nextStep = false;
        for(int i=jsonArraystoneDefenceList.Count-1;i>=0; i--) {
            if(nextStep) {
                if(jsonArraystoneDefenceList[i]["lv"].AsInt == 0) {
                    jsonArraystoneDefenceList[i]["lv"].AsInt = 1;
                }
            }
            if(jsonArraystoneDefenceList[i]["lv"].AsInt > 0) {
                nextStep = true;
            }
        }

        // One bar is drawn per stoneStateList entry. The same index is used for stoneStateList,
        // stoneList and the bar child named by that number.
        for(int i=0; i<jsonArrayList.Count; i++) {
            stoneUpgradeInitBar(i);
        }
    }

    /// <summary>
    /// Fills the bar named index. The icon is 07_GargoyleUI_ with index + 1 padded to two digits.
    /// The name label joins index + 1, the translated stoneStep and stone strings and " Lv." with
    /// the level, for example "1…Lv.3". A disable overlay shows while lv is 0. The cost shown is
    /// payValue times the current level, which is what stoneUpgradeBtn charges, and the attack and
    /// defence labels set the current level beside level + 1.
    /// </summary>
    private void stoneUpgradeInitBar(int index) {
        string jsonPath = "/DB/stoneState/stoneStateList";
        JSONNode jsonNodeStateList = CDTables.instance.GetData(jsonPath.Substring(4));
        JSONArray jsonArrayList = jsonNodeStateList.AsArray;

        GameObject panelObject = GameObject.Find("stoneDefenceManagerPopup/panel/stoneUpgrade/stoneUpgradeScroll");

        Transform tr = panelObject.transform.FindChild(index.ToString());

        // icon
        string iconImage = string.Format("07_GargoyleUI_{0:00}", index + 1);
        Transform icon = tr.transform.FindChild("icon");
        gameObjectSetMgr.instance.setGameObjectSprite(icon, iconImage);

        // name
        Transform name = tr.transform.FindChild("name");
        int stoneLevel = CDTables.rootJson["tables"]["user"]["history"]["stoneDefence"]["stoneList"][index]["lv"].AsInt;
        string stoneStep = stringMgr.instance.getJsonToStringData("stoneStep");
        string stoneName = stringMgr.instance.getJsonToStringData("stone");
        iconImage = string.Format("{0}{1}{2} Lv.{3}", index + 1, stoneStep, stoneName, stoneLevel);
        gameObjectSetMgr.instance.setGameObjectLabel(name, iconImage);

        Transform banStone = tr.transform.FindChild("disibleBar");
        banStone.gameObject.SetActive(stoneLevel==0);

        // btn
        Transform btn = tr.FindChild("btn");
        Transform btnValue = btn.transform.FindChild("value");
        Transform btnText = btn.transform.FindChild("text");

        iconImage = stringMgr.instance.getJsonToStringData("fellowUpgradeBtn");
        gameObjectSetMgr.instance.setGameObjectLabel(btnText, iconImage);

        string payValue = (jsonArrayList[index]["payValue"].AsInt * stoneLevel).ToString();
        gameObjectSetMgr.instance.setGameObjectLabel(btnValue, payValue);

        // bargrape
        Transform barBg = tr.FindChild("barBg");
        Transform Avalue = barBg.transform.FindChild("Avalue");
        Transform AupgradeValue = barBg.transform.FindChild("AupgradeValue");
        Transform Dvalue = barBg.transform.FindChild("Dvalue");
        Transform DupgradeValue = barBg.transform.FindChild("DupgradeValue");

        numUnitAlphabet damage;
        numUnitAlphabet hp;
        getStoneDamageHp(index, stoneLevel, out damage, out hp);

        gameObjectSetMgr.instance.setGameObjectLabel(Avalue, damage.getAlphabetStr());
        gameObjectSetMgr.instance.setGameObjectLabel(Dvalue, hp.getAlphabetStr());

        // At lv 0 the current values read "0", while the next values show level 1 taken from the
        // table.
        getStoneDamageHp(index, stoneLevel + 1, out damage, out hp);

        gameObjectSetMgr.instance.setGameObjectLabel(AupgradeValue, damage.getAlphabetStr());
        gameObjectSetMgr.instance.setGameObjectLabel(DupgradeValue, hp.getAlphabetStr());
    }

    /// <summary>
    /// Computes stats from stoneStateList entry index as base plus per-level step times lv, reading
    /// each value as a string into numUnitAlphabet. Example: damage 100 and damageValue 20 at lv 3
    /// give 100 + 20 × 3 = 160. At lv 0 both results are replaced with "0", whatever the formula
    /// gives.
    /// </summary>
    private void getStoneDamageHp(int index, int lv , out numUnitAlphabet damage, out numUnitAlphabet hp) {
        
        string jsonPath = "/DB/stoneState/stoneStateList";
        JSONNode jsonNodeStateList = CDTables.instance.GetData(jsonPath.Substring(4));
        JSONArray jsonArrayList = jsonNodeStateList.AsArray;

        string damagebasepath = jsonArrayList[index]["damage"].Value;
        string hpbasepath = jsonArrayList[index]["hp"].Value;
        string damageUpgradepath = jsonArrayList[index]["damageValue"].Value;
        string hpUpgradepath = jsonArrayList[index]["hpValue"].Value;

        numUnitAlphabet damagebase = new numUnitAlphabet(damagebasepath);
        numUnitAlphabet hpbase = new numUnitAlphabet(hpbasepath);
        numUnitAlphabet damageUpgrade = new numUnitAlphabet(damageUpgradepath);
        numUnitAlphabet hpUpgrade = new numUnitAlphabet(hpUpgradepath);

        damage = damagebase + damageUpgrade * (float)lv;
        hp = hpbase + hpUpgrade * (float)lv;

        if (lv == 0) {
            damage = new numUnitAlphabet("0");
            hp = new numUnitAlphabet("0");
        }
    }

    /// <summary>
    /// Charges payValue times the current level in soul stones. Only when payment returns true is
    /// the label refreshed, the level raised by one and the bar redrawn. Example: payValue 50 at
    /// level 4 costs 200 and leaves the stone at level 5.
    /// </summary>
    public void stoneUpgradeBtn(int index) {
        int stoneLevel = CDTables.rootJson["tables"]["user"]["history"]["stoneDefence"]["stoneList"][index]["lv"].AsInt;

        string jsonPath = "/DB/stoneState/stoneStateList";
        JSONNode jsonNodeStateList = CDTables.instance.GetData(jsonPath.Substring(4));
        JSONArray jsonArrayList = jsonNodeStateList.AsArray;

        int payValue = jsonArrayList[index]["payValue"].AsInt * stoneLevel;

        if (payment(globalGameData.payType.soulStone, payValue, string.Empty, null)) {
            GameObject stoneLabel = GameObject.Find("stoneDefenceManagerPopup/panel/stonePay/stoneLabel");
            string soulStone = CDTables.rootJson["tables"]["user"]["soulStone"].Value;
            gameObjectSetMgr.instance.setGameObjectLabel(stoneLabel.transform, soulStone);

            CDTables.rootJson["tables"]["user"]["history"]["stoneDefence"]["stoneList"][index]["lv"].AsInt = (stoneLevel + 1);

            stoneUpgradeInitBar(index);
        }
    }

    /// <summary>
    /// Scores a fellow from its base stats. An expected-damage sum is divided by attack speed, and
    /// then hp, evasion-weighted hp and move speed are added.
    /// </summary>
    public numUnitAlphabet getTotalState(string prefabName) {
        numUnitAlphabet totalValue = new numUnitAlphabet();

        globalGameData.characterState fellowStats = characterStateDataMgr.instance.getCharacterBaseState(characterCtrl.ECHARACTERTYPE.fellow, prefabName, 0, null, false);

        // The four terms are base damage, skill damage weighted by skillChance percent, damage
        // scaled by critical percent, and damage scaled by twice the deadly percent. Example:
        // damage 100 with critical 50 gives 100 × 1.5 = 150 for the third term.
        totalValue = fellowStats.damage
                            + fellowStats.skillDamage * (fellowStats.skillChance / 100.0f)
                            + fellowStats.damage * (1 + (fellowStats.critical / 100.0f))
                            + fellowStats.damage * (1 + (fellowStats.deadly / 100.0f) * 2);

        // Attack speed is multiplied by 100 and truncated, keeping two decimals before it becomes
        // a numUnitAlphabet, and the quotient is scaled back by 100. Example: a sum of 300 with
        // attackSpeed 1.5 gives 300 / 150 = 2, then 200, which equals 300 / 1.5.
        float aSpeed = fellowStats.attackSpeed * 100;
        int attackSpeedInt = (int)aSpeed;
        numUnitAlphabet attackSpeed = new numUnitAlphabet(attackSpeedInt.ToString());

        float damagePerSpeed = totalValue / attackSpeed;

        damagePerSpeed *= 100;
        int damagePerSpeedInt = (int)damagePerSpeed;

        totalValue = new numUnitAlphabet(damagePerSpeedInt.ToString());

        // Move speed gets the same ×100 truncation and is added as that scaled integer, so 1.25
        // adds 125.
        float mSpeed = fellowStats.moveSpeed * 100;
        int moveSpeedInt = (int)mSpeed;
        numUnitAlphabet moveSpeed = new numUnitAlphabet(moveSpeedInt.ToString());

        totalValue = totalValue + fellowStats.hp
                        + fellowStats.hp * (1 + (fellowStats.evasion / 100.0f))
                        + moveSpeed;


        return totalValue;
    }

    /// <summary>
    /// Restarts the startSkill coroutine for stateName only when the stored {stateName}EndCollTime
    /// is above 0, so a cooldown still running can carry on.
    /// </summary>
    private void skillCoolTimeCheck(string stateName) {
        string jsonPath = "/DB/tables/user/player";
        JSONNode jsonNode = CDTables.instance.GetData(jsonPath.Substring(4));
        string str = string.Format("{0}EndCollTime", stateName);
        int endCollTime = jsonNode[str].AsInt;
        if(endCollTime > 0) {
            StartCoroutine(startSkill(stateName, jsonNode));
        }
    }

    /// <summary>
    /// Starts a skill's cooldown, picking the value by name. Names containing "Summon" use
    /// summonCoolTime + summonTime + relic summonSecAdd. Names containing "Gargoyle" use
    /// gargoyleEndCoolTime. Any other name reads coolTime from skillInfo/{stateName} at the
    /// player's skill level and subtracts a relic reduction for the four named skills.
    /// </summary>
    public void startSkillBtn(string stateName) {
        string jsonPath = "/DB/tables/user/player";
        JSONNode jsonNode = CDTables.instance.GetData(jsonPath.Substring(4));

        string str = string.Empty;
        int coolTime = 0;

        int enhanceCoolTime = 0;

        str = string.Format("{0}EndCollTime", stateName);
        if (stateName.Contains("Summon")) {
            coolTime = globalGameData.summonCoolTime + globalGameData.summonTime + relicManager.instance.summonSecAdd;
        } else if (stateName.Contains("Gargoyle")) {
            coolTime = globalGameData.gargoyleEndCoolTime;
        }else {
            jsonPath = "/DB/tables/user/stateInfo";
            JSONNode jsonNodeInfo = CDTables.instance.GetData(jsonPath.Substring(4));

            jsonPath = string.Format("/DB/skillInfo/{0}", stateName);
            JSONNode jsonNodeSkillInfo = CDTables.instance.GetData(jsonPath.Substring(4));
            int stateLevel = jsonNodeInfo[stateName].AsInt;
            JSONArray jsonArraySkillInfo = jsonNodeSkillInfo.AsArray;
            // Skill level 1 maps to array index 0. Example: level 3 reads entry 2, and with
            // coolTime 30 and fireSkillCoolTimeMinus 5, skillFire stores 25.
            JSONNode jsonNodeList = jsonArraySkillInfo[stateLevel - 1];
            coolTime = jsonNodeList["coolTime"].AsInt;

            enhanceCoolTime = 0;
            switch (stateName) {
                case "skillFire":
                    enhanceCoolTime = relicManager.instance.fireSkillCoolTimeMinus;
                    break;

                case "skillIce":
                    enhanceCoolTime = relicManager.instance.iceSkillCoolTimeMinus;
                    break;

                case "skillPoison":
                    enhanceCoolTime = relicManager.instance.poisonSkillCoolTimeMinus;
                    break;

                case "skillStun":
                    enhanceCoolTime = relicManager.instance.stunSkillCoolTimeMinus;
                    break;

                default:
                    break;
            }
        }

        
        // The cooldown is stored as a string in the player node, and startSkill then runs with
        // that same node.
        jsonNode[str] = (coolTime - enhanceCoolTime).ToString();

        StartCoroutine(startSkill(stateName, jsonNode));
    }

    /// <summary>
    /// Sets up a skill button in both "UI Root" and "UI Root_width", since each holds its own copy.
    /// Summon buttons stay locked while saintEquip's value is shorter than 3 characters. Other
    /// buttons are unlocked once the skill level is above 0, and this method never locks them
    /// again. The stored end cooldown is then shown through skillBtnUpdate.
    /// </summary>
    public void skillBtnInit(string stateName) {
        string jsonPath = "/DB/tables/user/stateInfo";
        JSONNode jsonNodeInfo = CDTables.instance.GetData(jsonPath.Substring(4));

        jsonPath = "/DB/tables/user/player";
        JSONNode jsonNodePlayer = CDTables.instance.GetData(jsonPath.Substring(4));

        string str = string.Empty;
        GameObject go = null;
        int skillLevel = 0;

        jsonPath = "/root/UI Root/uiCamera/main/ui/skillBtn";
        str = string.Format("{0}/{1}", jsonPath, stateName);
        go = GameObject.Find(str);
        Transform lockTr = go.transform.FindChild("lock");

        jsonPath = "/root/UI Root_width/uiCamera/main/ui/skillBtn";
        str = string.Format("{0}/{1}", jsonPath, stateName);
        go = GameObject.Find(str);
        Transform lockTr_width = go.transform.FindChild("lock");

        string saint = string.Empty;

        if (stateName.Contains("Summon")) {
            jsonPath = "/DB/tables/user/player/saintEquip";
            JSONNode jsonSaintNode = CDTables.instance.GetData(jsonPath.Substring(4));
            saint = jsonSaintNode.Value;
            lockTr.gameObject.SetActive(saint.Length < 3);
            lockTr_width.gameObject.SetActive(saint.Length < 3);
        }else {
             skillLevel = jsonNodeInfo[stateName].AsInt;
            if (skillLevel > 0) {
                lockTr.gameObject.SetActive(false);
                lockTr_width.gameObject.SetActive(false);
            }
        }

        
        str = string.Format("{0}EndCollTime", stateName);
        int endCollTime = jsonNodePlayer[str].AsInt;
        skillBtnUpdate(stateName, endCollTime);
    }

    /// <summary>
    /// Updates only the copy under the root chosen by resolutionelusPortrait, "UI Root_width" when
    /// it is true, and returns quietly if that button is not found. The label gets the number, but
    /// it and the coolTime overlay are shown only while time is above 0.
    /// </summary>
    public void skillBtnUpdate(string stateName, int time) {
        string jsonPath = "/DB/tables/user/stateInfo";
        JSONNode jsonNodeInfo = CDTables.instance.GetData(jsonPath.Substring(4));

        jsonPath = "/DB/tables/user/player";

        string str = string.Empty;
        GameObject go = null;

        string ui = "UI Root";
        if (resolutionelusPortrait) {
            ui = "UI Root_width";
        }

        jsonPath = string.Format("/root/{0}/uiCamera/main/ui/skillBtn", ui);
        str = string.Format("{0}/{1}", jsonPath, stateName);
        go = GameObject.Find(str);
        if (go == null) {
            return;
        }
        Transform ctTr = go.transform.FindChild("coolTime");

        Transform labelTr = go.transform.FindChild("timeLabel");
        UILabel label = labelTr.GetComponent<UILabel>();
        label.text = time.ToString();
        if(time > 0) {
            labelTr.gameObject.SetActive(true);
            ctTr.gameObject.SetActive(true);
        } else {
            labelTr.gameObject.SetActive(false);
            ctTr.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns the relic info popup, creating it from Resources when no object named relicInfoPopup
    /// exists. A new instance is renamed to the prefab's name, dropping Unity's "(Clone)" suffix so
    /// the next GameObject.Find by that name finds it. An existing popup is refreshed with the
    /// index stored in selectRelicInfo, while a new one is returned without that refresh. Returns
    /// null if the prefab cannot be loaded.
    /// </summary>
    public GameObject loadRelicInfoPopupPrefab(GameObject position) {
        string relicPath = "prefab/popup/relicInfoPopup";

        GameObject go = GameObject.Find("relicInfoPopup");

        GameObject popup = go;

        if (go == null) {
            GameObject popupPrefab = Resources.Load(relicPath) as GameObject;
            if (popupPrefab == null) return null;

            popup = Instantiate(popupPrefab, position.transform.position, Quaternion.identity);
            popup.transform.name = popupPrefab.name;
        } else {
            string jsonPath = "/DB/selectRelicInfo";
            JSONNode jsonNodeList = CDTables.instance.GetData(jsonPath.Substring(4));
            relicInfoPopupInit(jsonNodeList["index"].AsInt);
        }

        return popup;
    }

    /// <summary>
    /// Fills the popup for relic index at a fixed level of 1, so totalValue equals initValue and
    /// upgradeValue adds nothing. The name and spec text come from language arrayTranslation, keyed
    /// by the relic's name or text key and the current language. The spec entry is a format string
    /// that receives totalValue.
    /// </summary>
    public void relicInfoPopupInit(int index) {
        string jsonPath = "/DB/relicInfo/relicArray";

        JSONNode jsonNodeList = CDTables.instance.GetData(jsonPath.Substring(4));
        JSONArray jsonArrayList = jsonNodeList.AsArray;

        GameObject popUpPanel = GameObject.Find("relicInfoPopup");
        Transform tr = popUpPanel.transform;

        JSONNode relicNode = jsonNodeList[index];

        int level = 1;

        Transform iconTr = tr.transform.FindChild("relicIcon");
        UISprite icon = iconTr.GetComponent<UISprite>();
        icon.spriteName = relicNode["icon"].Value;

        Transform nameTr = tr.transform.FindChild("name");
        UILabel nameLabel = nameTr.GetComponent<UILabel>();
        nameLabel.text = string.Format("Lv.{0} {1}", level, CDTables.rootJson["language"]["arrayTranslation"][relicNode["name"].Value][globalGameData.getLanguage()].Value);

        Transform spec1Tr = tr.transform.FindChild("spec1");
        UILabel spec1Label = spec1Tr.GetComponent<UILabel>();

        float initValue = relicNode["initValue"].AsFloat;
        float upValue = relicNode["upgradeValue"].AsFloat;

        float totalValue = initValue + (upValue * (level - 1));

        spec1Label.text = string.Format(CDTables.rootJson["language"]["arrayTranslation"][relicNode["text"].Value][globalGameData.getLanguage()].Value, totalValue);
    }

    /// <summary>
    /// Picks a random relic index among entries with dungeonDrop 1, grouped by rare: 1 is rare, 2
    /// is epic and anything else is normal. Rates are multiplied by 100 and compared with a roll
    /// from 0 to 9999. Example: normal 70 and rare 25 give thresholds 7000 and 9500, so a roll of
    /// 9600 picks epic, 8000 picks rare and 3000 picks normal.
    /// </summary>
    public int relicDrop() {
        string jsonPath = "/DB/relicInfo/relicArray";

        JSONNode jsonNodeList = CDTables.instance.GetData(jsonPath.Substring(4));
        JSONArray jsonArrayList = jsonNodeList.AsArray;

        jsonPath = "/DB/playData/relicDropRate";

        JSONNode jsonNodeDropRate = CDTables.instance.GetData(jsonPath.Substring(4));

        float dropNormal = jsonNodeDropRate["normal"].AsFloat * 100;
        float dropRare = jsonNodeDropRate["rare"].AsFloat * 100;
        float dropEpic = jsonNodeDropRate["epic"].AsFloat * 100;

        List<int> normalList = new List<int>();
        List<int> rareList = new List<int>();
        List<int> epicList = new List<int>();

        for (int i = 0; i < jsonArrayList.Count; i++) {

            if (jsonArrayList[i]["dungeonDrop"].AsInt == 1) {        
                if (jsonArrayList[i]["rare"].AsInt == 1) {
                    rareList.Add(i);
                }else if(jsonArrayList[i]["rare"].AsInt == 2) {
                    epicList.Add(i);
                }else {
                    normalList.Add(i);
                }
            }
        }

        int dropIndex = 0;
        int randomPresent = UnityEngine.Random.Range(0, 10000);
        int index = 0;
        // Rolls past the normal and rare rates pick from the epic list, those past the normal rate
        // from the rare list; a grade with no relics in the table falls to the grade below.
        if (randomPresent >= dropNormal + dropRare && epicList.Count > 0) {
            index = UnityEngine.Random.Range(0, epicList.Count);
            dropIndex = epicList[index];
        }else if (randomPresent >= dropNormal && rareList.Count > 0) {
            index = UnityEngine.Random.Range(0, rareList.Count);
            dropIndex = rareList[index];
        }else {
            index = UnityEngine.Random.Range(0, normalList.Count);
            dropIndex = normalList[index];
        }

        return dropIndex;
    }

    /// <summary>
    /// Gives the player relic index. A relic not yet owned is added through relicAdd, while an
    /// owned one raises its stored maxLevel by one rather than lv. Owned relics are keyed by their
    /// table index as a string, so each key is parsed back to an int for the comparison. Either
    /// way, user data is sent through requsetSetUserData(false) at the end.
    /// </summary>
    public void relicAddAndLevelup(int index) {

        string jsonPath = "/DB/tables/user/relic";

        JSONNode jsonNodeList = CDTables.instance.GetData(jsonPath.Substring(4));

        JSONClass jsonClassList = jsonNodeList as JSONClass;

        jsonPath = "/DB/relicInfo/relicArray";

        JSONNode jsonNodeInfo = CDTables.instance.GetData(jsonPath.Substring(4));
        JSONArray jsonArrayList = jsonNodeInfo.AsArray;

        bool overlap = false;
        string relicKey = string.Empty;

        for (int i = 0; i < jsonClassList.Count; i++) {
            relicKey = jsonClassList.GetKey(i);
            int keyIndex = int.Parse(relicKey);

            if (keyIndex == index) {
                overlap = true;
                break;
            }
        }

        if (overlap) {
            int lv = jsonClassList[relicKey]["lv"].AsInt;

            int maxLevel = jsonArrayList[index]["maxLevel"].AsInt;
            // An owned entry without maxLevel first gets the table's value, so the increment
            // starts from the table's cap.
            if (jsonClassList[relicKey]["maxLevel"] == null) {
                jsonClassList[relicKey]["maxLevel"].AsInt = maxLevel;
            }
            int classLevel = jsonClassList[relicKey]["maxLevel"].AsInt;

            // Relic 51 stops growing once its stored maxLevel reaches 100, and each further copy
            // pays 5 cash through payRise instead.
            if(index == 51 && classLevel >= 100) {
                payRise(globalGameData.payType.cash, 5L, string.Empty, true, 3);
            }else {
                jsonClassList[relicKey]["maxLevel"].AsInt = (classLevel + 1);
                relicManager.instance.relicUpdate();
                relicInit();
            }

        } else {
            relicAdd(index);
        }
        CDnetworkMgr.instance.requsetSetUserData(false);
    }
    /// <summary>
    /// Adds a new relic row and entry, and ignores a negative index. The row offset is taken before
    /// the new key exists: with 3 relics owned, the clone of relicDummy sits 360 units below the
    /// dummy. The entry's lv becomes 1 unless it already held more than 1, in which case it goes up
    /// by one, and maxLevel is copied from the table when missing. relicUpdate and relicInit run
    /// after the row is placed.
    /// </summary>
    private void relicAdd(int index) {
        if(index < 0) {
            return;
        }

        string jsonPath = "/DB/tables/user/relic";

        JSONNode jsonNodeList = CDTables.instance.GetData(jsonPath.Substring(4));

        JSONClass jsonClassList = jsonNodeList as JSONClass;

        GameObject go;
        GameObject goScroll;

        jsonPath = "/root/UI Root/uiCamera/main/ui/relicPanel/relicScorll";
        goScroll = GameObject.Find(jsonPath);

        GameObject goDummy = goScroll.transform.FindChild("relicDummy").gameObject;

        Transform tr = goScroll.transform;

        Vector3 plus = new Vector3(0, -(jsonClassList.Count * 120), 0);

        go = Instantiate(goDummy, goDummy.transform.localPosition, Quaternion.Euler(Vector3.zero));

        string key = index.ToString();

        if (jsonClassList[key]["lv"].AsInt > 1) {
            int lv = jsonClassList[key]["lv"].AsInt;
            jsonClassList[key]["lv"].AsInt = lv + 1;
        } else {
            jsonClassList[key]["lv"] = "1";
        }

        if (eventMgr.instance.currentEventStep == eventMgr.EEVENTSTEP.eventStep1) {
            // The tutorial step check receives the count of relics owned, this one included.
            eventMgr.instance.eventStep1CompleteCheck(eventMgr.EEVENTSTEP1_TYPE.relic, jsonClassList.Count, 0, false);
        }

        if (jsonClassList[key]["maxLevel"] == null) {
            jsonPath = "/DB/relicInfo/relicArray";

            JSONNode jsonNodeInfo = CDTables.instance.GetData(jsonPath.Substring(4));
            JSONArray jsonArrayList = jsonNodeInfo.AsArray;

            int maxLevel = jsonArrayList[index]["maxLevel"].AsInt;
            jsonClassList[key]["maxLevel"].AsInt = maxLevel;
        }

        go.transform.name = key;
        go.transform.parent = tr;
        go.transform.localPosition = goDummy.transform.localPosition + plus;
        go.transform.localScale = goDummy.transform.localScale;
        go.SetActive(true);
        relicManager.instance.relicUpdate();
        relicInit();
    }
}
