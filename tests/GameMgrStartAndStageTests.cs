using System;
using DMSimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>gameMgr's jobs (gameMgr.cs, gameMgr.Lifecycle.cs, gameMgr.Timers.cs, gameMgr.Stages.cs and
/// gameMgr.SpawnsAndHud.cs) in the game scene the player builds, past the intro story.</summary>
public class GameMgrStartAndStageTests : InTheGame
{
	const string Ui = "/root/UI Root/uiCamera/main/";

	public GameMgrStartAndStageTests() : base(false) { }

	static string Text(string path) { return Label(path.StartsWith("/") ? path : Ui + path); }

	static string Popup(string name) { return GameObject.Find(name).transform.Find("comment").GetComponent<UILabel>().text; }

	/// <summary>The save is set up, then the game scene opens.</summary>
	static gameMgr Game(Action<JSONNode> save = null)
	{
		if (save != null) save(User);
		return Enter();
	}

	// J2
	[Fact]
	public void AnOldSaveWithABoughtBookIsPaidOnceWithANotice()
	{
		Game(u => { u["iapBuy"]["indieBook"].AsInt = 1; u["history"]["iapDungeonOpenResult"].AsBool = false; });

		Assert.Equal("300", Text("ui/userInfo/cash/cashLabel"));
		Assert.Equal(300, User["mileage"].AsInt);
		Assert.Contains("300", Popup("noticePopup"));
		Assert.True(User["history"]["iapDungeonOpenResult"].AsBool);
	}

	// J3
	[Fact]
	public void AWatchedVideoPaysTheConnectRewardAndStartsItsCoolTime()
	{
		Game();
		Commands.Run("click gameMgr connectRewardBtn");
		Engine.Run(2);

		Assert.Equal("5", Text("ui/userInfo/cash/cashLabel"));
		Assert.Equal(stringMgr.instance.getJsonToStringData("connectRewardBtn4"), Text("ui/shopPanel/shopScroll/shop1/btn/value"));
		Assert.StartsWith("00:04:5", Text("ui/shopPanel/shopScroll/shop1/time"));
		Assert.Equal(1, User["history"]["cfViewCount"].AsInt);
		// The button is off while the cool time runs.
		Assert.False(GameObject.Find(Ui + "ui/shopPanel/shopScroll/shop1/btn").GetComponent<UIButton>().isEnabled);
	}

	// J5
	[Fact]
	public void TheShopShowsStorePricesAndABoughtPackageAsSoldOut()
	{
		Game(u => u["iapBuy"]["package1"].AsInt = 1);

		Assert.Equal("60 gems", Text("ui/shopPanel/shopScroll/shop8/title"));
		Assert.Equal(globalGameData.payStr + "\u20a95,000", Text("ui/shopPanel/shopScroll/shop8/btn/value"));
		Assert.Equal("Package 1", Text("ui/shopPanel/shopScroll/shop5/title"));
		Assert.True(Shown(Ui + "ui/shopPanel/shopScroll/shop5/soltBtn"));
		Assert.False(Shown(Ui + "ui/shopPanel/shopScroll/shop6/soltBtn"));
	}

	// J6: the enemy portal falls (characterCtrl reports nextStageClear), then the "back" button
	[Fact]
	public void ClearingAStagePaysAndSavesTheNextAndBackReturnsWithoutPay()
	{
		gameMgr gm = Game();
		gm.nextStageClear();
		Engine.Run(2);

		Assert.Equal("2 st.", Text("topUi/topTextBg/stageLabel"));
		Assert.Equal("1", User["currentStage"].Value);
		string gold = User["gold"].Value;
		Assert.NotEqual("0", gold);
		Assert.Equal(1, fileMgr.instance.fileLoad()["currentStage"].AsInt);

		Commands.Run("click gameMgr prevStageClear");
		Engine.Run(2);
		Assert.Equal("1 st.", Text("topUi/topTextBg/stageLabel"));
		Assert.Equal("0", User["currentStage"].Value);
		Assert.Equal(gold, User["gold"].Value);
	}

