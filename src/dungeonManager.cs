using UnityEngine;
using System.Collections.Generic;
using DMSimpleJSON;

/// <summary>
/// Dungeon runs. Entering pays the entry (free entries first, then challengeCash), leaves the
/// normal stage and plays the dungeon's stages from the user's saved page, one after another:
/// a stage is won when the enemy portal falls (the saint boss in a saint dungeon) and lost when
/// the player's portal falls. Each won stage pays its reward into the take* totals the result
/// popup lists. The run ends on a loss, after the last stage, or on exit; the normal stage then
/// resumes.
/// Data: the user's record (tables/user/dungeon, history/stoneDefence, cartoonNormalDungeon/&lt;name&gt;
/// or cartoonSaintDungeon/&lt;name&gt;) holds the page and entry counts; stage rows come from
/// &lt;stoneDestroy|stoneDefence&gt;/stageDataArray, (hard)packageDungeonN/stageDataArray or the saint
/// table; challengeCash from playData/&lt;stoneDestroy|stoneDefence&gt;,
/// playData/cartoonNormalDungeon/&lt;name&gt; or playData/cartoonSaintDungeon/&lt;name&gt;.
/// </summary>
public class dungeonManager : MonoBehaviour {
	private static dungeonManager _instance = null;
	public static dungeonManager instance
	{
		get
		{
			if (_instance == null)
				_instance = new GameObject("dungeonManager", typeof(dungeonManager)).GetComponent<dungeonManager>();
			return _instance;
		}
	}

	/// <summary>
	/// The package dungeons are named after their type: animal is "animalDungeon".
	/// </summary>
	public enum EDUNGEONTYPE
	{
		stoneDestroy = 0,
		stoneDefence = 1,
		animal = 2,
		religiousBody = 3,
		indie = 4,
		drifting = 5,
		hsiYuChi = 6,
	}

	public EDUNGEONTYPE dungeonType;
	public bool _isPackageDungeon = false;
	public bool _isSaintDungeon = false;
	public bool _hardMode = false;
	public string _saintDungeonName = string.Empty;

	// What the current (or last) run has paid out.
	public int takeCash, takeJungsu, takeMapae, takeSoulStone, takeMileage;
	public List<string> takeFellowList = new List<string>();
	public List<int> takeRelicList = new List<int>();

	bool running = false;
	JSONNode record;
	JSONArray stages;
	string pageKey;
	characterCtrl saintBoss;
	// A side counts as fallen only after it was seen standing in this stage.
	bool enemySeen, playerSeen;

	void Awake()
	{
		_instance = this;
	}

