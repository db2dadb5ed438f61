/*
 * Each test sets saved user data through User: before Game() where it must be there at load, and
 * after it where it changes a running game. It then drives the scene through Commands.Run clicks,
 * fsm events and pauses, direct gameMgr calls or the engine clock. Finally it checks User, UI
 * labels and sprites, shown objects or SystemMessage. Texts are compared through Str, so the
 * checks hold whatever the string table says.
 */
using System;
using DMSimpleJSON;
using UnityEngine;
using Xunit;

// The jobs of gameMgr.Dungeons, Helpers, EventPopups and Purchases in the game scene: fellow shop
// slots, the package dungeon panel, the daily reset, costumes, achievements, skills, quests, the
// clock, the event popups, purchases, the auto-play upgrade, the fixed charge and the hidden button.
public class GameMgrDungeonsEventsPurchasesTests : InTheGame
{
	/// <summary>
	/// Null until Game() runs; xUnit builds a new instance for each test, so it never carries over
	/// between tests.
	/// </summary>
	gameMgr gm;

	public GameMgrDungeonsEventsPurchasesTests() : base(false) { }

	/// <summary>The game scene with the saved data.</summary>
	void Game() { gm = Enter(); }

	/// <summary>
	/// Localized text for a key, taken from stringMgr.
	/// </summary>
	static string Str(string key) { return stringMgr.instance.getJsonToStringData(key); }

	/// <summary>
	/// Path prefix of the main UI panels in the game scene.
	/// </summary>
	const string Ui = "/root/UI Root/uiCamera/main/ui/";

	[Fact]
	public void FellowShopSlotOfAFellowAtMaxUpgradeShowsUpgradeComplete() {
		// enemy1 is owned at upgradeValue 10, which the shop shows as complete, and shop slot 0 is
		// expected to offer it; slot 1 is set to enemy2, so it shows the buy button priced with
		// the mapae icon.
		User["fellowInfo"]["fellowList"].Add(JSON.Parse("{\"prefab\":\"enemy1\",\"level\":1,\"upgradeValue\":10,\"grade\":1}"));
		User["fellowInfo"]["fellowShopList"][1]["prefab"] = "enemy2";
		Game();
		// The popup is loaded before fellowShopInitStart, which fills its slots.
		Commands.Run("click gameMgr loadFellowShopPopupPrefab");
		Commands.Run("click gameMgr fellowShopInitStart");

		Transform panel = GameObject.Find("fellowShopPopup").transform.Find("panel");
		Assert.True(panel.Find("0/completeIcon").gameObject.activeSelf);
		Assert.False(panel.Find("0/buyBtn").gameObject.activeSelf);
		Assert.Equal(Str("fellowUpgradeComplete"), panel.Find("0/completeIcon/complete").GetComponent<UILabel>().text);
		Assert.True(panel.Find("1/buyBtn").gameObject.activeSelf);
		Assert.Equal(Str("fellowBuyBtn"), panel.Find("1/buyBtn/text").GetComponent<UILabel>().text);
		Assert.Equal("20_Mapae_icon_00", panel.Find("1/buyBtn/icon").GetComponent<UISprite>().spriteName);
	}

	[Fact]
	public void AnOpenedPackageDungeonRowShowsBothTracksProgress() {
		Game();
		// Opens animalDungeon as if its purchase completed; the hard track at page 100 then counts
		// as done, so dungeonInit redraws the row with the normal track at stage 1 and the hard
		// one complete.
		Commands.Run("fsm dungeonOpenComplete jsSelectObj=animalDungeon");
		User["cartoonNormalDungeon"]["animalDungeon"]["hardCurrentPage"].AsInt = 100;
		gm.dungeonInit();

		string row = Ui + "dungeonPanel/dungeonTab/dungeonScorll/animalDungeon/";
		Assert.Equal("Lv.1(" + string.Format(Str("currentStageView"), 1) + ")", Label(row + "openBg/currentStageText1"));
		Assert.Equal(Str("dungeonComplete"), Label(row + "openBg/currentStageText2"));
		Assert.Equal(Str("animalDungeonTitle"), Label(row + "name"));
	}

