/*
 * Drives the game scene through direct gameMgr calls and through Commands.Run opens, clicks, taps
 * and fsm events, with saved data edited by CDTables paths before each step. It then checks User,
 * labels, shown objects and scene names after Engine.Run advances the clock. No test here enters
 * the scene itself; gm is used from the first line.
 */
using DMSimpleJSON;
using UnityEngine;
using Xunit;

// The jobs of gameMgr.FormerLifeAndFellows, Stones, Relics, PopupsAndPayment and FeverAndShops in
// the game scene the player builds: rebirth, revive, fellows, the stone board, skills, relics,
// reward views, shops, tap combat and the Facebook reward.
public class GameMgrFellowsRelicsShopsTests : InTheGame
{
	/// <summary>
	/// Reads gameMgr.instance on each use, so it follows whatever manager the current scene has.
	/// </summary>
	static gameMgr gm { get { return gameMgr.instance; } }

	/// <summary>
	/// Writes a value as text at a CDTables path such as tables/user/gold.
	/// </summary>
	static void Set(string path, string value) { CDTables.instance.SetData(path, value); }

	[Fact]
	public void RebirthResetsTheRunPaysMapaeForTheStageAndGoesToTheTapGame() {
		gm.currentStage = 20;
		Set("tables/user/gold", "999");

		gm.formerLife(1);
		Engine.Run(3);

		// (20+1)^3 * 4 / 5000 = 7 mapae.
		Assert.Equal(7, User["mapae"].AsInt);
		Assert.Equal("0", User["gold"].Value);
		Assert.False(User["startGame"].AsBool);
		Assert.Equal("formerTitle", Engine.sceneName);
	}

	[Fact]
	public void TheHerosDeathOpensTheRevivePopupAndTheNewHeroClosesIt() {
		// A hit of 100000 kills the hero; half a second later the revive popup is up, and within
		// ten more seconds a new hero has closed it.
		gm.playerCharacterObj.GetComponent<characterCtrl>().userClieckUnderAttack(new numUnitAlphabet("100000"));
		Engine.Run(0.5f);
		Assert.True(gm.isPlayerRevivePopupView());

		Engine.Run(10);
		Assert.False(gm.isPlayerRevivePopupView());
	}

	[Fact]
	public void TheFellowListShowsOwnedFellowsAndTheSortOrderIsKept() {
		// The saved level 2 shows as Lv 3, and upgradeValue 1 as the +1 after the name.
		Set("tables/user/fellowInfo/fellowList/0/prefab", "enemy1");
		Set("tables/user/fellowInfo/fellowList/0/grade", "3");
		Set("tables/user/fellowInfo/fellowList/0/level", "2");
		Set("tables/user/fellowInfo/fellowList/0/upgradeValue", "1");

		gm.fellowListInitialize();
		string row = "/root/UI Root/uiCamera/main/ui/fellowPanel/fellowList/fellowScroll/0/fellowInfo/";
		Assert.Equal("1/3", Label("/root/UI Root/uiCamera/main/ui/fellowPanel/fellowList/fellowCount"));
		Assert.Equal("Slime +1", Label(row + "name"));
		Assert.Equal("Lv 3", Label(row + "lv"));
		// An A fellow's next level costs 100 + 3 * 100 mapae.
		Assert.Equal("400", Label(row + "btn/mapae"));

		// The sort flag in PlayerPrefs flips between 0 and 1 on each press.
		int before = PlayerPrefs.GetInt(globalGameData.fellowSort);
		gm.fellowSortBtn();
		Assert.Equal(1 - before, PlayerPrefs.GetInt(globalGameData.fellowSort));
	}

