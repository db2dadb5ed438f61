/*
 * Spawns bosses, enemies and fellows into the battle scene from prefab names held in JSON data.
 * Runs the timed coroutines for enemy waves, boss sequences, fellow respawns and auto-clicks.
 * Manages the speed-up and auto-play timers kept under CDTables.rootJson, recomputes player and
 * soul stone levels from exp tables, and writes values into UI labels found by scene path. The
 * spawners share one routine: load the prefab, instantiate it at an enemyPoints or playerPoints
 * entry, parent it under "game Root", scale and name it, set sort order and animation timeScale,
 * then add it to monsterPool or playerPool, which speedGameApply and CreateReZenFellow later scan.
 * The coroutines share gameSpeed and the isGameOver, isStageClear and isGamePause flags, and most
 * loops are stopped through their handle or name before being started again.
 */
using UnityEngine;
using DMSimpleJSON;
using System.Collections;
using System.Collections.Generic;

public partial class gameMgr : MonoBehaviour
{
    /// <summary>
    /// Spawns a saint boss only when the cartoonSaintDungeon record for dungeonName exists and its
    /// currentHp is not zero; otherwise it returns before anything is instantiated. When saintState
    /// is given, the record's currentHp becomes the controller's _hp, so the boss carries the
    /// stored remaining health.
    /// </summary>
    public void createSaintBoss( string prefabName, string dungeonName, JSONNode saintState )
    {
        string    filePath                        = "/DB/tables/user/cartoonSaintDungeon/" + dungeonName;
        // Substring(4) drops the four-character "/DB/" prefix, so the lookup key is
        // "tables/user/cartoonSaintDungeon/" followed by dungeonName; the other GetData and
        // SetData calls here strip their paths the same way.
        JSONNode saintDungeonNode                        = CDTables.instance.GetData(filePath.Substring(4));
        
        if ( saintDungeonNode != null )
        {
            numUnitAlphabet hpValue = new numUnitAlphabet( saintDungeonNode["currentHp"].Value );
            // A zero currentHp returns before any prefab is loaded, so no object is created for
            // that dungeon.
            if ( hpValue.IsZero() == true )
            {
                return;
            }

            // The saint is placed at enemyPoints[5], so enemyPoints needs at least six entries;
            // the other spawners pick a random index instead.
            int pos = 5;
            GameObject prefab = resourceLoadMgr.instance.getPrefab( prefabName );
            if ( prefab == null )
            {
                return;
            }

            GameObject monster = Instantiate (prefab, enemyPoints [pos].position, Quaternion.identity);
            monster.transform.parent = GameObject.Find("game Root").transform;
            // Uses getCharacterSize_Saint, unlike the other spawners here, which scale by
            // getCharacterSize.
            monster.transform.localScale = getCharacterSize_Saint( prefab.name );
            monster.name = prefab.name;

            characterCtrl ctrl = monster.GetComponent<characterCtrl>();
            ctrl.oderSort(pos);
            // speedGameApply only touches units already in the pools, so each new unit copies the
            // current gameSpeed into its skeleton animation here; without it a unit spawned during
            // speed-up would keep the prefab's timeScale.
            ctrl._aniMgr._skeletonAni.timeScale = this.gameSpeed;
            if (saintState != null)
            {
                ctrl.setCharState(saintState);
                // _hp is written after setCharState, so the stored currentHp is the last value
                // assigned to _hp in this method.
                ctrl._hp = hpValue;
            }
            // Adding to monsterPool lets speedGameApply reach this unit on later speed changes.
            monsterPool.Add(monster);
        }
    }

    /// <summary>
    /// Spawns the saint for one stage of a package dungeon, reading its state from
    /// saintStateArray[currentStage]. It returns without spawning when the stage index is out of
    /// range, when that stage's hp text is "0", when the prefab cannot be loaded, or when the
    /// cartoonSaintDungeon table or its dungeonName entry is missing. A positive summonTimeSec is
    /// handed to the boss's bossExtend component.
    /// </summary>
    public void createPackageDungeonSaint(int currentStage, string saintName, string dungeonName, JSONArray saintStateArray)
    {
        // Guards the index: with three stage entries, currentStage 3 or more returns here.
        if (saintStateArray.Count <= currentStage)
        {
            return;
        }

        // The hp is compared as text, so only a value whose text is exactly "0" skips the spawn.
        if (saintStateArray[currentStage]["hp"].Value.Equals("0"))
        {
            return;
        }

        // Random.Range with int arguments excludes the upper bound, so with six spawn points pos
        // is 1 to 5 and index 0 is never chosen; every random spawn point in this file follows the
        // same rule.
        int pos = UnityEngine.Random.Range(1, enemyPoints.Length);
        GameObject prefab = resourceLoadMgr.instance.getPrefab(saintName);
        if (prefab == null)
        {
            return;
        }

        string filePath = "/DB/tables/user/cartoonSaintDungeon";
        JSONNode saintDungeons = CDTables.instance.GetData(filePath.Substring(4));
        if (saintDungeons == null)
        {
            return;
        }

        // The entry serves only as a presence check; its contents are not read here.
        JSONNode node = saintDungeons[dungeonName];
        if (node == null)
        {
            return;
        }

        GameObject monster = Instantiate(prefab, enemyPoints[pos].position, Quaternion.identity);
        monster.transform.parent = GameObject.Find("game Root").transform;
        monster.transform.localScale = getCharacterSize(prefab.name);
        monster.name = prefab.name;

        characterCtrl ctrl = monster.GetComponent<characterCtrl>();
        ctrl.oderSort(pos);
        ctrl._aniMgr._skeletonAni.timeScale = this.gameSpeed;
        if (saintStateArray != null)
        {
            ctrl.setCharState(saintStateArray[currentStage]);
        }

        // Read from the same stage entry as the state; a value of zero or less skips the summon
        // setup.
        int summonTime = saintStateArray[currentStage]["summonTimeSec"].AsInt;
        if(summonTime > 0)
        {
            // When summonTimeSec is positive the prefab must carry a bossExtend component, since
            // the result is used directly.
            bossExtend bossExt = monster.GetComponent<bossExtend>();
            bossExt.summonSet(summonTime, summonTime);
        }

        monsterPool.Add(monster);
    }