	[Fact]
	public void ANewDayResetsDungeonEntriesWhenTheGameStarts() {
		User["dungeon"]["currentEnterCount"].AsInt = 3;
		// Days are kept as year * 10000 + month * 100 + day; this saved day is earlier than today,
		// so entering the game resets the entry counts and the page and stores today's number.
		User["dungeon"]["lastInitTimeDay"].AsInt = 20000101;
		User["cartoonNormalDungeon"]["animalDungeon"]["currentEnterCount"].AsInt = 2;
		User["cartoonNormalDungeon"]["animalDungeon"]["currentPage"].AsInt = 7;
		Game();

		DateTime now = DateTime.Now;
		Assert.Equal(0, User["dungeon"]["currentEnterCount"].AsInt);
		Assert.Equal(now.Year * 10000 + now.Month * 100 + now.Day, User["dungeon"]["lastInitTimeDay"].AsInt);
		Assert.Equal(0, User["cartoonNormalDungeon"]["animalDungeon"]["currentEnterCount"].AsInt);
		Assert.Equal(0, User["cartoonNormalDungeon"]["animalDungeon"]["currentPage"].AsInt);
	}

	[Fact]
	public void ADayAwayResetsDungeonEntriesOnTheReturn() {
		Game();
		User["dungeon"]["currentEnterCount"].AsInt = 3;
		// Pauses the app for 86400 seconds of game time; the engine run afterwards lets the return
		// handling see the new day.
		Commands.Run("pause 86400");
		Engine.Run(3);

		Assert.Equal(0, User["dungeon"]["currentEnterCount"].AsInt);
	}

	[Fact]
	public void CostumeRowsFollowOwnershipAndAPickedRowShowsItsSkillHelp() {
		Game();
		Commands.Run("fsm dungeonOpenComplete jsSelectObj=animalDungeon");
		// With animalDungeon opened, its costume row offers a buy button at 300 gems;
		// indieDungeon, not opened, gets the disabled bar with a view button and a help comment.
		gm.costumePanelInit();

		Transform scroll = GameObject.Find(Ui + "dungeonPanel/cosPanel/cosScroll").transform;
		Assert.True(scroll.Find("animalDungeon/buyBtn").gameObject.activeSelf);
		Assert.Equal("300", scroll.Find("animalDungeon/buyBtn/value").GetComponent<UILabel>().text);
		Assert.True(scroll.Find("indieDungeon/disibleBar/ViewBtn").gameObject.activeSelf);
		Assert.Equal(Str("indieSaintTitle") + Str("packageDungeonCostumHelpText"), scroll.Find("indieDungeon/comment").GetComponent<UILabel>().text);

		// Picking the free-view button marks the row with the UIbar_01 background and writes the
		// costume's skill help, two entries joined by a newline, into the panel comment.
		gm.costumeSelectFreeViewBtn(scroll.Find("animalDungeon").gameObject);
		Assert.Equal("UIbar_01", scroll.Find("animalDungeon/bg").GetComponent<UISprite>().spriteName);
		Assert.Equal(Str("cosSkillHelp4") + "\n" + Str("cosSkillHelp0"), Label(Ui + "dungeonPanel/cosPanel/bg/comment"));
	}

	[Fact]
	public void TheAchievementIconShowsWhileACompleteEntryIsUnclaimed() {
		Game();
		// Fresh data has no completed entry, so the icon is hidden; one entry that is complete and
		// not yet claimed shows it.
		gm.achievementBtnNewImgCheck();
		Assert.False(gm.achievemenNewIcon.activeSelf);

		User["achievement"]["level"][0]["complete"].AsBool = true;
		gm.achievementBtnNewImgCheck();
		Assert.True(gm.achievemenNewIcon.activeSelf);
	}

	[Fact]
	public void TheCompletionCheckCompletesTheStageTenAchievement() {
		// bestStage 9 is enough for achievement page entry 0 but not for entry 1.
		User["bestStage"].AsInt = 9;
		Game();
		gm.completeCheck();

		Assert.True(User["achievement"]["page"][0]["complete"].AsBool);
		Assert.False(User["achievement"]["page"][1]["complete"].AsBool);
	}