	[Fact]
	public void AGradeUpTakesMileageRaisesTheGradeAndShowsTheResult() {
		Set("tables/user/mileage", "500");
		Set("tables/user/fellowInfo/fellowList/0/prefab", "enemy1");
		Set("tables/user/fellowInfo/fellowList/0/grade", "1");
		// The selected row is stored under selectCharacterInfo, outside tables/user; the fsm event
		// reads it through jsSelectObj, and okBtn confirms the grade up.
		Set("selectCharacterInfo/level", "14");

		Commands.Run("fsm fellowGradeUpBtn jsSelectObj=/DB/selectCharacterInfo");
		Commands.Run("click noticePopup okBtn");

		// Grade 1 to 2 takes 100 of the 500 mileage.
		Assert.Equal(400, User["mileage"].AsInt);
		Assert.Equal(2, User["fellowInfo"]["fellowList"][0]["grade"].AsInt);
		Assert.Null(GameObject.Find("fellowUpGradePopup"));
		Assert.StartsWith("Grade up to ", Label("/root/fellowUpgrade/textPanel/helpText"));
	}

	[Fact]
	public void TwoSummonedStonesFuseIntoALevelTwoStone() {
		Commands.Run("open stoneDefenceManagerPopup");
		// The popup must be open before init; the two component clicks pick the two summoned
		// stones, and the two-second run lets the fusion finish, leaving slot 0 empty (0) and slot
		// 1 at level 2.
		Commands.Run("click gameMgr stoneManagerInit");
		Commands.Run("click gameMgr stoneSummonBtn");
		Commands.Run("click gameMgr stoneSummonBtn");
		Commands.Run("click gameMgr stoneCompomentBtn 0");
		Commands.Run("click gameMgr stoneCompomentBtn 1");
		Engine.Run(2);

		JSONNode stones = User["history"]["stoneDefence"];
		Assert.Equal(0, stones["stoneCompomentList"][0].AsInt);
		Assert.Equal(2, stones["stoneCompomentList"][1].AsInt);
		Assert.Equal(1, stones["stoneList"][1]["lv"].AsInt);
		string board = "stoneDefenceManagerPopup/panel/stoneComponet/";
		Assert.Equal("3/5", Label(board + "summonBtn/value"));
		Assert.Equal("07_GargoyleUI_02", GameObject.Find(board + "1/icon").GetComponent<UISprite>().spriteName);
	}

	[Fact]
	public void AStoneUpgradeTakesSoulStonesForTheLevel() {
		Commands.Run("open stoneDefenceManagerPopup");
		Set("tables/user/soulStone", "100");
		Set("tables/user/history/stoneDefence/stoneList/0/lv", "2");

		// At 10 a level, going up from level 2 takes 2 * 10 = 20, leaving 80; the button then
		// prices the next level at 30.
		gm.stoneUpgradeBtn(0);

		// The first tier costs 10 a level.
		Assert.Equal(80, User["soulStone"].AsInt);
		Assert.Equal(3, User["history"]["stoneDefence"]["stoneList"][0]["lv"].AsInt);
		Assert.Equal("80", Label("stoneDefenceManagerPopup/panel/stonePay/stoneLabel"));
		Assert.Equal("30", Label("stoneDefenceManagerPopup/panel/stoneUpgrade/stoneUpgradeScroll/0/btn/value"));
	}

	[Fact]
	public void TheRelicListShowsTheOwnedRelicsSortsThemBothWaysAndOpensARelicsInfo() {
		// Relics 3 and 0 are added; the count reads 2 over the size of relicArray.
		gm.relicAddAndLevelup(3);
		gm.relicAddAndLevelup(0);
		Commands.Run("open relicUserListPopup");
		Commands.Run("click gameMgr relicUserListPopupInitializeInit");

		string list = "relicUserListPopup/panel/";
		Assert.Equal("2/" + CDTables.rootJson["relicInfo"]["relicArray"].Count, Label(list + "count"));
		Assert.Equal("Lv 1/10", Label(list + "relicScorll/3/lv"));
		// The saved sort state 0 puts the lower index on top; state 1 the higher.
		Commands.Run("click gameMgr relicSort");
		Assert.True(GameObject.Find(list + "relicScorll/0").transform.localPosition.y > GameObject.Find(list + "relicScorll/3").transform.localPosition.y);
		// The sort reads relicSortState, so setting it to 1 before the click reverses the order.
		gm.relicSortState = 1;
		Commands.Run("click gameMgr relicSort");
		Assert.True(GameObject.Find(list + "relicScorll/0").transform.localPosition.y < GameObject.Find(list + "relicScorll/3").transform.localPosition.y);

		// The row path is passed so that the info popup opens for relic 3.
		Commands.Run("click gameMgr loadRelicInfoPopupPrefab " + list + "relicScorll/3");
		Assert.NotNull(GameObject.Find("relicInfoPopup"));
	}

