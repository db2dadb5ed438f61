/*
 * Plays the story cutscenes between stages from the storyString table, keyed by step number.
 * checkSceneStart matches the saved storyStep to a stage, and sceneChange fades out, swaps the map
 * and branches into the scripted scene1 or a dialogue scene run by startSpeechScene and
 * sceneSpeechAni. Both paths end in endStroy, which restores the UI and may open a popup for the
 * step just played. sceneCoroutine holds the running coroutine so the skip button can cut any path
 * short.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class storyManager : MonoBehaviour {

    static storyManager _instance = null;
    /// <summary>
    /// Creates a new GameObject with this component when none is held; Awake does not assign
    /// _instance, so only this getter sets it.
    /// </summary>
    public static storyManager instance
    {
        get
        {
            if (!_instance)
            {
                _instance = new GameObject("storyManager", typeof(storyManager)).GetComponent<storyManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Story entries keyed by the step number as a string, read for stage, map, prevScene,
    /// nextScene, left, right, speech and endSystemMsg.
    /// </summary>
    DMSimpleJSON.JSONClass jsonStoryStringClass;

    /// <summary>
    /// checkSceneStart only starts a scene while the saved step is below this count.
    /// </summary>
    public int _storyCount = 0;
    /// <summary>
    /// Next story step; sceneStepChcek sets it to the played step plus one, so endStroy reads the
    /// played step as _sceneStep - 1.
    /// </summary>
    public int _sceneStep = 0;
    /// <summary>
    /// Compared with played step numbers in endStroy: 4, 6, 8 and 9 (stoneManager follows
    /// fixedCharge) each open a follow-up.
    /// </summary>
    public enum ESCENETYPE
    {
        none = 0,
        raidScene,
        eventScene = 4,
        gameSpeedScene = 6,
        fixedCharge = 8,
        stoneManager
    }

    void Awake()
    {

    }

    /// <summary>
    /// GetComponentsInChildren&lt;Transform&gt; also returns the parent's own Transform at index 0,
    /// so spawn slots start at 1; index 5 is the fixed slot.
    /// </summary>
    Transform[] scenePoints;
    Transform[] playerPoints;

    /// <summary>
    /// Handle of the current sceneChange or sceneSpeechAni coroutine, which sceneSkipBtn stops.
    /// </summary>
    Coroutine sceneCoroutine;
    
    // Use this for initialization
    void Start() {
        // Substring(4) drops the leading "/DB/", so the table is fetched as "storyString".
        string path = "/DB/storyString";
        DMSimpleJSON.JSONNode jsonNode = CDTables.instance.GetData(path.Substring(4));
        jsonStoryStringClass = jsonNode.AsObject;

        _storyCount = jsonStoryStringClass.Count;

        // The skip button sits under sceneEffect; a click calls sceneSkipBtn.
        GameObject sceneSkip = GameObject.Find("/root/UI Root/uiCamera/sceneEffect/skipBtn");
        UIButton skipBtn = sceneSkip.GetComponent<UIButton>();
        skipBtn.onClick.Add(new EventDelegate(this.sceneSkipBtn));

        _sceneStep = CDTables.rootJson["tables"]["user"]["history"]["storyStep"].AsInt;
        DMScene.DontDestroyOnScene(this.gameObject);
    }

    /// <summary>
    /// Unless review is set, both the saved storyStep and _sceneStep become step + 1, e.g. playing
    /// step 3 stores 4.
    /// </summary>
    void sceneStepChcek(int step, bool review = false)
    {
        if (gameMgr.instance.resolutionelusPortrait)
        {
            gameMgr.instance.setResolutionelusPortraitBtn();
        }

        if (review == false)
        {
            CDTables.rootJson["tables"]["user"]["history"]["storyStep"].AsInt = step + 1;
            _sceneStep = step + 1;
        }
        
    }

    /// <summary>
    /// Example: saved step 0, stage 3, entry "1" with stage 3: step is promoted to 1 and saved,
    /// sceneStart(1) runs and true is returned. Stage 0 or less, a step at or past _storyCount, a
    /// missing entry or another stage all return false.
    /// </summary>
    public bool checkSceneStart(int stage)
    {
        if (stage > 0)
        {
            int step = CDTables.rootJson["tables"]["user"]["history"]["storyStep"].AsInt;
            if (_storyCount > step)
            {
                // The promotion to 1 is saved even when the entry then does not match.
                if (step == 0)
                {
                    step = 1;
                    CDTables.rootJson["tables"]["user"]["history"]["storyStep"].AsInt = step;
                }

                DMSimpleJSON.JSONNode jsonOb = jsonStoryStringClass[step.ToString()];
                if (jsonOb != null && jsonOb["stage"].AsInt == stage)
                {
                    sceneStart(step);
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Ends a cutscene early: restores the top UI, hides the scene effect, stops scene1 and the
    /// tracked coroutine, then runs the same endStroy as a finished scene.
    /// </summary>
    public void sceneSkipBtn()
    {
        GameObject topUi = GameObject.Find("/root/UI Root/uiCamera/main/topUi");
        topUi.SetActive(true);
        GameObject opening = GameObject.Find("/root/UI Root/uiCamera/sceneEffect");
        opening.SetActive(false);

        GameObject sceneSkip = GameObject.Find("/root/UI Root/uiCamera/sceneEffect/skipBtn");
        sceneSkip.SetActive(false);

        // The string overload matches the StartCoroutine("scene1") call; the handle covers the
        // scene change and speech coroutines.
        StopCoroutine("scene1");
        if (sceneCoroutine != null)
        {
            StopCoroutine(sceneCoroutine);
        }
        endStroy();
    }

    /// <summary>
    /// Popups are parked far off-screen for the cutscene; endStroy moves them back to the
    /// doorPoision position.
    /// </summary>
    public void sceneStart(int step)
    {
        gameMgr.instance.feverBar.SetActive(false);

        for (int a = 0; a < popupMgr.instance.popoupNameList.Count; a++ )
        {
            GameObject.Find(popupMgr.instance.popoupNameList[a]).transform.position = new Vector3(100000, 10000, 0);
        }
        sceneCoroutine = StartCoroutine(sceneChange(step));
    }

    /// <summary>
    /// The fade's delay and duration are divided by gameSpeed and sum to the wait below, e.g.
    /// gameSpeed 2 gives a 0.1 s delay, a 0.2 s fade and a 0.3 s wait. The entry's map texture is
    /// then put on every UITexture under gameMap before the scene type is picked.
    /// </summary>
    IEnumerator sceneChange(int step, bool auto = false, bool review = false)
    {
        GameObject sceneSkip = GameObject.Find("/root/UI Root/uiCamera/sceneEffect/skipBtn");
        sceneSkip.SetActive(true);

        gameMgr.instance.stopWarningCoroutine();
        gameMgr.instance.stopCoroutineZen();
        gameMgr.instance.saintHpSave();

        TweenAlpha tween = gameMgr.instance.nextStageBlackBg.GetComponent<TweenAlpha>();
        
        gameMgr.instance.nextStageBlackBg.SetActive(true);
        tween.delay = 0.2f / gameMgr.instance.gameSpeed;
        tween.duration = 0.4f / gameMgr.instance.gameSpeed;
        tween.from = 0;
        tween.to = 1;
        tween.ResetToBeginning();
        tween.enabled = true;

        gameMgr.instance.isStageClear = true;
        gameMgr.instance.isSkillStart = false;

        gameMgr.instance.specialSkillBg.SetActive(false);

        gameMgr.instance.fellowZenCount = 0;
        gameMgr.instance.monsterZenCount = 0;

        yield return new WaitForSeconds(0.6f / gameMgr.instance.gameSpeed);

        soundMgr.instance.PlaySound("next", globalGameData.soundVolume);
        
        gameMgr.instance.startBrushAni();
        gameMgr.instance.isStageClear = false;
        gameMgr.instance.stageClear();

        followCam.instance.setStartPos();
        DMSimpleJSON.JSONNode stepScene = jsonStoryStringClass[step.ToString()];

        UITexture[] map = GameObject.Find("game Root/gameMap").GetComponentsInChildren<UITexture>();
        for (int i = 0; i < map.Length; i++)
        {
            Texture tex = Resources.Load("bg/" + stepScene["map"].Value, typeof(Texture)) as Texture;
            map[i].mainTexture = tex;
        }
        
        // auto skips the prevScene/nextScene lookup; scene1 uses it to go straight to the dialogue
        // of step 1.
        if (auto == true)
        {
            startSpeechScene(step);
        }
        else 
        {
            // prevScene wins over nextScene when both are positive; with neither, the step is a
            // plain dialogue scene.
            int prev = stepScene["prevScene"].AsInt;
            int next = stepScene["nextScene"].AsInt;
            if (prev > 0)
            {
                startSceneMode(prev, review);
            }
            else if (next > 0)
            {
                startSceneMode(next, review);
            }
            else
            {
                startSpeechScene(step, review);
            }
        }
    }

    /// <summary>
    /// The left speaker spawns at playerPoints[5] and the right one at scenePoints[5], both frozen
    /// in idle with hp bars hidden and added to playerPool; the top UI gives way to the scene
    /// effect and the camera is released.
    /// </summary>
    void startSpeechScene(int step, bool review = false)
    {
        DMSimpleJSON.JSONNode speechScene = jsonStoryStringClass[step.ToString()];
        sceneStepChcek(step, review);

        scenePoints = GameObject.Find("/root/game Root/gameMap/scenePoint").GetComponentsInChildren<Transform>();
        playerPoints = GameObject.Find("/root/game Root/gameMap/PlayerSpawnPoint").GetComponentsInChildren<Transform>();

        float time = 0;
        int pos = 5;

        string personLeft = speechScene["left"].Value;
        GameObject characterPrefab = resourceLoadMgr.instance.getPrefab(personLeft);
        // The prefab comes from the entry's left name, but size and name come from
        // resourceLoadMgr.instance.player.
        GameObject player = GameObject.Instantiate(characterPrefab, playerPoints[pos].position, Quaternion.identity);
        player.transform.parent = GameObject.Find("game Root").transform;
        player.transform.localScale = gameMgr.instance.getCharacterSize(resourceLoadMgr.instance.player.name);
        player.name = resourceLoadMgr.instance.player.name;
        characterCtrl characterCtrl = player.GetComponent<characterCtrl>();

        characterCtrl.oderSort(pos);
        characterCtrl.stopSpeech();

        characterCtrl._playerStartAni = true;
        characterCtrl._moveSpeed = 0;
        characterCtrl.stopHpUpdate();
        characterCtrl._aniMgr.setIdleAni();

        playerCtrl playerCtrl = player.GetComponent<playerCtrl>();

        if (playerCtrl != null)
        {
            gameMgr.instance.playerCharacterObj = playerCtrl;
            // On step 0 the value setFormerAni returns is waited in playerStartAni and also delays
            // sceneSpeechAni, so lines start after it.
            if (step == 0)
            {
                time = characterCtrl._aniMgr.setFormerAni();
                StartCoroutine(playerStartAni(characterCtrl, time, false));
                
                followCam.instance.startFormer();
                fileMgr.instance.fileSave();
            }

        }

        Transform hpTransform = player.transform.FindChild("hp");
        hpTransform.gameObject.SetActive(false);

        gameMgr.instance.playerPool.Add(player);

        followCam.instance.setStartPos();

        string personRight = speechScene["right"].Value;
        characterPrefab = resourceLoadMgr.instance.getPrefab(personRight);
        GameObject fellow = GameObject.Instantiate(characterPrefab, scenePoints[pos].position, Quaternion.identity);
        fellow.transform.parent = GameObject.Find("game Root").transform;
        fellow.transform.localScale = gameMgr.instance.getCharacterSize(characterPrefab.name);
        fellow.name = characterPrefab.name;

        hpTransform = fellow.transform.FindChild("hp");
        hpTransform.gameObject.SetActive(false);

        characterCtrl fellowCtrl = fellow.GetComponent<characterCtrl>();
        fellowCtrl._playerStartAni = true;        

        fellowCtrl.oderSort(pos);
        fellowCtrl.characterType(characterCtrl.ECHARACTERTYPE.fellow, pos);
        fellowCtrl._aniMgr.filpX(false);
        fellowCtrl._moveSpeed = 0;
        fellowCtrl.stopSpeech();
        fellowCtrl.stopHpUpdate();
        fellowCtrl._aniMgr.setIdleAni();

        gameMgr.instance.playerPool.Add(fellow);

        GameObject opening = GameObject.Find("/root/UI Root/uiCamera/sceneEffect");
        opening.SetActive(true);

        GameObject mainTopUi = GameObject.Find("/root/UI Root/uiCamera/main/topUi");
        mainTopUi.SetActive(false);

        followCam.instance.cameraTargetChange(null);

        sceneCoroutine = StartCoroutine(sceneSpeechAni(speechScene, characterCtrl, fellowCtrl, time));
        
        // Outside review, step 2 runs the same animalDungeon setup as scene1:
        // packageDungeonEnterJson when the entry has no name, then packageDungeonOpenComplete
        // while thisPackageBuy is false.
        if(step == 2 && review == false)
        {
            string path = "/DB/tables/user/cartoonNormalDungeon";
            DMSimpleJSON.JSONNode jsonNode = CDTables.instance.GetData(path.Substring(4));
            string dungeonName = "animalDungeon";
            if( jsonNode[dungeonName]["name"] == null )
            {
                gameMgr.instance.packageDungeonEnterJson(dungeonName);
            }

            if(jsonNode[dungeonName]["thisPackageBuy"].AsBool == false)
            {
                gameMgr.instance.packageDungeonOpenComplete(dungeonName);
            }
        }
    }

    /// <summary>
    /// After endTime seconds ctrl leaves its start animation, idle with hp updates stopped when
    /// walk is false, or walking otherwise.
    /// </summary>
    IEnumerator playerStartAni(characterCtrl ctrl, float endTime, bool walk = true)
    {
        if(ctrl == null)
        {
            yield break;
        }

        yield return new WaitForSeconds(endTime);        

        ctrl._playerStartAni = false;
        if (walk == false)
        {
            ctrl.stopHpUpdate();
            ctrl._aniMgr.setIdleAni();
        }
        else
        {
            ctrl._aniMgr.setWalkAni();
        }
    }

    /// <summary>
    /// Each line uses its left key if present, else its right; an entry with neither is skipped
    /// with no wait. The translated text shows for its length / 10 seconds, at least 1.3: 25
    /// characters give 2.5 s, 8 give 1.3 s. Afterwards the UI is restored, a non-empty endSystemMsg
    /// is translated and shown, and endStroy runs.
    /// </summary>
    IEnumerator sceneSpeechAni(DMSimpleJSON.JSONNode speechScene, characterCtrl leftCtrl, characterCtrl rightctrl, float endTime)
    {
        yield return new WaitForSeconds(endTime);

        float time = 0;

        DMSimpleJSON.JSONArray speechArray = speechScene["speech"].AsArray;
        DMSimpleJSON.JSONNode left = null;
        DMSimpleJSON.JSONNode right = null;

        for(int i = 0; i < speechArray.Count; i++)
        {

            left = speechArray[i]["left"];
            right = speechArray[i]["right"];

            string speechText;
            if (left != null)
            {
                speechText = CDTables.rootJson["language"]["arrayTranslation"][left.Value][globalGameData.getLanguage()].Value;
                time = speechText.Length / 10f;
                if(time < 1.3f)
                {
                    time = 1.3f;
                }

                leftCtrl.setSpeechText(speechText, time);
                yield return new WaitForSeconds(time);
            }
            else if(right != null)
            {
                speechText = CDTables.rootJson["language"]["arrayTranslation"][right.Value][globalGameData.getLanguage()].Value;
                time = speechText.Length / 10f;
                if (time < 1.3f)
                {
                    time = 1.3f;
                }

                rightctrl.setSpeechText(speechText, time);
                yield return new WaitForSeconds(time);
            }

        }

        GameObject topUi = GameObject.Find("/root/UI Root/uiCamera/main/topUi");
        topUi.SetActive(true);

        GameObject opening = GameObject.Find("/root/UI Root/uiCamera/sceneEffect");
        opening.SetActive(false);

        GameObject skip = GameObject.Find("/root/UI Root/uiCamera/sceneEffect/skipBtn");
        skip.SetActive(false);

        string strMsg = speechScene["endSystemMsg"].Value;
        if (strMsg.Length > 0)
        {
            strMsg = CDTables.rootJson["language"]["arrayTranslation"][strMsg][globalGameData.getLanguage()].Value;
            gameMgr.instance.systemMessage(strMsg, 10);
        }
        endStroy();
    }

    /// <summary>
    /// Shared ending for finished and skipped scenes. Example: after step 6, _sceneStep is 7, so 7
    /// - 1 matches gameSpeedScene and iapSpeedGameStart(1800) runs. In review mode _sceneStep is
    /// not advanced, and a skip during the fade in sceneChange comes before sceneStepChcek, so the
    /// earlier value is used then.
    /// </summary>
    void endStroy()
    {
        gameMgr.instance.feverBar.SetActive(true);
        Vector3 doorPoisionPos = GameObject.Find("/root/UI Root/doorPoision").transform.position;
        for (int a = 0; a < popupMgr.instance.popoupNameList.Count; a++)
        {
            GameObject.Find(popupMgr.instance.popoupNameList[a]).transform.position = doorPoisionPos;
        }
        gameMgr.instance.currentStage--;
        gameMgr.instance.nextStageClear();

        if ((_sceneStep - 1) == (int)ESCENETYPE.eventScene)
        {
            gameMgr.instance.loadEventPopup();
        }
        else if((_sceneStep - 1) == (int)ESCENETYPE.gameSpeedScene)
        {
            gameMgr.instance.iapSpeedGameStart(1800);
        }
        else if ((_sceneStep - 1) == (int)ESCENETYPE.fixedCharge)
        {
            gameMgr.instance.loadIapFixedChargePopupPrefab();
        }
        else if((_sceneStep - 1) == (int)ESCENETYPE.stoneManager)
        {
            gameMgr.instance.loadStoneManagerPopupPrefab();
        }
    }

    /// <summary>
    /// Only step 1 starts a scripted scene, started by name so sceneSkipBtn can stop it with
    /// StopCoroutine("scene1"); other steps start nothing here.
    /// </summary>
    void startSceneMode(int step, bool review = false)
    {
        sceneStepChcek(step, review);
        followCam.instance.setStartPos();
        if (step == 1)
        {
            StartCoroutine("scene1");
        }
    }

    /// <summary>
    /// Scripted battle for step 1: the player, nine listed allies with fixed stats and boss1000 as
    /// the monster are spawned, two skills fire after 5 s and 8 s, and 3 s later sceneChange moves
    /// on with auto set.
    /// </summary>
    IEnumerator scene1()
    {
        string path = "/DB/tables/user/cartoonNormalDungeon";
        DMSimpleJSON.JSONNode jsonUserCartoonNormalDungeon = CDTables.instance.GetData(path.Substring(4));
        string dungeonName = "animalDungeon";
        if( jsonUserCartoonNormalDungeon[dungeonName]["name"] == null )
        {
            gameMgr.instance.packageDungeonEnterJson(dungeonName);
        }
        if(jsonUserCartoonNormalDungeon[dungeonName]["thisPackageBuy"].AsBool == false)
        {
            gameMgr.instance.packageDungeonOpenComplete(dungeonName);
        }
        

        scenePoints = GameObject.Find("/root/game Root/gameMap/scenePoint").GetComponentsInChildren<Transform>();
        playerPoints = GameObject.Find("/root/game Root/gameMap/PlayerSpawnPoint").GetComponentsInChildren<Transform>();

        int pos = 5;

        GameObject player = GameObject.Instantiate(resourceLoadMgr.instance.player, playerPoints[pos].position, Quaternion.identity);
        player.transform.parent = GameObject.Find("game Root").transform;
        player.transform.localScale = new Vector3(25,25,25);
        
        player.transform.localPosition = player.transform.localPosition - new Vector3(850, 0, 0);
        
        player.name = resourceLoadMgr.instance.player.name;

        playerCtrl playerCtrl = player.GetComponent<playerCtrl>();
        gameMgr.instance.playerCharacterObj = playerCtrl;
        gameMgr.instance.playerCharacterObj.playerCos(17);
        characterCtrl characterctrl = player.GetComponent<characterCtrl>();
        characterctrl._damage = new numUnitAlphabet("52000");
        characterctrl._hp = new numUnitAlphabet("80000000");
        characterctrl._totalHp = new numUnitAlphabet("100000000");
        characterctrl.oderSort(pos);
        characterctrl.stopSpeech();

        Transform hpTransform = player.transform.FindChild("hp");
        hpTransform.gameObject.SetActive(false);

        gameMgr.instance.playerPool.Add(player);
        

        List<string> fellowCountList = new List<string>();
        fellowCountList.Add("boss7");
        fellowCountList.Add("boss6");
        fellowCountList.Add("boss28");
        fellowCountList.Add("boss2");
        fellowCountList.Add("boss12");
        fellowCountList.Add("boss33");
        fellowCountList.Add("boss34");
        fellowCountList.Add("boss36");
        fellowCountList.Add("boss35");

        for (int a = 0; a < fellowCountList.Count; a++)
        {
            // Random.Range with int bounds excludes the maximum, so pos runs 1 to Length - 1 and
            // skips the parent at index 0; allies may share a slot.
            pos = Random.Range(1, playerPoints.Length);
            GameObject fellowPrefab = resourceLoadMgr.instance.getPrefab(fellowCountList[a]);
            GameObject fellow = GameObject.Instantiate(fellowPrefab, playerPoints[pos].position, Quaternion.identity);
            fellow.transform.parent = GameObject.Find("game Root").transform;
            fellow.transform.localScale = new Vector3(25, 25, 25);

            fellow.transform.localPosition = fellow.transform.localPosition - new Vector3(950, 0, 0);
            fellow.name = fellowPrefab.name;

            Transform fellowTransform = fellow.transform.FindChild("hp");
            fellowTransform.gameObject.SetActive(false);

            characterCtrl fellowCtrl = fellow.GetComponent<characterCtrl>();
            fellowCtrl.oderSort(pos);
            fellowCtrl.characterType(characterCtrl.ECHARACTERTYPE.fellow, pos);

            fellowCtrl.stopSpeech();
            fellowCtrl._damage = new numUnitAlphabet("56");
            fellowCtrl._hp = new numUnitAlphabet("8000000");
            fellowCtrl._totalHp = new numUnitAlphabet("10000000");

            gameMgr.instance.playerPool.Add(fellow);
        }
        pos = 5;
        string name = "boss1000";
        GameObject bossPrefab = resourceLoadMgr.instance.getPrefab(name);
        if (bossPrefab != null)
        {
            GameObject monster = GameObject.Instantiate(bossPrefab, scenePoints[pos].position, Quaternion.identity);
            monster.transform.parent = GameObject.Find("game Root").transform;
            monster.transform.localScale = gameMgr.instance.getCharacterSize_Saint(bossPrefab.name);
            monster.name = bossPrefab.name;
            characterCtrl ctrl = monster.GetComponent<characterCtrl>();
            ctrl.oderSort(pos);
            ctrl._damage = new numUnitAlphabet("5600");
            ctrl._hp = new numUnitAlphabet("35000000000000000000000");
            ctrl._totalHp = new numUnitAlphabet("100000000000000000000000");

            gameMgr.instance.monsterPool.Add(monster);
        }


        GameObject opening = GameObject.Find("/root/UI Root/uiCamera/sceneEffect");
        opening.SetActive(true);

        GameObject mainTopUi = GameObject.Find("/root/UI Root/uiCamera/main/topUi");
        mainTopUi.SetActive(false);

        followCam.instance.cameraTargetChange(null);

        // These waits are fixed seconds, not divided by gameSpeed as in sceneChange.
        yield return new WaitForSeconds(5f);

        gameMgr.instance.playerCharacterObj.fireBtn("102");
        yield return new WaitForSeconds(3f);
        gameMgr.instance.playerCharacterObj.fireBtn("101");
        yield return new WaitForSeconds(3f);

        // auto = true sends sceneChange straight to startSpeechScene(1) with review false, so step
        // 1 is recorded again.
        sceneCoroutine = StartCoroutine(sceneChange(1, true));
    }

}