	// J6: past one cycle of the stage table (1000 stages) the best stage still rises and pays the top gem tier
	[Fact]
	public void ClearingAStagePastTheTablesCycleRaisesTheBestStage()
	{
		gameMgr gm = Game(u => { u["currentMission"] = "10"; u["currentStage"] = "5"; u["bestStage"] = "999"; });
		int cash = User["cash"].AsInt;
		gm.nextStageClear();
		Engine.Run(2);

		Assert.Equal("1005", User["bestStage"].Value);
		Assert.Equal(cash + 3, User["cash"].AsInt);
	}

	// J7: on a normal stage from table step 100 on (mission 2), the enemy portal warns after 35 s; a
	// hero with the top weapon and armour holds the stage until its gargoyles hit the player's portal
	[Fact]
	public void FromStep100ANormalStagesPortalWarns()
	{
		gameMgr gm = Game(u => {
			u["currentMission"] = "1";
			u["player"]["weaponLv"] = "115";
			u["player"]["armorLv"] = "115";
		});
		Engine.Run(35.5f);

		Assert.Equal(100, gm.getCurrentStageStep());
		Assert.True(gm.warningBg.activeSelf);
		float portalHp = gm.playerPotalObj._hpSlider.value;

		Engine.Run(6);
		Assert.Equal(100, gm.getCurrentStageStep());
		Assert.Equal(portalHp - 0.1f, gm.playerPotalObj._hpSlider.value, 2);
	}

	// J7: in a dungeon (and from table step 100 on) the enemy portal warns after 35 s, and its gargoyles hit 2 s after the warning
	[Fact]
	public void InADungeonThePortalWarnsAndItsGargoylesHitTheHero()
	{
		gameMgr gm = Game();
		Commands.Run("fsm dungeonEnter dungeonType=0 freeEnter=true selectObj=" + Ui + "ui/dungeonPanel/dungeonTab/dungeonScorll/stoneDestroy");
		Engine.Run(1);
		// a hero who holds out
		characterCtrl hero = gm.playerCharacterObj.GetComponent<characterCtrl>();
		hero._hp = new numUnitAlphabet("1000000000");
		hero._totalHp = new numUnitAlphabet("1000000000");
		Engine.Run(35.5f);
		Assert.True(gm.warningBg.activeSelf);

		Engine.Run(6);
		Assert.False(gm.warningBg.activeSelf);
		Assert.Equal(0.9f, hero._hpSlider.value, 2);
	}

	// J8: a saint summon still running when the game closed comes back with its saved HP and buff
	[Fact]
	public void ARunningSaintSummonComesBackWithItsBuff()
	{
		gameMgr gm = Game(u => {
			u["player"]["saintEquip"] = "animalDungeon";
			u["player"]["saintHp"] = "77";
			u["player"]["skillSummonEndCollTime"].AsInt = globalGameData.summonCoolTime + 10;
			u["cartoonSaintDungeon"]["animalDungeon"]["prefab"] = "boss30";
		});

		GameObject saint = gm.playerPool.Find(p => p != null && p.name == "boss30");
		Assert.Equal("77", saint.GetComponent<characterCtrl>()._hp.getNumToString());
		Assert.Equal(gameMgr.ESAINTBUFF.animal, gm._saintBuff);
		Assert.True(gm.buffLabel.gameObject.activeSelf);
	}

	// J8: a new summon brings the saint (it carries bossExtend) with its buff; it leaves when the summon time is over
	[Fact]
	public void ASummonedSaintBringsItsBuffAndLeavesWhenTheSummonTimeIsOver()
	{
		gameMgr gm = Game();
		Commands.Run("fsm dungeonOpenComplete jsSelectObj=indieDungeon");
		Commands.Run("click gameMgr startSkillBtn skillSummon");
		Commands.Run("click /root/game Root/player:playerCtrl summonBtn");

		Engine.Run(globalGameData.summonTime - 2);
		Assert.Contains(gm.playerPool, p => p != null && p.name == "boss32");
		Assert.Equal(gameMgr.ESAINTBUFF.indie, gm._saintBuff);
		Engine.Run(3);
		Assert.DoesNotContain(gm.playerPool, p => p != null && p.name == "boss32");
		Assert.Equal(gameMgr.ESAINTBUFF.none, gm._saintBuff);
	}