	[Fact]
	public void ASavedSkillCooldownCountsDownToZeroAndIsSaved() {
		// A saved 3-second cooldown; four seconds of play take it to 0. After Engine.Reset the
		// value is read back through CDTables, so it must have been saved, not only kept in
		// memory.
		User["player"]["skillFireEndCollTime"].AsInt = 3;
		Game();
		Engine.Run(4);

		Assert.Equal(0, User["player"]["skillFireEndCollTime"].AsInt);
		Engine.Reset();
		Assert.Equal(0, CDTables.instance.GetData("tables/user/player/skillFireEndCollTime").AsInt);
	}

	[Fact]
	public void AStartedQuestPaysItsGoldEachTimeItsTimeRunsOut() {
		Game();
		// Gold is stored as the text of a long number; the run lasts quest 0's remaining time plus
		// a 0.3 s margin, so one payout lands.
		long gold = long.Parse(User["gold"].Value);
		Engine.Run(User["quest"][0]["remainTime"].AsFloat + 0.3f);

		Assert.Equal(gold + long.Parse(User["quest"][0]["rewardGold"].Value), long.Parse(User["gold"].Value));
	}

	[Fact]
	public void TheGameClockMovesTheSavedLastConnectTimeOnASecondAGameSecond() {
		Game();
		// The range of 9 to 10 allows for where the first one-second tick falls in the run.
		int start = User["lastConnectTime"].AsInt;
		Engine.Run(10);
		Assert.InRange(User["lastConnectTime"].AsInt - start, 9, 10);
	}

	[Fact]
	public void TheEventButtonOpensTheMissionPopupOrSaysTheEventsAreOver() {
		Game();
		gm.loadEventPopup();
		Assert.NotNull(GameObject.Find("/root/eventPopup0"));
		UnityEngine.Object.Destroy(GameObject.Find("/root/eventPopup0"));

		// With the event over, the button opens nothing and shows eventHelp2 as the system
		// message.
		eventMgr.instance.currentEventStep = eventMgr.EEVENTSTEP.endEvent;
		gm.loadEventPopup();
		// Destroy takes effect only at the end of a frame, so this frame lets the old popup go
		// before the Null check.
		Engine.Frame();
		Assert.Null(GameObject.Find("eventPopup0"));
		Assert.Equal(Str("eventHelp2"), SystemMessage);
	}

	[Fact]
	public void AReachedMissionIsClaimedForItsGemsAndTheNextOneShows() {
		Game();
		int cash = User["cash"].AsInt;
		// Reaching level 5 completes the first level mission, which row 1 offers as a gift;
		// claiming it pays 10 gems, moves the mission step to 1, hides the gift and writes the
		// eventHelp41 text with 10 into the row label.
		eventMgr.instance.eventStep1CompleteCheck(eventMgr.EEVENTSTEP1_TYPE.level, 5);
		gm.loadEventPopup();
		gm.updateEventPopStep0();
		string btn = "/root/eventPopup0/btnPanel/btnScroll/1";
		Assert.True(GameObject.Find(btn + "/giftBtn").activeSelf);

		Commands.Run("fsm eventPopStep0RewardBtn selectObj=" + btn);

		Assert.Equal(cash + 10, User["cash"].AsInt);
		Assert.Equal(1, User["eventInfo"]["eventStep0"]["level"]["step"].AsInt);
		Assert.False(GameObject.Find(btn + "/giftBtn").activeSelf);
		Assert.Equal(string.Format(Str("eventHelp41"), 10), Label(btn + "/bg/label"));
	}
	[Fact]
	public void TheSevenDayEventPaysItsDayFiveBoostOnceWhenItsPopupIsOpen() {
		User["eventInfo"]["eventStep"].AsInt = (int)eventMgr.EEVENTSTEP.eventStep2;
		Game();
		// A start 4 days and 100 seconds ago makes eventStep1Day 4, the fifth day counting from 0;
		// the 1.1 s run lets that day be worked out before the popup opens.
		User["eventInfo"]["eventStep1"]["eventStartDaySec"].AsInt = gm.LOCAL_SECOND - 4 * 86400 - 100;
		Engine.Run(1.1f);
		int boost = User["cfBoostCount"].AsInt;
		gm.loadEventPopup();
		gm.updateEventPopStep1();
		// The second update must not pay again: the boost count rises by 3, not by 6.
		gm.updateEventPopStep1();

		Assert.Equal(4, eventMgr.instance.eventStep1Day);
		Assert.Equal(boost + 3, User["cfBoostCount"].AsInt);
		Transform panel5 = GameObject.Find("/root/eventPopup1/panel5").transform;
		Assert.Equal(100, panel5.localPosition.y);
		Assert.StartsWith(Str("remainTime") + ":", panel5.Find("timeText").GetComponent<UILabel>().text);
	}