    /// <summary>
    /// Starts a stage's two spawn loops: one releasing the bosses in monstList one at a time every
    /// bossZenTime, and one releasing random enemies from enemyList every enemyZenTime after an
    /// opening wave of enemyZenAmount. When state arrays are supplied, their entry at dungeonStage
    /// is applied to every boss or enemy spawned; otherwise units keep their prefab state.
    /// </summary>
    public void createBossEnemy(JSONNode stageInfo, JSONArray monstList, JSONArray enemyList, JSONArray bossStateArray = null, JSONArray enemyStateArray = null, int dungeonStage = 0)
    {
        float bossZenTime = stageInfo ["bossZenTime"].AsFloat;
        float enemyZenTime = stageInfo ["enemyZenTime"].AsFloat;
        int enemyZenAmount = stageInfo["enemyZenAmount"].AsInt;
        // CreateBossMonster uses monsterZenCount as its index into monstList, so it is reset
        // before the loop starts; without this a restarted stage would resume from the previous
        // stage's position.
        monsterZenCount = 0;

        // Stopping the stored handle before starting a new one keeps at most one boss loop tied to
        // _createBossMonsterCoroutine; the enemy loop below is handled the same way.
        if (_createBossMonsterCoroutine != null)
        {
            StopCoroutine(_createBossMonsterCoroutine);
        }

        JSONNode bossState = null;
        if (bossStateArray != null)
        {
            // bossStateArray must contain an entry at dungeonStage; the default dungeonStage 0
            // picks the first one.
            bossState = bossStateArray[dungeonStage];
        }

        _createBossMonsterCoroutine = StartCoroutine(CreateBossMonster(bossZenTime, monstList, bossState));

        if (_createEnemyMonsterCoroutine != null)
        {
            StopCoroutine(_createEnemyMonsterCoroutine);
        }

        JSONNode enemyState = null;
        if (enemyStateArray != null)
        {
            enemyState = enemyStateArray[dungeonStage];
        }

        _createEnemyMonsterCoroutine = StartCoroutine(CreateEnemyMonster(enemyList, enemyZenTime, enemyZenAmount, enemyState));
    }

    /// <summary>
    /// Spawns the bosses of monstList in order, one per zenTime / gameSpeed seconds, and clears
    /// _createBossMonsterCoroutine when it ends, either after the last name or when the game is
    /// over or the stage is cleared. For example zenTime 30 at gameSpeed 2 spawns a boss every 15
    /// seconds.
    /// </summary>
    IEnumerator CreateBossMonster(float zenTime, JSONArray monstList, JSONNode bossState=null)
    {
        while( true )
        {
            // The wait length is fixed when WaitForSeconds is constructed, so a gameSpeed change
            // takes effect from the next wait, not the current one.
            yield return new WaitForSeconds(zenTime / gameSpeed);
            if (isGameOver || isStageClear)
            {
                _createBossMonsterCoroutine = null;
                yield break;
            }
            else if ( isGamePause )
            {
                // While paused the loop adds half a second and then runs the full zenTime wait
                // again, so no boss appears until after an unpaused wait.
                yield return new WaitForSeconds(0.5f);
                continue;
            }
            int pos = UnityEngine.Random.Range(1, enemyPoints.Length );

            string name = monstList[monsterZenCount].Value;

            GameObject prefab = resourceLoadMgr.instance.getPrefab(name);
            if (prefab == null)
            {
                // monsterZenCount is not advanced on a failed load, so the same name is tried
                // again on the next cycle.
                yield return new WaitForSeconds(0.5f);
                continue;
            }

            GameObject monster = Instantiate(prefab, enemyPoints[pos].position, Quaternion.identity);
            monster.transform.parent = GameObject.Find("game Root").transform;
            monster.transform.localScale = getCharacterSize(prefab.name);
            monster.name = prefab.name;

            characterCtrl ctrl = monster.GetComponent<characterCtrl>();
            // Only units spawned by this loop are marked as boss type; the enemy loop below does
            // not call characterType.
            ctrl.characterType(characterCtrl.ECHARACTERTYPE.boss, pos);
            ctrl.oderSort(pos);
            ctrl._aniMgr._skeletonAni.timeScale = this.gameSpeed;

            if (bossState != null)
            {
                ctrl.setCharState(bossState);
            }

            // Advanced only after a successful spawn, so it counts bosses actually created.
            monsterZenCount ++;
            monsterPool.Add(monster);

            // With three names in monstList the loop ends right after the third boss, with no
            // trailing wait.
            if (monsterZenCount >= monstList.Count)
            {
                _createBossMonsterCoroutine = null;
                yield break;
            }
        }
    }