	// J9
	[Fact]
	public void OpeningAPackageDungeonUnlocksItAndEquipsItsSaint()
	{
		Game();
		Commands.Run("fsm dungeonOpenComplete jsSelectObj=indieDungeon");

		Assert.True(Shown(Ui + "ui/dungeonPanel/dungeonTab/dungeonScorll/indieDungeon/openBg"));
		Assert.False(Shown(Ui + "ui/dungeonPanel/dungeonTab/dungeonScorll/indieDungeon/closeBg"));
		Assert.Equal("indieDungeon", User["player"]["saintEquip"].Value);
		Assert.True(User["cartoonNormalDungeon"]["indieDungeon"]["thisPackageBuy"].AsBool);
		Assert.Equal(User["cartoonSaintDungeon"]["indieDungeon"]["prefab"].Value, User["fellowBook"][0].Value);
	}

	// J6: the first stage clear after a restart plays the chapter story of the stage it reaches
	[Fact]
	public void TheFirstStageClearAfterARestartPlaysItsChapterStory()
	{
		gameMgr gm = Game(u => u["currentStage"] = "2");
		gm.nextStageClear();
		Engine.Run(2);

		Assert.Equal(2, User["history"]["storyStep"].AsInt);
	}

	// A game started in the event's step 3 (eventStep2) runs its start to the end
	[Fact]
	public void AGameStartedAtEventStep3FinishesItsStart()
	{
		gameMgr gm = Game(u => u["eventInfo"]["eventStep"].AsInt = 3);

		Assert.Equal(eventMgr.EEVENTSTEP.eventStep2, eventMgr.instance.currentEventStep);
		Assert.Equal(stringMgr.instance.getJsonToStringData("autoSkill"), gm.autoSkillLabel.text);
	}

	// A save whose relic node is not an object runs its start to the end (no relic 67: no auto skill)
	[Fact]
	public void AGameWithoutARelicObjectFinishesItsStart()
	{
		gameMgr gm = Game(u => u["relic"] = "0");

		Assert.Null(Engine.LastException);
		Assert.False(gm.autoSkillLabel.gameObject.activeSelf);
	}

	// The app away for more than 10 minutes: the pause saves the local clock, the return reads the time away and shows the not-connected popup
	[Fact]
	public void ElevenMinutesAwayShowTheNotConnectedPopup()
	{
		gameMgr gm = Game(u => u["bestStage"] = "5");
		Engine.Run(2);
		int local = gm.LOCAL_SECOND;
		Commands.Run("pause 700");
		Assert.Equal(local, User["noConnectTime"].AsInt);
		Engine.Run(1);

		Assert.InRange(User["resultTime"].AsInt, 700, 705);
		Assert.NotNull(GameObject.Find("notConnectResultPopup"));
	}

	// J10
	[Fact]
	public void SpeedUpRunsTheGameAtTwiceTheSpeedForItsTime()
	{
		gameMgr gm = Game();
		Commands.Run("fsm startSpeedGame");
		Engine.Run(2);

		Assert.Equal(2, gm.gameSpeed);
		Assert.Equal("29:58", gm.gameSpeedLabel.text);
		Assert.Equal(2, gm.playerCharacterObj.GetComponent<animationMgr>()._skeletonAni.timeScale);
	}

	// J11
	[Fact]
	public void AutoPlayCountsDownAndAttacksForTheHero()
	{
		gameMgr gm = Game();
		Commands.Run("fsm startAutoGame autoGameStart=true");
		float fever = globalGameData.feverValue;
		Engine.Run(2);

		Assert.True(gm.isAutoGame);
		Assert.Equal("09:58", gm.autoTimeLabel.text);
		Assert.True(globalGameData.feverValue > fever);
	}