	[Fact]
	public void AFireSkillStartsItsCooldownOnTheButton() {
		Set("tables/user/stateInfo/skillFire", "1");

		gm.startSkillBtn("skillFire");
		Engine.Run(0.5f);

		// Half a second after the start, the saved cooldown is within 55 to 60, and the label
		// shows that same saved number.
		Assert.InRange(User["player"]["skillFireEndCollTime"].AsInt, 55, 60);
		Assert.True(Shown("/root/UI Root/uiCamera/main/ui/skillBtn/skillFire/coolTime"));
		Assert.Equal(User["player"]["skillFireEndCollTime"].Value, Label("/root/UI Root/uiCamera/main/ui/skillBtn/skillFire/timeLabel"));
	}

	[Fact]
	public void AGainedRelicGetsARowInTheRelicPanelAndCountsForTheRelicMissions() {
		// state is taken before the relic is added and read after, so the checks need the game to
		// update this same node.
		JSONNode state = User["eventInfo"]["eventStep0"]["relic"]["state"];
		gm.relicAddAndLevelup(3);

		string row = "/root/UI Root/uiCamera/main/ui/relicPanel/relicScorll/3/";
		Assert.Equal("Weapon attack", Label(row + "name"));
		Assert.Equal("[9FAFB0]Weapon attack +5%", Label(row + "spec1"));
		Assert.Equal("Lv 1/10", Label(row + "lv"));
		Assert.Equal("10", Label(row + "btn/value"));
		// The first relic completes the own-one-relic mission, the third the next.
		Assert.Equal(1, state[0].AsInt);
		Assert.Equal(0, state[1].AsInt);
		// Relics 4 and 5 make three owned relics.
		gm.relicAddAndLevelup(4);
		gm.relicAddAndLevelup(5);
		Assert.Equal(1, state[1].AsInt);
	}

	[Fact]
	public void ThePackageDungeonRewardViewShowsAFellowsDropRateAndARelicFloor() {
		// Fills the reward view from packageDungeon1's stage data: row 0 shows stage 3 and a
		// fellow drop rate, and row 2 a relic.
		gm.packageDungeonRewardViewUiUpdate(2, CDTables.instance.GetData("packageDungeon1/stageDataArray").AsArray);

		string view = "/root/UI Root/uiCamera/main/ui/dungeonPanel/dungeonTab/dungeonRewardView/";
		Assert.Equal("3 st.", Label(view + "0/obj/stage"));
		Assert.EndsWith("Hermit   drop30%", Label(view + "0/obj/fellow/text"));
		Assert.True(Shown(view + "2/obj/relic"));
		// Floors past the last one are hidden.
		Assert.False(Shown(view + "3/obj"));
	}

	[Fact]
	public void AnIapPackageButtonOpensThePackagePopupForItsPackage() {
		// Opens packagePopup and stores the package number 2 in rootJson iapPackage.
		Commands.Run("click gameMgr loadIapPackage2PopupPrefab");

		Assert.NotNull(GameObject.Find("packagePopup"));
		Assert.Equal(2, CDTables.rootJson["iapPackage"].AsInt);
	}