    /// <summary>
    /// Spawns random enemies until the game is over or the stage is cleared, or until
    /// createBossEnemy stops it through _createEnemyMonsterCoroutine. The opening pass spawns
    /// enemyZenTimeAmount enemies with no wait before them; after that one enemy appears per
    /// enemyZenTime / gameSpeed seconds. Names and spawn points are drawn at random, with repeats
    /// allowed.
    /// </summary>
    IEnumerator CreateEnemyMonster( JSONArray enemyList, float enemyZenTime, int enemyZenTimeAmount, JSONNode enemyState = null )
    {
        bool firstWave = true;

        // Zero is raised to 1 so the opening wave has at least one enemy; a stage with
        // enemyZenAmount 0 still starts with one.
        if( enemyZenTimeAmount == 0 )
            enemyZenTimeAmount = 1;

        while( true )
        {
            if (isGameOver || isStageClear)
            {
                yield break;
            }
            else if (isGamePause)
            {
                yield return new WaitForSeconds(0.5f);
                continue;
            }

            // 게임 시작할때 한번에 여러마리가 나온다
            if ( firstWave == true )
            {
                for( int i=0; i<enemyZenTimeAmount; i++)
                {
                    // Range(0, Count) covers every index of enemyList, unlike the spawn point
                    // range, which starts at 1.
                    int listPos = UnityEngine.Random.Range(0, enemyList.Count);
                    int pos = UnityEngine.Random.Range(1, enemyPoints.Length );

                    string name = enemyList[listPos].Value;

                    GameObject prefab = resourceLoadMgr.instance.getPrefab(name);
                    if (prefab == null)
                    {
                        // Inside the for loop, continue moves on to the next slot, so a failed
                        // load leaves the opening wave one enemy short after a half-second pause;
                        // an amount of 4 with one failure gives 3.
                        yield return new WaitForSeconds(0.5f);
                        continue;
                    }

                    GameObject monster = Instantiate(prefab, enemyPoints[pos].position, Quaternion.identity);
                    monster.transform.parent = GameObject.Find("game Root").transform;
                    monster.transform.localScale = getCharacterSize(prefab.name);
                    monster.name = prefab.name;

                    characterCtrl ctrl = monster.GetComponent<characterCtrl>();
                    ctrl.oderSort(pos);
                    ctrl._aniMgr._skeletonAni.timeScale = this.gameSpeed;

                    if ( enemyState != null )
                    {
                        ctrl.setCharState( enemyState );
                    }

                    monsterPool.Add(monster);
                }
                // Cleared after the opening pass so later iterations go to the single-spawn
                // branch.
                firstWave = false;

                yield return new WaitForSeconds(enemyZenTime / gameSpeed);
            }
            else
            {
                int listPos = UnityEngine.Random.Range(0, enemyList.Count);
                int pos = UnityEngine.Random.Range(1, enemyPoints.Length );

                string name = enemyList[listPos].Value;

                GameObject prefab = resourceLoadMgr.instance.getPrefab(name);
                if (prefab == null)
                {
                    // Here continue restarts the outer while loop, which rechecks the game flags
                    // and draws a new random name without waiting enemyZenTime.
                    yield return new WaitForSeconds(0.5f);
                    continue;
                }

                GameObject monster = Instantiate(prefab, enemyPoints[pos].position, Quaternion.identity);
                monster.transform.parent = GameObject.Find("game Root").transform;
                monster.transform.localScale = getCharacterSize(prefab.name);
                monster.name = prefab.name;

                characterCtrl ctrl = monster.GetComponent<characterCtrl>();
                ctrl.oderSort(pos);
                if (enemyState != null)
                {
                    ctrl.setCharState(enemyState);
                }

                monsterPool.Add(monster);

                // Each later spawn is followed by this wait; enemyZenTime 5 at gameSpeed 2 gives
                // one enemy every 2.5 seconds.
                yield return new WaitForSeconds(enemyZenTime / gameSpeed);
            }
        }   // while
    }

    /// <summary>
    /// Spawns one object per fellowList entry whose combat value is above zero at a random
    /// playerPoints index, marks it as fellow type, adds it to playerPool and counts it in
    /// fellowZenCount. A prefab that fails to load ends the whole loop, so fellows later in the
    /// list are not spawned either.
    /// </summary>
    public void createFellow()
    {
        foreach( JSONNode fellow in fellowList )
        {
            if( fellow["combat"].AsInt > 0 )
            {
                string zenName = fellow["prefab"].Value;
                int pos = UnityEngine.Random.Range(1, playerPoints.Length );

                GameObject prefab = resourceLoadMgr.instance.getPrefab(zenName);
                if (prefab == null)
                {
                    break;
                }
                                
                GameObject fellowObj = Instantiate(prefab, playerPoints[pos].position, Quaternion.identity);
                fellowObj.transform.parent = GameObject.Find("game Root").transform;
                // Scale and object name come from the list's prefab name; CreateReZenFellow later
                // finds live fellows by comparing object names with this same name.
                fellowObj.transform.localScale = getCharacterSize(zenName);
                fellowObj.name = zenName;
                
                characterCtrl ctrl = fellowObj.GetComponent<characterCtrl>();
                ctrl.characterType( characterCtrl.ECHARACTERTYPE.fellow, pos );
                ctrl.oderSort(pos);
                ctrl._aniMgr._skeletonAni.timeScale = this.gameSpeed;
                
                playerPool.Add(fellowObj);

                fellowZenCount++;
            }
        }   // foreach
    }