	/// <summary>
	/// freeEnter asks for a free entry; it is free while entries are left (or the free count is
	/// 1, an open event), else challengeCash is paid: flat for stone destroy, doubled per extra
	/// entry for stone defence, times the extra entries for the others. saintDungeon plays the
	/// package dungeon's saint boss instead of its stages.
	/// </summary>
	public void dungeonEnter(EDUNGEONTYPE type, bool freeEnter, bool saintDungeon)
	{
		if (running)
			return;
		gameMgr gm = gameMgr.instance;
		bool package = type >= EDUNGEONTYPE.animal;
		saintDungeon = saintDungeon && package;
		string name = package ? type.ToString() + "Dungeon" : type.ToString();
		bool hard = package && !saintDungeon && CDTables.rootJson["selectDungeonInfo"]["hardMode"].AsBool;
		JSONNode playData;
		if (!package)
		{
			record = CDTables.instance.GetData(type == EDUNGEONTYPE.stoneDestroy ? "tables/user/dungeon" : "tables/user/history/stoneDefence");
			stages = CDTables.instance.GetData(name + "/stageDataArray") as JSONArray;
			playData = CDTables.instance.GetData("playData/" + name);
			pageKey = "currentStage";
		}
		else if (saintDungeon)
		{
			record = CDTables.instance.GetData("tables/user/cartoonSaintDungeon/" + name);
			stages = CDTables.instance.GetData(gm.getSaintTableName(name).Substring(4)) as JSONArray;
			playData = CDTables.instance.GetData("playData/cartoonSaintDungeon/" + name);
			pageKey = "lv";
		}
		else
		{
			record = CDTables.instance.GetData("tables/user/cartoonNormalDungeon/" + name);
			string table = hard ? gm.getHardNormalDungeonTableName(name) : gm.getNormalDungeonTableName(name);
			stages = CDTables.instance.GetData(table.Substring(4) + "/stageDataArray") as JSONArray;
			playData = CDTables.instance.GetData("playData/cartoonNormalDungeon/" + name);
			pageKey = hard ? "hardCurrentPage" : "currentPage";
		}

		if (record == null || stages == null || playData == null || (package && !saintDungeon && !record["thisPackageBuy"].AsBool))
		{
			gm.systemMessage(stringMgr.instance.getJsonToStringData("dungeonEnterFail"), 1.0f);
			return;
		}
		if (record[pageKey].AsInt >= stages.Count || (saintDungeon && new numUnitAlphabet(record["currentHp"].Value).IsZero()))
		{
			gm.systemMessage(stringMgr.instance.getJsonToStringData("dungeonComplete"), 1.0f);
			return;
		}

		string countKey = hard ? "hardCurrentEnterCount" : "currentEnterCount";
		int count = record[countKey].AsInt;
		int free = record[hard ? "hardFreeEnterCount" : "freeEnterCount"].AsInt;
		if (!freeEnter || (free != 1 && count >= free))
		{
			int cost = playData["challengeCash"].AsInt;
			if (type == EDUNGEONTYPE.stoneDefence)
			{
				for (int i = free; i < count; i++)
					cost *= 2;
			}
			else if (type != EDUNGEONTYPE.stoneDestroy)
			{
				cost *= Mathf.Max(count + 1 - free, 1);
			}
			// payment refuses a balance below zero.
			if (!gm.payment(globalGameData.payType.cash, cost, string.Empty))
				return;
		}
		record[countKey].AsInt = count + 1;

		dungeonType = type;
		_isPackageDungeon = package && !saintDungeon;
		_isSaintDungeon = saintDungeon;
		_hardMode = hard;
		_saintDungeonName = name;
		takeCash = takeJungsu = takeMapae = takeSoulStone = takeMileage = 0;
		takeFellowList.Clear();
		takeRelicList.Clear();
		running = true;

		gm.stopWarningCoroutine();
		gm.stopCoroutineZen();
		gm.saintHpSave();
		gm.isDungeon = true;
		dungeonUIChange(true);
		startDungeonStage();
		fileMgr.instance.fileSave();
	}

	void startDungeonStage()
	{
		gameMgr gm = gameMgr.instance;
		int page = record[pageKey].AsInt;
		JSONNode row = stages[page];
		enemySeen = playerSeen = false;

		gm.stopCoroutineZen();
		gm.stageClear();
		gm.createPlayer();
		if (_isSaintDungeon)
		{
			gm.createFellow_Saint();
			int count = gm.monsterPool.Count;
			gm.createSaintBoss(record["prefab"].Value, _saintDungeonName, row);
			saintBoss = gm.monsterPool.Count > count ? gm.monsterPool[count].GetComponent<characterCtrl>() : null;
		}
		else
		{
			// The stage row also gives both portals their state.
			gm.createPotal(stages, page);
			gm.createFellow();
			JSONArray enemyGroups = CDTables.instance.GetData("stageDataArray/enemyGroup") as JSONArray;
			gm.createBossEnemy(row, row["bossList"].AsArray, enemyGroups[row["enemyGroup"].AsInt]["enemy"].AsArray);
			gm.startWarningTimeGo();
		}
	}

	void Update()
	{
		if (!running)
			return;
		gameMgr gm = gameMgr.instance;
		if (!fallen(_isSaintDungeon ? saintBoss : gm.enemyPotalObj))
			enemySeen = true;
		else if (enemySeen)
		{
			stageWin();
			return;
		}
		// A fallen hero revives; a saint run ends on the boss's fall or on exit.
		if (_isSaintDungeon)
			return;
		if (!fallen(gm.playerPotalObj))
			playerSeen = true;
		else if (playerSeen)
			endRun();
	}

	static bool fallen(characterCtrl ctrl)
	{
		return ctrl == null || (ctrl._hp != null && ctrl._hp.IsZero());
	}

