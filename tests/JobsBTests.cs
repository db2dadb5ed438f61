using DMSimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The jobs of gameMgr.6-10 in the game scene the player builds: rebirth, revive, fellows, the stone
// board, skills, relics, reward views, shops, tap combat and the Facebook reward.
public class JobsBTests : FreshData
{
	readonly gameMgr gm;

	public JobsBTests() {
		// The title sets the language; a player past the intro story then enters the game.
		Scenes.Register();
		SceneManager.LoadScene("mainTitle");
		Engine.Run(1);
		Set("tables/user/history/firstStart", "1");
		SceneManager.LoadScene("cartoonDungeon");
		Engine.Run(3);
		gm = gameMgr.instance;
	}

	static JSONNode User { get { return CDTables.rootJson["tables"]["user"]; } }
	static void Set(string path, string value) { CDTables.instance.SetData(path, value); }
	static string Text(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }
	static bool Shown(string path) { GameObject go = GameObject.Find(path); return go != null && go.activeInHierarchy; }

	// A popup a scene FSM opens from its prefab.
	static void Open(string popup) {
		Object.Instantiate(Resources.Load("prefab/popup/" + popup)).name = popup;
	}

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
		gm.playerCharacterObj.GetComponent<characterCtrl>().userClieckUnderAttack(new numUnitAlphabet("100000"));
		Engine.Run(0.5f);
		Assert.True(gm.isPlayerRevivePopupView());