    /// <summary>
    /// Same spawn steps as createFellow, but entries are selected by grade 3 or higher instead of
    /// by combat, so a fellow with grade 3 and combat 0 is still spawned here. A failed prefab load
    /// likewise ends the loop.
    /// </summary>
    public void createFellow_Saint()
    {
        foreach (JSONNode fellow in fellowList)
        {
            string zenName = fellow["prefab"].Value;

            if( fellow["grade"].AsInt < 3 )
            {
                continue;
            }

            int pos = UnityEngine.Random.Range(1, playerPoints.Length);

            GameObject prefab = resourceLoadMgr.instance.getPrefab(zenName);
            if (prefab == null)
            {
                break;
            }

            GameObject fellowObj = Instantiate(prefab, playerPoints[pos].position, Quaternion.identity);
            fellowObj.transform.parent = GameObject.Find("game Root").transform;
            fellowObj.transform.localScale = getCharacterSize(zenName);
            fellowObj.name = zenName;
        
            characterCtrl ctrl = fellowObj.GetComponent<characterCtrl>();
            ctrl.characterType(characterCtrl.ECHARACTERTYPE.fellow, pos);
            ctrl.oderSort(pos);
            ctrl._aniMgr._skeletonAni.timeScale = this.gameSpeed;
        
            playerPool.Add(fellowObj);

            fellowZenCount++;
        }   // foreach
    }

    /// <summary>
    /// Respawns missing fellows until the game is over, the stage is cleared, or the player is in a
    /// dungeon that is not a package dungeon. Every fellowZenTime / gameSpeed seconds, unless
    /// paused or fellowZenCount has reached globalGameData.fellowMaxCombat, it walks fellowList in
    /// order and spawns the first combat fellow with no object of the same name in playerPool. At
    /// most one fellow is respawned per tick.
    /// </summary>
    IEnumerator CreateReZenFellow()
    {
        bool find = false;
        while( true )
        {
            if (isGameOver || isStageClear)
            {
                yield break;
            }
            else if( !dungeonManager.instance._isPackageDungeon && isDungeon )
            {
                yield break;
            }

            yield return new WaitForSeconds(fellowZenTime / gameSpeed);
            // A pause skips to the top, so the exit checks run again, followed by a new full wait.
            if( isGamePause == true )
                continue;

            // Once fellowZenCount reaches fellowMaxCombat, no more respawns happen until
            // fellowDieCount lowers it.
            if (fellowZenCount >= globalGameData.fellowMaxCombat)
            {
                continue;
            }
            
            int count = 0;
            while( count < fellowList.Count )
            {
                // Reset for each candidate so a match found for an earlier fellow does not carry
                // over.
                find = false;

                JSONNode fellow = fellowList[count];
                if (fellow["combat"].AsInt > 0)
                {

                    string zenName = fellow["prefab"].Value;

                    for( int i=0; i<playerPool.Count; i++ )
                    {
                        // Destroyed objects compare equal to null under Unity's overloaded ==, so
                        // a killed fellow's slot is skipped and that fellow counts as absent.
                        if (playerPool[i] == null)
                            continue;

                        if( playerPool[i].name.Equals( zenName ) )
                        {
                            find = true;
                            break;
                        }
                    }

                    if( find == false )
                    {
                        int pos = UnityEngine.Random.Range(1, playerPoints.Length);
                        GameObject prefab = resourceLoadMgr.instance.getPrefab(zenName);
                        if (prefab == null)
                        {
                            // A failed load leaves the scan with no respawn this tick; the same
                            // fellow is tried again on the next tick.
                            break;
                        }

                        GameObject fellowObj = Instantiate(prefab, playerPoints[pos].position, Quaternion.identity);
                        fellowObj.transform.parent = GameObject.Find("game Root").transform;
                        fellowObj.transform.localScale = getCharacterSize( zenName );
                        fellowObj.name = zenName;
                
                        characterCtrl ctrl = fellowObj.GetComponent<characterCtrl>();
                        ctrl.characterType(characterCtrl.ECHARACTERTYPE.fellow, pos);
                        ctrl.oderSort(pos);

                        playerPool.Add(fellowObj);

                        fellowZenCount ++;

                        // setSaintBuff is called again with the current buff once the new fellow
                        // is in playerPool.
                        if (_saintBuff != ESAINTBUFF.none)
                        {
                            setSaintBuff(_saintBuff);
                        }

                        // Ends the scan after one respawn, so with two fellows missing the second
                        // returns one tick later.
                        break;
                    }
                }
                count++;
            }
                
        }   // while
    }

    /// <summary>
    /// Adds paid speed-up time: clears speedTimeDelay, adds sec seconds to the remaining speedTime,
    /// or 172800 seconds when sec is 0 or less, then switches to the fast gameSpeed and restarts
    /// speedGame. Time stacks on what is left, so 3600 seconds remaining plus a default purchase
    /// gives 176400.
    /// </summary>
    public void iapSpeedGameStart( int sec=0 )
    {
        CDTables.rootJson ["tables"] ["user"] ["speedTimeDelay"].AsInt = 0;

        int currTime = CDTables.rootJson ["tables"] ["user"] ["speedTime"].AsInt;
        if( sec > 0 )
        {
            currTime += sec;
        }
        else
        {
            currTime += 60*60*48;    // 2day
        }

        CDTables.rootJson ["tables"] ["user"] ["speedTime"].AsInt = currTime;

        this.gameSpeed = globalGameData.gameSpeed;

        // Both coroutines are started by name, and StopCoroutine with a string stops only
        // coroutines started with that same string, so they must keep being started by name.
        StopCoroutine("speedGame");
        StopCoroutine("speedGameDelay");

        // Existing units are brought to the new speed before speedGame restarts.
        speedGameApply();
        StartCoroutine("speedGame");
    }