	/// <summary>
	/// Pays the stage's reward and moves the saved page on; a saint boss's next level comes
	/// with that level's full hp.
	/// </summary>
	void stageWin()
	{
		gameMgr gm = gameMgr.instance;
		int page = record[pageKey].AsInt;
		JSONNode row = stages[page];
		if (_isSaintDungeon)
		{
			record["currentHp"] = page + 1 < stages.Count ? stages[page + 1]["hp"].Value : "0";
		}
		else if (_isPackageDungeon)
		{
			if (row["takeRelicRatio"].AsInt > Random.Range(0, 100))
			{
				int relic = gm.relicDrop();
				takeRelicList.Add(relic);
				gm.relicAddAndLevelup(relic);
			}
			// The shown drop rate is the ratio less 10, at least 1.
			int fellowRatio = row["takeFellowRatio"].AsInt;
			if (fellowRatio > 0 && Mathf.Max(fellowRatio - 10, 1) > Random.Range(0, 100))
			{
				takeFellowList.Add(row["takeFellowName"].Value);
				gm.addTakeFellow(row["takeFellowName"].Value);
			}
			take(row["rewardType"].AsInt, row["rewardValue"].AsInt);
		}
		else if (dungeonType == EDUNGEONTYPE.stoneDestroy)
		{
			take((int)globalGameData.payType.mapae, row["mapaeReward"].AsInt);
			take((int)globalGameData.payType.cash, row["cashReward"].AsInt);
		}
		else
		{
			take(row["payType"].AsInt, row["payValue"].AsInt);
		}
		record[pageKey].AsInt = page + 1;

		if (!_isSaintDungeon && page + 1 < stages.Count)
			startDungeonStage();
		else
			endRun();
	}

	void take(int type, int value)
	{
		if (value <= 0)
			return;
		switch ((globalGameData.payType)type)
		{
		case globalGameData.payType.cash: takeCash += value; break;
		case globalGameData.payType.jungsu: takeJungsu += value; break;
		case globalGameData.payType.mapae: takeMapae += value; break;
		case globalGameData.payType.soulStone: takeSoulStone += value; break;
		case globalGameData.payType.mileage: takeMileage += value; break;
		}
		// Gold is paid through its string amount, the rest through value.
		gameMgr.instance.payRise((globalGameData.payType)type, value, value.ToString());
	}

	/// <summary>
	/// Ends the run: a saint boss keeps its hp for the next entry, the run's result popup opens
	/// and the normal stage is rebuilt.
	/// </summary>
	void endRun()
	{
		gameMgr gm = gameMgr.instance;
		running = false;
		if (_isSaintDungeon && !fallen(saintBoss))
			record["currentHp"] = saintBoss._hp.getNumToString();

		gm.stopWarningCoroutine();
		gm.stopCoroutineZen();
		gm.isDungeon = false;
		dungeonUIChange(false);
		if (_isSaintDungeon)
			gm.saintDungeonResultPopup();
		else if (_isPackageDungeon)
			gm.packageDungeonResultPopup();
		else if (dungeonType == EDUNGEONTYPE.stoneDefence)
			gm.loadStoneDefenceResultPopupPrefab();
		else
			gm.loadDungeonResultPopupPrefab();

		_isPackageDungeon = _isSaintDungeon = _hardMode = false;
		gm.stageInit();
		fileMgr.instance.fileSave();
	}

	/// <summary>
	/// The exit button (and Android Back with no popup open) leaves the run.
	/// </summary>
	public void dungeonExitBtn()
	{
		if (running)
			endRun();
	}

	/// <summary>
	/// In a dungeon the panels that start other runs (dungeon panel, war panel) and the rebirth
	/// button are locked, and the dungeon exit buttons of both UI roots are unlocked; outside it
	/// the reverse.
	/// </summary>
	public void dungeonUIChange(bool isDungeon)
	{
		gameMgr gm = gameMgr.instance;
		gm.dungeonPanelLock.SetActive(isDungeon);
		gm.warPanelLock.SetActive(isDungeon);
		gm.formerBtnLock.SetActive(isDungeon);
		gm.dungeonExitLock1.SetActive(!isDungeon);
		gm.dungeonExitLock2.SetActive(!isDungeon);
	}
}