	[Fact]
	public void ARebirthOnTheFirstEventDayCountsTowardsThatDay() {
		User["eventInfo"]["eventStep"].AsInt = (int)eventMgr.EEVENTSTEP.eventStep3;
		Game();
		JSONNode step = User["eventInfo"]["eventStep2"];
		// Day one ends 1000 seconds from now, so the game is inside day one; the other two ends
		// follow a day apart.
		step["eventEndDay1Sec"].AsInt = gm.LOCAL_SECOND + 1000;
		step["eventEndDay2Sec"].AsInt = gm.LOCAL_SECOND + 1000 + 86400;
		step["eventEndDay3Sec"].AsInt = gm.LOCAL_SECOND + 1000 + 2 * 86400;
		gm.loadEventPopup();
		gm.updateEventPopStep2();
		Assert.Equal("0/3", Label("/root/eventPopup2/btnPanel/btn1/completeBtn/label"));
		Assert.StartsWith("1" + Str("dayText"), Label("/root/eventPopup2/btnPanel/timeText"));

		// A rebirth on this day adds to dayCount1 only.
		gm.formerLife(0);
		Engine.Run(3);
		Assert.Equal(1, step["dayCount1"].AsInt);
		Assert.Equal(0, step["dayCount2"].AsInt);
	}

	[Fact]
	public void WhenTheSaleEndsHalfTheGemsAreHeldAndCanBeClaimed() {
		User["eventInfo"]["eventStep"].AsInt = (int)eventMgr.EEVENTSTEP.eventStep4;
		User["cash"].AsInt = 100;
		Game();
		User["eventInfo"]["eventStep3"]["start"].AsBool = true;
		// The sale ends 2 seconds from now and the 3-second run passes that end; half of the 100
		// gems, 50, are held, and claiming them gives 150 and ends the event.
		User["eventInfo"]["eventStep3"]["eventEndDaySec"].AsInt = gm.LOCAL_SECOND + 2;
		gm.loadEventPopup();
		gm.updateEventPopStep3();
		Engine.Run(3);

		string btn = "/root/eventPopup3/btnPanel/1";
		Assert.Equal(50, User["eventInfo"]["eventStep3"]["cash"].AsInt);
		Assert.True(GameObject.Find(btn + "/giftBtn").activeSelf);
		Commands.Run("fsm eventPopStep3RewardBtn selectObj=" + btn);
		Assert.Equal(150, User["cash"].AsInt);
		Assert.True(GameObject.Find(btn + "/completeBtn").activeSelf);
		Assert.Equal(eventMgr.EEVENTSTEP.endEvent, eventMgr.instance.currentEventStep);
	}

	[Fact]
	public void AnUnpaidGemPurchaseSaysItFailedAndAPaidOneAddsTheGems() {
		Game();
		int cash = User["cash"].AsInt;
		// The store has not been paid, so the purchase fails: no gems, the iapFail message, and
		// the loading cover hidden again.
		Commands.Run("click gameMgr cashIAPBtn1");
		Engine.Run(0.2f);
		Assert.Equal(cash, User["cash"].AsInt);
		Assert.Equal(Str("iapFail"), SystemMessage);
		Assert.False(GameObject.Find("/root").transform.Find("loading").gameObject.activeSelf);

		// Once cartoon_g05000 is paid, the same button adds 60 gems and raises iapTotalPrice by
		// the cash1 price.
		Stubs.Store.SetPaid("cartoon_g05000");
		Commands.Run("click gameMgr cashIAPBtn1");
		Engine.Run(0.2f);
		Assert.Equal(cash + 60, User["cash"].AsInt);
		Assert.Equal((int)globalGameData.iapKrPrice.cash1, User["iapTotalPrice"].AsInt);
	}