    /// <summary>
    /// Ends speed-up entirely: both stored timers become 0, gameSpeed returns to gameOriginSpeed,
    /// the label is set from getStringTime2(0) in white, and both speed coroutines are stopped.
    /// </summary>
    public void speedGameResetStart()
    {
        CDTables.rootJson ["tables"] ["user"] ["speedTimeDelay"].AsInt = 0;

        CDTables.rootJson ["tables"] ["user"] ["speedTime"].AsInt = 0;

        this.gameSpeed = globalGameData.gameOriginSpeed;

        gameSpeedLabel.text = getStringTime2( 0 );
        gameSpeedLabel.color = Color.white;
        StopCoroutine("speedGame");
        StopCoroutine("speedGameDelay");
    }

    /// <summary>
    /// With start true, tops up speedTime only when none remains, adding playData's speedTime to
    /// the stored value: 0 becomes the configured amount, while 120 seconds left stays 120. It then
    /// applies the fast speed to all units and restarts speedGame. With start false it restores
    /// gameOriginSpeed, applies it, and starts speedGameDelay.
    /// </summary>
    public void speedGameStart( bool start, bool checkSpeedGame=false, bool beginUser=false )
    {
        if (start == true)
        {
            int speedAddTime = CDTables.rootJson ["playData"] ["time"] ["speedTime"].AsInt;
            int currSpeedTime = CDTables.rootJson ["tables"] ["user"] ["speedTime"].AsInt;
            if( currSpeedTime <= 0 )
                currSpeedTime += speedAddTime;

            CDTables.rootJson ["tables"] ["user"] ["speedTime"].AsInt = currSpeedTime;
            this.gameSpeed = globalGameData.gameSpeed;

            speedGameApply();
            StopCoroutine("speedGame");
            StartCoroutine("speedGame");
        }
        else
        {
            this.gameSpeed = globalGameData.gameOriginSpeed;
            speedGameApply();
            StartCoroutine("speedGameDelay");
        }
    }

    /// <summary>
    /// Copies gameSpeed into the skeleton animation timeScale of every live unit in playerPool and
    /// monsterPool; units spawned later set it themselves when created, and destroyed entries
    /// compare equal to null and are skipped.
    /// </summary>
    void speedGameApply()
    {
        characterCtrl ctrl;
        for( int i=0; i<playerPool.Count; i++ )
        {
            if (playerPool[i] == null)
                continue;

            ctrl = playerPool[i].GetComponent<characterCtrl>();
            ctrl._aniMgr._skeletonAni.timeScale = this.gameSpeed;
        }

        for( int i=0; i<monsterPool.Count; i++ )
        {
            if (monsterPool[i] == null)
                continue;

            ctrl = monsterPool[i].GetComponent<characterCtrl>();
            ctrl._aniMgr._skeletonAni.timeScale = this.gameSpeed;
        }
    }

    /// <summary>
    /// Shows or hides the auto-skill label and sprite in both the regular and the width UI layouts
    /// together, so the two layouts stay in step.
    /// </summary>
    public void autoSkillView( bool on )
    {
        // skill label
        autoSkillLabel.gameObject.SetActive(on);
        autoSkillSprite.gameObject.SetActive(on);

        widthAutoSkillLabel.gameObject.SetActive(on);
        widthAutoSkillSprite.gameObject.SetActive(on);
    }

    /// <summary>
    /// Stores the state in _autoSkillOn and tints the four auto-skill widgets white when on and
    /// grey when off; visibility is left to autoSkillView.
    /// </summary>
    public void autoSkillStart( bool on )
    {
        _autoSkillOn = on;
        if( on == true)
        {
            autoSkillLabel.color = Color.white;
            autoSkillSprite.color = Color.white;

            widthAutoSkillLabel.color = Color.white;
            widthAutoSkillSprite.color = Color.white;
        }
        else
        {
            autoSkillLabel.color = Color.grey;
            autoSkillSprite.color = Color.grey;

            widthAutoSkillLabel.color = Color.grey;
            widthAutoSkillSprite.color = Color.grey;
        }
    }
    
    /// <summary>
    /// Starts or stops auto play. When starting, a positive sec replaces the stored autoTime
    /// outright, while with sec 0 the time is refilled only when none remains, to playData's base
    /// autoTime plus autoTimeLv times autoTimeToTimeSec; base 600, level 3 and 60 seconds per level
    /// give 780. Stopping clears isAutoGame, stops both auto loops and starts autoGameDelay.
    /// </summary>
    public void autoGameStart( bool start, int sec = 0 )
    {
        if (start == true)
        {
            if( sec > 0 )
            {
                // Unlike iapSpeedGameStart this overwrites rather than adds, so 500 seconds left
                // and sec 300 leaves 300.
                CDTables.rootJson ["tables"] ["user"] ["autoTime"].AsInt = sec;
            }
            else if( CDTables.rootJson["tables"]["user"]["autoTime"].AsInt <= 0 )
            {
                int currAutoTime = CDTables.rootJson ["playData"] ["time"] ["autoTime"].AsInt;
                currAutoTime += CDTables.rootJson ["tables"] ["user"] ["player"] ["autoTimeLv"].AsInt * CDTables.rootJson ["playData"] ["time"] ["autoTimeToTimeSec"].AsInt;
                
                CDTables.rootJson ["tables"] ["user"] ["autoTime"].AsInt = currAutoTime;
            }

            isAutoGame = true;
            // clickSpeedStart and autoGame are stopped by name before starting, so repeated calls
            // do not leave two click loops running.
            StopCoroutine("clickSpeedStart");
            StartCoroutine("clickSpeedStart");
            StopCoroutine("autoGame");
            StartCoroutine("autoGame");
        }
        else
        {
            isAutoGame = false;
            StopCoroutine("clickSpeedStart");
            StopCoroutine("autoGame");
            StartCoroutine(autoGameDelay());
        }

        // autoGameDelayInit runs for any positive sec, whether auto play is being started or
        // stopped.
        if( sec > 0 )
        {
            autoGameDelayInit();
        }
    }