		Engine.Run(10);
		Assert.False(gm.isPlayerRevivePopupView());
	}

	[Fact]
	public void TheFellowListShowsOwnedFellowsAndTheSortOrderIsKept() {
		Set("tables/user/fellowInfo/fellowList/0/prefab", "enemy1");
		Set("tables/user/fellowInfo/fellowList/0/grade", "3");
		Set("tables/user/fellowInfo/fellowList/0/level", "2");
		Set("tables/user/fellowInfo/fellowList/0/upgradeValue", "1");

		gm.fellowListInitialize();
		string row = "/root/UI Root/uiCamera/main/ui/fellowPanel/fellowList/fellowScroll/0/fellowInfo/";
		Assert.Equal("1/3", Text("/root/UI Root/uiCamera/main/ui/fellowPanel/fellowList/fellowCount"));
		Assert.Equal("Slime +1", Text(row + "name"));
		Assert.Equal("Lv 3", Text(row + "lv"));
		// An A fellow's next level costs 100 + 3 * 100 mapae.
		Assert.Equal("400", Text(row + "btn/mapae"));

		int before = PlayerPrefs.GetInt(globalGameData.fellowSort);
		gm.fellowSortBtn();
		Assert.Equal(1 - before, PlayerPrefs.GetInt(globalGameData.fellowSort));
	}

	[Fact]
	public void AGradeUpTakesMileageRaisesTheGradeAndShowsTheResult() {
		Set("tables/user/mileage", "500");
		Set("tables/user/fellowInfo/fellowList/0/prefab", "enemy1");
		Set("tables/user/fellowInfo/fellowList/0/grade", "1");
		Set("selectCharacterInfo/level", "14");

		Commands.Run("fsm fellowGradeUpBtn jsSelectObj=/DB/selectCharacterInfo");
		Commands.Run("click noticePopup okBtn");

		Assert.Equal(400, User["mileage"].AsInt);
		Assert.Equal(2, User["fellowInfo"]["fellowList"][0]["grade"].AsInt);
		Assert.Null(GameObject.Find("fellowUpGradePopup"));
		Assert.StartsWith("Grade up to ", Text("/root/fellowUpgrade/textPanel/helpText"));
	}

	[Fact]
	public void TwoSummonedStonesFuseIntoALevelTwoStone() {
		Open("stoneDefenceManagerPopup");
		gm.stoneSummonBtn();
		gm.stoneSummonBtn();
		gm.stoneCompomentBtn(0);
		gm.stoneCompomentBtn(1);
		Engine.Run(2);

		JSONNode stones = User["history"]["stoneDefence"];
		Assert.Equal(0, stones["stoneCompomentList"][0].AsInt);
		Assert.Equal(2, stones["stoneCompomentList"][1].AsInt);
		Assert.Equal(1, stones["stoneList"][1]["lv"].AsInt);
		string board = "stoneDefenceManagerPopup/panel/stoneComponet/";
		Assert.Equal("3/5", Text(board + "summonBtn/value"));
		Assert.Equal("07_GargoyleUI_02", GameObject.Find(board + "1/icon").GetComponent<UISprite>().spriteName);
	}

	[Fact]
	public void AStoneUpgradeTakesSoulStonesForTheLevel() {
		Open("stoneDefenceManagerPopup");
		Set("tables/user/soulStone", "100");
		Set("tables/user/history/stoneDefence/stoneList/0/lv", "2");

		gm.stoneUpgradeBtn(0);

		// The first tier costs 10 a level.
		Assert.Equal(80, User["soulStone"].AsInt);
		Assert.Equal(3, User["history"]["stoneDefence"]["stoneList"][0]["lv"].AsInt);
		Assert.Equal("80", Text("stoneDefenceManagerPopup/panel/stonePay/stoneLabel"));
		Assert.Equal("30", Text("stoneDefenceManagerPopup/panel/stoneUpgrade/stoneUpgradeScroll/0/btn/value"));
	}

	[Fact]
	public void AFireSkillStartsItsCooldownOnTheButton() {
		Set("tables/user/stateInfo/skillFire", "1");

		gm.startSkillBtn("skillFire");
		Engine.Run(0.5f);

		Assert.InRange(User["player"]["skillFireEndCollTime"].AsInt, 55, 60);
		Assert.True(Shown("/root/UI Root/uiCamera/main/ui/skillBtn/skillFire/coolTime"));
		Assert.Equal(User["player"]["skillFireEndCollTime"].Value, Text("/root/UI Root/uiCamera/main/ui/skillBtn/skillFire/timeLabel"));
	}

	[Fact]
	public void AGainedRelicGetsARowInTheRelicPanel() {
		gm.relicAddAndLevelup(3);

		string row = "/root/UI Root/uiCamera/main/ui/relicPanel/relicScorll/3/";
		Assert.Equal("Weapon attack", Text(row + "name"));
		Assert.Equal("[9FAFB0]Weapon attack +5%", Text(row + "spec1"));
		Assert.Equal("Lv 1/10", Text(row + "lv"));
		Assert.Equal("10", Text(row + "btn/value"));
	}

	[Fact]
	public void ThePackageDungeonRewardViewShowsAFellowsDropRateAndARelicFloor() {
		gm.packageDungeonRewardViewUiUpdate(2, CDTables.instance.GetData("packageDungeon1/stageDataArray").AsArray);

		string view = "/root/UI Root/uiCamera/main/ui/dungeonPanel/dungeonTab/dungeonRewardView/";
		Assert.Equal("3 st.", Text(view + "0/obj/stage"));
		Assert.EndsWith("Hermit   drop30%", Text(view + "0/obj/fellow/text"));
		Assert.True(Shown(view + "2/obj/relic"));
		// Floors past the last one are hidden.
		Assert.False(Shown(view + "3/obj"));
	}

	[Fact]
	public void AnIapPackageButtonOpensThePackagePopupForItsPackage() {
		Commands.Run("click gameMgr loadIapPackage2PopupPrefab");

		Assert.NotNull(GameObject.Find("packagePopup"));
		Assert.Equal(2, CDTables.rootJson["iapPackage"].AsInt);
	}

	[Fact]
	public void TapsCountForTheTouchAchievementAndFillTheFeverGauge() {
		for (int i = 0; i < 5; i++) Commands.Run("tap /root/game Root");
		Engine.Run(0.1f);

		Assert.Equal(5, User["achievementTotalTouchCount"].AsInt);
		Assert.Equal("10%", gm.feverLabel.text);
	}

	[Fact]
	public void TheSmugglerShopRerollsTwoGradeFourFellowsAndFourRelicsForSale() {
		gm.setSmugglerShopUpdate(0);
		Open("smugglerShopPopup");
		gm.smugglerShopInitStart();

		JSONNode list = User["history"]["smugglerShop"]["smugglerShopList"];
		Assert.NotEqual(list[0]["prefab"].Value, list[1]["prefab"].Value);
		Assert.Equal(4, CDTables.rootJson["baseStateFellowList"]["arrayFellow"][list[0]["prefab"].Value]["grade"].AsInt);
		Assert.Equal(1, list[5]["type"].AsInt);
		Assert.True(CDTables.rootJson["relicInfo"]["relicArray"][list[5]["relicIndex"].AsInt]["smugglerValue"].AsInt > 0);
		Assert.Equal("300", Text("smugglerShopPopup/panel/0/buyBtn/value"));
		Assert.True(Shown("smugglerShopPopup/panel/5/relicIcon"));
	}

	[Fact]
	public void TheFellowShopOffersFiveFellowsAndTheDailyFreePick() {
		gm.loadFellowShopPopupPrefab();
		gm.setFellowShopUpdate(0);
		gm.fellowShopInitStart();

		Assert.Equal(5, User["fellowInfo"]["fellowShopList"].Count);
		Assert.Equal("Free\n3/3", Text("fellowShopPopup/panel/freeRandomShop/buyBtn/text"));
		Assert.False(Shown("fellowShopPopup/panel/randomShop"));
		// The last two offers are C fellows.
		Assert.StartsWith("[ebebeb]C[ffffff]", Text("fellowShopPopup/panel/4/name"));
	}

	[Fact]
	public void TheFacebookLinkPaysItsCashOnceConfirmed() {
		int cash = User["cash"].AsInt;
		Commands.Run("click gameMgr faceBookLinkBtn");
		Assert.Equal(cash, User["cash"].AsInt);

		Commands.Run("click noticePopup okBtn");

		Assert.Equal(cash + 50, User["cash"].AsInt);
		Assert.True(User["history"]["faceBookLink"].AsBool);
		Assert.False(Shown("/root/UI Root/uiCamera/main/topUi/cashFaceBook"));
		Assert.Equal("Linked! 50 gems", GameObject.Find("noticePopup(Clone)/comment").GetComponent<UILabel>().text);
	}

	[Fact]
	public void TheDoorClosesAfterItsTime() {
		gm.doorObj.SetActive(true);
		gm.endDoorAniStart(1);
		Engine.Run(1.1f);

		Assert.False(gm.doorObj.activeSelf);
	}
}