	// J12
	[Fact]
	public void ExpFromAClearedStageRaisesTheLevelAndItsStatPoints()
	{
		gameMgr gm = Game(u => u["player"]["exp"] = "100");
		gm.nextStageClear();
		Engine.Run(2);

		// 110 exp: levels cost 20, 22, 24, 26, then 18 of the next 29
		Assert.Equal("4", User["player"]["lv"].Value);
		Assert.Equal("5", Text("topUi/lv/lvLabel1"));
		Assert.Equal("(62%)", Text("topUi/lv/expPercentLabel"));
		Assert.Equal(stringMgr.instance.getJsonToStringData("heroMenu") + "(4)", gm.menuStatLabel.text);
	}

	// J13
	[Fact]
	public void TheLayoutButtonSwitchesToLandscapeAndBack()
	{
		gameMgr gm = Game();
		Commands.Run("click gameMgr setResolutionelusPortraitBtn");
		Assert.False(gm.uiCamera.activeSelf);
		Assert.True(gm.widthUi.activeSelf);
		Assert.Equal("1 st.", Text("/root/UI Root_width/uiCamera/main/topUi/topTextBg/stageLabel"));
		Assert.Same(GameObject.Find("/root/UI Root_width/uiCamera/main/ui/speedBtn/speedLabel").GetComponent<UILabel>(), gm.gameSpeedLabel);

		Commands.Run("click gameMgr setResolutionelusPortraitBtn");
		Assert.True(gm.uiCamera.activeSelf);
		Assert.False(gm.widthUi.activeSelf);
	}

	// J14
	[Fact]
	public void TheLoadingOverlayHidesItselfWithinSevenSeconds()
	{
		gameMgr gm = Game();
		gm.networkLoading(true);
		Engine.Run(0.5f);
		Assert.True(GameObject.Find("/root/loading").activeSelf);
		Engine.Run(6.5f);
		Assert.False(GameObject.Find("/root/loading").activeSelf);
	}

	// J15
	[Fact]
	public void ANewFellowTakesASlotAndTheSameFellowAgainUpgradesIt()
	{
		gameMgr gm = Game();
		gm.addTakeFellow("enemy3");
		Assert.Equal("enemy3", User["fellowBook"][0].Value);
		Assert.Equal(4, User["fellowInfo"]["openSlot"].AsInt);
		Assert.NotNull(GameObject.Find(Ui + "ui/fellowPanel/fellowList/fellowScroll").transform.Find("5"));

		gm.addTakeFellow("enemy3");
		Assert.Equal(1, User["fellowInfo"]["fellowList"].Count);
		Assert.Equal(1, User["fellowInfo"]["fellowList"][0]["upgradeValue"].AsInt);
	}

	// J16
	[Fact]
	public void AFallenHeroComesBackAtOnceAfterAVideo()
	{
		gameMgr gm = Game();
		gm.playerCharacterObj.GetComponent<characterCtrl>()._hp = new numUnitAlphabet("0");
		Engine.Run(1);
		Assert.DoesNotContain(gm.playerPool, p => p != null && p.name == "player");

		Commands.Run("click gameMgr cfView");
		Engine.Run(0.5f);
		Assert.Contains(gm.playerPool, p => p != null && p.name == "player");
		Assert.Equal(1, User["history"]["cfViewCount"].AsInt);
	}

	// The drifting buff: a hero back during it keeps the HP raise over its armour's HP, and the buff's end gives that HP back
	[Fact]
	public void AHeroBackUnderTheDriftingBuffHasItsRaisedHpUntilTheBuffEnds()
	{
		gameMgr gm = Game(u => u["player"]["armorLv"] = "6");
		numUnitAlphabet armorHp = characterStateDataMgr.instance.getPlayerTotalHpState();
		gm.setSaintBuff(gameMgr.ESAINTBUFF.drifting);
		gm.playerCharacterObj.GetComponent<characterCtrl>()._hp = new numUnitAlphabet("0");
		Engine.Run(1);
		Commands.Run("click gameMgr cfView");
		Engine.Run(0.5f);

		characterCtrl hero = gm.playerCharacterObj.GetComponent<characterCtrl>();
		Assert.Equal((armorHp * 1.2f).getNumToString(), hero._totalHp.getNumToString());
		gm.setSaintBuff(gameMgr.ESAINTBUFF.none);
		Assert.Equal(armorHp.getNumToString(), hero._totalHp.getNumToString());
	}
}