    // auto click
    IEnumerator clickSpeedStart()
    {
        // Attacks with the player character and adds fever once per autoGameClickSpeed / gameSpeed
        // seconds, skipping ticks while playerCharacterObj is null; the loop has no exit of its
        // own and runs until stopped by name.
        float clickSpeed = globalGameData.autoGameClickSpeed;
        while( true )
        {
            yield return new WaitForSeconds( clickSpeed / gameSpeed );
            if( playerCharacterObj != null )
            {
                playerCharacterObj.attack();
                feverValueAdd();
            }
        }
    }

    /// <summary>
    /// Converts the stored soulStone balance into levels by walking arrayStoneExp and subtracting
    /// each entry's levelUpExp while the balance covers it, then clears the stored balance. When at
    /// least one level was covered it pays (i + 1) × 100 soul stone through payRise. A balance of
    /// 250 against costs 100, 100, 100 covers two levels, i ends at 2, and 300 is paid.
    /// </summary>
    public void userStoneLevelUpdate()
    {
        string    filePath                        = "/DB/tables/user/soulStone";
        JSONNode soulStoneNode                        = CDTables.instance.GetData(filePath.Substring(4));
        
        long stone = soulStoneNode.AsLong;
        
        filePath                        = "/DB/stoneExp/arrayStoneExp";
        JSONNode stoneExpNode                        = CDTables.instance.GetData(filePath.Substring(4));

        JSONArray expArray = stoneExpNode.AsArray;
        int levelMaxCount = expArray.Count;
        
        int level = 0;
        int i = 0;

        long maxExp = 0;
        long res =0;

        float totalDamageBonus = 0;

        while( true )
        {
            // Past the last entry i is pulled back to the last index, so covering every entry pays
            // the same as covering all but the last: with three entries both give i = 2.
            if( levelMaxCount <= i )
            {
                i = levelMaxCount - 1;
                stone = 0;
                maxExp = 0;
                break;
            }

            maxExp = expArray[i]["levelUpExp"].AsInt;
            totalDamageBonus += expArray[i]["damageValuePer"].AsFloat;

            res = stone - maxExp;
            if( res < 0 )
            {
                break;
            }
            stone = res;
            level++;
            i++;
        }

        // The balance is cleared before the i == 0 check, so a balance smaller than the first
        // levelUpExp is cleared without a payout.
        CDTables.rootJson ["tables"] ["user"] ["soulStone"].AsInt = 0;

        if( i == 0 )
        {
            return;
        }

        int stone_add = (i+1) * 100;
        payRise(globalGameData.payType.soulStone, stone_add, string.Empty, true, 5);
    }