	[Fact]
	public void APaidCharacterPackageGivesItsFellowAndGoodsOnce() {
		Game();
		int cash = User["cash"].AsInt;
		// Package 1 gives the fellow boss17, 100 gems and a purchase count of 1 in iapBuy.
		Stubs.Store.SetPaid("cartoon_p10000");
		Commands.Run("click gameMgr IAPcharacterPackage1Btn");
		Engine.Run(0.2f);

		Assert.NotNull(gm.findMyFellowInfo("boss17"));
		Assert.Equal(cash + 100, User["cash"].AsInt);
		Assert.Equal(1, User["iapBuy"]["package1"].AsInt);
	}

	[Fact]
	public void APendingPurchaseTheStoreDoesNotCompleteIsDroppedWithoutGoods() {
		Game();
		int cash = User["cash"].AsInt;
		// A pending purchase the store never completes is removed from the list, with no gems and
		// no notice popup.
		IAPMgr.instance._notYetConsumeIdList.Add("cash1");
		gm.startRunNotYetConsum();
		Engine.Run(1);

		Assert.Empty(IAPMgr.instance._notYetConsumeIdList);
		Assert.Equal(cash, User["cash"].AsInt);
		Assert.Null(GameObject.Find("noticePopup"));
	}

	[Fact]
	public void TheAutoPlayUpgradeTakesItsGemsAndRaisesTheTime() {
		User["cash"].AsInt = 150;
		Game();
		// Two clicks take 100 of the 150 gems; the shop row then reads level 2 and a 900-second
		// comment.
		Commands.Run("click gameMgr autoGameTimeUp");
		Commands.Run("click gameMgr autoGameTimeUp");

		string shop3 = Ui + "shopPanel/shopScroll/shop3/";
		Assert.Equal(50, User["cash"].AsInt);
		Assert.Equal(1, User["player"]["autoTimeLv"].AsInt);
		Assert.Equal(string.Format(Str("autoGameTitle"), 2, 300), Label(shop3 + "title"));
		Assert.Equal(Str("autoGameComment") + "900" + Str("sec"), Label(shop3 + "comment"));
	}

	[Fact]
	public void TheFreeFixedChargeGivesItsGemsStartsItsDaysAndClosesThePopup() {
		Game();
		int cash = User["cash"].AsInt;
		// The popup is loaded first so that the free button exists; the button pays 30 gems, sets
		// the charge end seven days (7 * 86400 s) from now and closes the popup.
		gm.loadIapFixedChargePopupPrefab();
		Commands.Run("click gameMgr freeFixedChargeBtn");

		Assert.Equal(cash + 30, User["cash"].AsInt);
		Assert.Equal(gm.LOCAL_SECOND + 7 * 86400, User["history"]["freeFixedChargeDayTime"].AsInt);
		Assert.Equal(61, User["history"]["freeFixedChargeReward"].AsInt);
		Assert.Null(GameObject.Find("fixedChargePopup"));
	}

	[Fact]
	public void TheHiddenButtonPaysOneOrTwoOfACurrency() {
		Game();
		string[] kinds = { "cash", "mapae", "mileage", "soulStone", "jungsu" };
		// Sums exp and five currencies, so whichever one the button pays, the total moves by 1 or
		// 2.
		Func<long> total = () => {
			long sum = User["player"]["exp"].AsLong;
			foreach (string kind in kinds) sum += User[kind].AsLong;
			return sum;
		};
		long before = total();
		Commands.Run("click gameMgr hiddenBtnClick");
		Assert.InRange(total() - before, 1, 2);
	}
}