	[Fact]
	public void TapsCountForTheTouchAchievementAndFillTheFeverGauge() {
		// Five taps count 5 for the achievement and fill the gauge to 10%, 2% a tap; the short run
		// lets the label update.
		for (int i = 0; i < 5; i++) Commands.Run("tap /root/game Root");
		Engine.Run(0.1f);

		Assert.Equal(5, User["achievementTotalTouchCount"].AsInt);
		Assert.Equal("10%", gm.feverLabel.text);

		// A full gauge is the top (fourth) step.
		for (int i = 0; i < 20; i++) Commands.Run("tap /root/game Root");
		Engine.Run(0.1f);
		Assert.Equal(4, globalGameData.feverCurrentStep);
	}

	[Fact]
	public void TheSmugglerShopRerollsTwoGradeFourFellowsAndFourRelicsForSale() {
		// A new player's shop is rolled when the game starts.
		Commands.Run("open smugglerShopPopup");
		Commands.Run("click gameMgr smugglerShopInitStart");

		JSONNode list = User["history"]["smugglerShop"]["smugglerShopList"];
		// The list holds fellows from index 0 and a relic at index 5; the first two fellows differ
		// and are grade 4 in baseStateFellowList, and the relic's smugglerValue is above 0.
		Assert.NotEqual(list[0]["prefab"].Value, list[1]["prefab"].Value);
		Assert.Equal(4, CDTables.rootJson["baseStateFellowList"]["arrayFellow"][list[0]["prefab"].Value]["grade"].AsInt);
		Assert.Equal(1, list[5]["type"].AsInt);
		Assert.True(CDTables.rootJson["relicInfo"]["relicArray"][list[5]["relicIndex"].AsInt]["smugglerValue"].AsInt > 0);
		Assert.Equal("300", Label("smugglerShopPopup/panel/0/buyBtn/value"));
		Assert.True(Shown("smugglerShopPopup/panel/5/relicIcon"));
	}

	[Fact]
	public void TheFellowShopOffersFiveFellowsAndTheDailyFreePick() {
		gm.loadFellowShopPopupPrefab();
		// The popup is loaded before the update and the init fill it.
		gm.setFellowShopUpdate(0);
		gm.fellowShopInitStart();

		Assert.Equal(5, User["fellowInfo"]["fellowShopList"].Count);
		Assert.Equal("Free\n3/3", Label("fellowShopPopup/panel/freeRandomShop/buyBtn/text"));
		Assert.False(Shown("fellowShopPopup/panel/randomShop"));
		// The last two offers are C fellows.
		Assert.StartsWith("[ebebeb]C[ffffff]", Label("fellowShopPopup/panel/4/name"));
	}

	[Fact]
	public void TheFacebookLinkPaysItsCashOnceConfirmed() {
		int cash = User["cash"].AsInt;
		// The first click only asks; no cash moves until okBtn confirms.
		Commands.Run("click gameMgr faceBookLinkBtn");
		Assert.Equal(cash, User["cash"].AsInt);

		Commands.Run("click noticePopup okBtn");

		// Once confirmed, the link pays 50 gems, sets history faceBookLink and hides the
		// cashFaceBook button.
		Assert.Equal(cash + 50, User["cash"].AsInt);
		Assert.True(User["history"]["faceBookLink"].AsBool);
		Assert.False(Shown("/root/UI Root/uiCamera/main/topUi/cashFaceBook"));
		Assert.Equal("Linked! 50 gems", Label("noticePopup/comment"));
	}

	[Fact]
	public void ANewNoticePopupReplacesTheOpenOne() {
		// Two calls in a row; after the short run only one noticePopup is left.
		gm.payHelpPopup();
		gm.payHelpPopup();
		Engine.Run(0.1f);

		Assert.Single(Object.FindObjectsOfType<noticePopup>());
	}

	[Fact]
	public void TheDoorClosesAfterItsTime() {
		gm.doorObj.SetActive(true);
		// The door stays open through 0.9 s and is shut by 1.1 s, so it closes after the 1 s it is
		// given.
		gm.endDoorAniStart(1);
		Engine.Run(0.9f);
		Assert.True(gm.doorObj.activeSelf);
		Engine.Run(0.2f);

		Assert.False(gm.doorObj.activeSelf);
	}
}