    /// <summary>
    /// Derives the player level from total exp by subtracting arrayPlayerExp costs in order; the
    /// count of costs covered is the new level, and what remains drives the progress bar. When the
    /// computed level is above the stored lv, stat points, events, achievements, the leaderboard
    /// and analytics are updated for the gain. The lv value is written back on every call, and the
    /// top bar shows that level plus one with the fraction toward the next.
    /// </summary>
    public void userLevelUpdate()
    {
        string    filePath                        = "/DB/tables/user/player/exp";
        JSONNode exp                            = CDTables.instance.GetData(filePath.Substring(4));

        filePath                        = "/DB/exp/arrayPlayerExp";
        JSONNode levelExpNode                   = CDTables.instance.GetData(filePath.Substring(4));
        
        filePath                        = "/DB/tables/user/player/lv";
        JSONNode level                          = CDTables.instance.GetData(filePath.Substring(4));        

        long _exp = exp.AsLong;

        JSONArray expArray = levelExpNode.AsArray;
        int _level = int.Parse( level.Value );        
        int increaseLevel = 0;
        int i = 0;

        long mod = 0;

        long maxExp = 0;
        int levelMaxCount = expArray.Count;
        while( true )
        {
            // Past the table end, leftover exp buys further levels at the last entry's cost: with
            // costs 100 and 200 and exp 750, two levels leave 450, then 450 / 200 adds 2 more,
            // giving level 4 with 50 left.
            if( levelMaxCount <= i )
            {
                i = levelMaxCount - 1;

                long value = _exp / maxExp;
                increaseLevel += (int)value;
                _exp -= maxExp * value;
                break;
            }

            maxExp = expArray [i]["levelUpExp"].AsLong;

            mod = _exp - maxExp;
            // Stopping here keeps maxExp at the cost of the level not yet reached, which is the
            // divisor for expPer below.
            if( mod < 0 )
            {
                break;
            }
            _exp = mod;
            increaseLevel++;
            i++;
        }

        // Only a gain over the stored lv grants points; an equal or lower level skips this block
        // but still writes lv below.
        if (_level < increaseLevel)
        {
            // 스탯을 추가해 줘야한다
            filePath = "/DB/tables/user/player/currentStatPoint";
            JSONNode statPointNode = CDTables.instance.GetData(filePath.Substring(4));
            int statCount = statPointNode.AsInt;

            // During eventStep2 on eventStep1Day 3 each gained level gives two points plus 5 cash
            // via payRise; stored lv 4 and new level 7 give 6 points instead of 3.
            if (eventMgr.instance.currentEventStep == eventMgr.EEVENTSTEP.eventStep2 && eventMgr.instance.eventStep1Day == 3)
            {
                statCount += (increaseLevel - _level) * 2;
                payRise(globalGameData.payType.cash, 5, string.Empty, false, 3);
            }
            else
            {
                statCount += (increaseLevel - _level);
            }
            
            // Stored as a string through SetData, the same way lv is written below.
            CDTables.instance.SetData(filePath.Substring(4), (statCount).ToString() );

            // level update
            if (eventMgr.instance.currentEventStep == eventMgr.EEVENTSTEP.eventStep1)
            {
                eventMgr.instance.eventStep1CompleteCheck(eventMgr.EEVENTSTEP1_TYPE.level, increaseLevel);
            }                

            // 누적 포인트
            filePath = "/DB/tables/user/player/totalUsePoint";
            JSONNode totalCount = CDTables.instance.GetData(filePath.Substring(4));
            int totalStatCount = totalCount.AsInt;
            // Raised by one per call that gains levels, not by the number of levels gained.
            totalStatCount++;
            CDTables.instance.SetData(filePath.Substring(4), (totalStatCount).ToString() );

            // user stat update
            GameObject obj = GameObject.Find ("/root/UI Root/uiCamera/main/ui/heroPanel/myStateCount/stateLabel");
            UILabel label = obj.GetComponent<UILabel>();
            label.text = statCount.ToString();

            userStatPointUpdate();

            // achievement level
            achievementMgr.instance.levelAchievmentCheck( increaseLevel );

            // google platform
            CDsocial.instance.onSendLeaderboardLevel(increaseLevel);

            // Analytics logging thins out with level: every level below 50, multiples of 10 from
            // 50 to 99, multiples of 50 from 100; so 60 and 150 are logged while 65 and 120 are
            // not.
            if( increaseLevel < 50 )
            {
                googleAnalyticsMgr.instance._ga.LogEvent("user", "LevelUp", increaseLevel.ToString(), increaseLevel );
            }
            else if( increaseLevel < 100 )
            {
                if( (increaseLevel % 10) == 0 )
                {
                    googleAnalyticsMgr.instance._ga.LogEvent("user", "LevelUp", increaseLevel.ToString(), increaseLevel );
                }
            }
            else
            {
                if( (increaseLevel % 50) == 0 )
                {
                    googleAnalyticsMgr.instance._ga.LogEvent("user", "LevelUp", increaseLevel.ToString(), increaseLevel );
                }
            }

        }

        filePath                        = "/DB/tables/user/player/lv";
        CDTables.instance.SetData(filePath.Substring(4), increaseLevel.ToString());

        // With the example above, 50 left of a 200 cost gives 0.25, shown as "(25%)" and used as
        // the bar value.
        float expPer = (float)_exp / (float)maxExp;

        // lv%
        GameObject lvObj = GameObject.Find ("/root/UI Root/uiCamera/main/topUi/lv");
        Transform pbTrans = lvObj.transform.FindChild ("lvProgressBar");
        UIProgressBar pb = pbTrans.GetComponent <UIProgressBar>();

        Transform lvTrans = lvObj.transform.FindChild ("lvLabel");
        UILabel lvLabel = lvTrans.GetComponent <UILabel>();
        
        Transform lvTrans1 = lvObj.transform.FindChild ("lvLabel1");
        UILabel lvLabel1 = lvTrans1.GetComponent <UILabel>();
        
        Transform lvTransPer = lvObj.transform.FindChild ("expPercentLabel");
        UILabel lvLabelPer = lvTransPer.GetComponent <UILabel>();

        // The shown level is the stored level plus one, split into hundreds and remainder so the
        // hundreds share the "Lv." label: level 5 shows "Lv." and "5", level 123 shows "Lv. 1" and
        // "23", and level 105 shows "Lv. 1" and "05" because of the two-digit format.
        int disLevel = increaseLevel + 1;

        int disLv1 = disLevel/100;
        int disLv2 = disLevel - (disLv1*100);

        if( lvLabel != null && lvLabel1 != null )
        {
            if( disLv1 == 0 )
            {
                lvLabel.text = "Lv.";
                lvLabel1.text = string.Format("{0}", disLv2);
            }
            else
            {
                lvLabel.text = string.Format("Lv. {0}", disLv1);
                lvLabel1.text = string.Format("{0:00}", disLv2);
            }
        }
        
        if( lvLabelPer != null)
        {
            lvLabelPer.text = string.Format("({0:0}%)",expPer*100  );
        }
        pb.value = expPer;
    }

    /// <summary>
    /// Writes the localized heroMenu text followed by the current stat point count in parentheses
    /// into menuStatLabel; with 3 points the label ends in "(3)".
    /// </summary>
    public void userStatPointUpdate()
    {
        string    statFile                        = "/DB/tables/user/player/currentStatPoint";
        JSONNode statNode                        = CDTables.instance.GetData(statFile.Substring(4));
        menuStatLabel.text = string.Format("{0}({1})", stringMgr.instance.getJsonToStringData("heroMenu"), statNode.AsInt);
    }

    /// <summary>
    /// Copies the stored cash text unchanged into the cash label; the mapae, high mapae and event
    /// pay methods below do the same for their own values and labels.
    /// </summary>
    public void userCashUpdate()
    {
        string    filePath                        = "/DB/tables/user/cash";
        JSONNode cashNode                      = CDTables.instance.GetData(filePath.Substring(4));

        GameObject obj = GameObject.Find ("/root/UI Root/uiCamera/main/ui/userInfo/cash/cashLabel");
        UILabel label = obj.GetComponent<UILabel>();
        label.text = cashNode.Value;
    }

    public void userMapaeUpdate()
    {
        string    filePath                        = "/DB/tables/user/mapae";
        JSONNode mapaeNode                      = CDTables.instance.GetData(filePath.Substring(4));

        GameObject obj = GameObject.Find ("/root/UI Root/uiCamera/main/ui/userInfo/relic/mapaeLabel");
        UILabel label = obj.GetComponent<UILabel>();
        label.text = mapaeNode.Value;
    }

    public void userHighMapaeUpdate()
    {
        string    filePath                        = "/DB/tables/user/history/highMapae";
        JSONNode maxMapaeNode                      = CDTables.instance.GetData(filePath.Substring(4));

        GameObject obj = GameObject.Find ("/root/UI Root/uiCamera/main/ui/userInfo/highRelic/mapaeLabel");
        UILabel label = obj.GetComponent<UILabel>();
        label.text = maxMapaeNode.Value;
    }

    public void userGoldUpdate()
    {
        string    filePath                        = "/DB/tables/user/gold";
        JSONNode goldNode                      = CDTables.instance.GetData(filePath.Substring(4));

        GameObject obj = GameObject.Find ("/root/UI Root/uiCamera/main/ui/userInfo/gold/goldLabel");
        // Gold is stored as text and shown through numUnitAlphabet's getAlphabetStr formatting
        // rather than as raw text.
        numUnitAlphabet goldValue = new numUnitAlphabet(goldNode.Value);
        UILabel label = obj.GetComponent<UILabel>();
        label.text = goldValue.getAlphabetStr();
    }

    public void userEventPayUpdate()
    {
        string    filePath                        = "/DB/tables/user/history/eventPay";
        JSONNode eventPayNode                      = CDTables.instance.GetData(filePath.Substring(4));

        GameObject obj = GameObject.Find ("/root/UI Root/uiCamera/main/ui/relicPanel/eventPay/eventPayLabel");
        UILabel label = obj.GetComponent<UILabel>();
        label.text = eventPayNode.Value;
    }

    /// <summary>
    /// Writes caller-supplied text straight into the gold label without reading or formatting the
    /// stored gold.
    /// </summary>
    public void userGoldUpdate( string gold )
    {
        string path = "/root/UI Root/uiCamera/main/ui/userInfo/gold/goldLabel";
        GameObject obj = GameObject.Find (path);
        UILabel label = obj.GetComponent<UILabel>();
        label.text = gold;
    }

    /// <summary>
    /// Sets the stage-clear reward label and currency icon in both the "UI Root" and "UI
    /// Root_width" hierarchies so either layout shows the same reward. A positive value is shown as
    /// a number; otherwise the gold text is shown, which with the default argument leaves the label
    /// empty.
    /// </summary>
    public void stageClearRewardUpdate( globalGameData.payType type, int value, string gold="" )
    {
        string rootName = "UI Root";
        string path = string.Format("/root/{0}/uiCamera/main/topUi/rewardGold", rootName );
        GameObject obj = GameObject.Find( path );
        Transform trans = obj.transform.FindChild("label");
        UILabel label = trans.GetComponent<UILabel>();
        if (value > 0)
        {
            label.text = value.ToString();
        }
        else
        {
            label.text = gold;
        }
        

        trans = obj.transform.FindChild("icon");
        UISprite sprite = trans.GetComponent<UISprite>();
        // The icon sprite name comes from getPayIcon with the pay type's integer value.
        sprite.spriteName = getPayIcon((int)type);


        rootName = "UI Root_width";
        path = string.Format("/root/{0}/uiCamera/main/topUi/rewardGold", rootName);
        obj = GameObject.Find(path);

        trans = obj.transform.FindChild("label");
        label = trans.GetComponent<UILabel>();
        if (value > 0)
        {
            label.text = value.ToString();
        }
        else
        {
            label.text = gold;
        }


        trans = obj.transform.FindChild("icon");
        sprite = trans.GetComponent<UISprite>();
        sprite.spriteName = getPayIcon((int)type);
    }

    /// <summary>
    /// Updates one quest row found by its index under questScroll: the level label, the
    /// remaining-time label, and a progress bar filled with remainTime / completeTime, so the bar
    /// empties as time runs down; 30 of 120 seconds left gives 0.25.
    /// </summary>
    public void userQuestUpdate( int index, float remainTime, float completeTime, int questLv )
    {
        float per = remainTime / completeTime;

        string path = string.Format("/root/UI Root/uiCamera/main/ui/questPanel/questScroll/{0}", index);
        GameObject obj = GameObject.Find (path);
        Transform trans;

        // time bar
        trans = obj.transform.FindChild ("barBg");
        UIProgressBar pb = trans.GetComponent<UIProgressBar> ();

        // lv
        trans = obj.transform.FindChild ("lv");
        UILabel lbl = trans.GetComponent<UILabel> ();

        // time
        trans = obj.transform.FindChild ("time");
        UILabel timeLbl = trans.GetComponent<UILabel> ();

        if (lbl != null) 
        {
            lbl.text = string.Format( "Lv. {0}", questLv );
        }
        
        if( timeLbl != null )
        {
            // The cast truncates and one is added, so 4.3 seconds left shows as 5 and 4.0 also
            // shows as 5.
            timeLbl.text = getStringTime3( (int)remainTime+1);
        }
        
        pb.value = per;
    }

    public void setMenuLock( bool setLock )
    {
        lockMenu.SetActive (setLock);        
    }
}
