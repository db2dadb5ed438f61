/*
 * Runs the game's PlayMaker actions one at a time through the `fsm` command and checks the saved
 * data, the /DB tree and the widgets that they change. JobsPlayMakerTests works in the entered
 * game scene and sets up User or CDTables.rootJson before each command. PlayMakerActionTests
 * builds bare GameObjects on FreshData. /DB keys address CDTables.rootJson, while /JS keys belong
 * to one Fsm and last until JsonPlaymaker.jsonList drops it.
 */
using DMSimpleJSON;
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;

/// <summary>The game's own PlayMaker actions, run in the game scene with the player's `fsm` command as a state of the scene's FSM graph would.</summary>
public class JobsPlayMakerTests : InTheGame
{
	/// <summary>
	/// This is the weapon section of the hero panel; the quick-level action is pointed at its
	/// /0/extendBtn.
	/// </summary>
	const string heroPanel = "/root/UI Root/uiCamera/main/ui/heroPanel/weapon";

	/// <summary>The fellow info popup's FSM keeps the selected fellow under /DB/selectCharacterInfo.</summary>
	static void OwnFellow(string prefab, int grade)
	{
		// Slot 0 of the saved list and selectCharacterInfo get the same prefab, level 15 and one
		// upgrade, so the combat and grade-change actions find matching data.
		User["fellowInfo"]["fellowList"][0] = JSON.Parse("{\"prefab\":\"" + prefab + "\",\"level\":15,\"upgradeValue\":1,\"grade\":" + grade + ",\"combat\":0}");
		CDTables.rootJson["selectCharacterInfo"] = JSON.Parse("{\"prefab\":\"" + prefab + "\",\"level\":15,\"maxLevel\":15,\"userRealGrade\":" + grade + ",\"upgradeValue\":1,\"grade\":" + grade + "}");
	}

	[Fact]
	public void QuickLevelUpBuysTheRestOfTheWeaponTierForItsGold()
	{
		User["gold"] = "100000";
		Commands.Run("fsm equipExtendBtn jsEquipList=/DB/equip/weaponInfo gameObjectRootPath=" + heroPanel + " findObj=" + heroPanel + "/0/extendBtn");

		// Levels 1 to 4 cost 114 + 129 + 154 + 175 gold (equip/weaponInfo rows 1-4).
		Assert.Equal(5, User["player"]["weaponLv"].AsInt);
		// The four costs add up to 572, and 100000 - 572 leaves 99428.
		Assert.Equal("99428", User["gold"].Value);
	}

	[Fact]
	public void EnteringTheStoneDungeonPaysItsCashAndLeavesTheStage()
	{
		User["cash"] = "1000";
		// freeEnter=false makes the action charge the dungeon's challengeCash from playData
		// against the 1000 cash set above.
		Commands.Run("fsm dungeonEnter dungeonType=0 selectObj=/root/UI Root/uiCamera/main/ui/dungeonPanel/stoneDestroy freeEnter=false");
		Engine.Run(1);

		Assert.True(gameMgr.instance.isDungeon);
		Assert.Equal(dungeonManager.EDUNGEONTYPE.stoneDestroy, dungeonManager.instance.dungeonType);
		Assert.Equal(1000 - CDTables.rootJson["playData"]["stoneDestroy"]["challengeCash"].AsInt, User["cash"].AsInt);
	}

	[Fact]
	public void EnteringWithNoSelectedObjectTakesTheDungeonType()
	{
		// With no selectObj, dungeonType=1 alone picks stoneDefence.
		Commands.Run("fsm dungeonEnter dungeonType=1 freeEnter=true");
		Engine.Run(1);

		Assert.True(gameMgr.instance.isDungeon);
		Assert.Equal(dungeonManager.EDUNGEONTYPE.stoneDefence, dungeonManager.instance.dungeonType);
	}

	[Fact]
	public void AFellowJoinsTheFightAndItsButtonShowsLeave()
	{
		OwnFellow("enemy1", 1);
		string list = "/root/UI Root/uiCamera/main/ui/fellowPanel/scroll";
		// jsSelectObj=0 picks the fellow in saved slot 0; runBtnPath names the scroll whose row 0
		// holds the run button.
		Commands.Run("fsm fellowCombatBtn jsSelectObj=0 runBtnPath=" + list);

		Assert.Equal(1, User["fellowInfo"]["fellowList"][0]["combat"].AsInt);
		Assert.Equal("13_upgrade_normal_05", GameObject.Find(list + "/0/fellowInfo/runbtn").GetComponent<UIButton>().normalSprite);
	}

	[Fact]
	public void GradeChangeSwapsTheFellowForOneAGradeUp()
	{
		OwnFellow("boss1", 2);
		User["mileage"] = "1000";
		Commands.Run("fsm fellowChangeGradeUpBtn jsSelectObj=/DB/selectCharacterInfo");
		Commands.Run("click noticePopup okBtn");

		JSONArray list = User["fellowInfo"]["fellowList"].AsArray;
		Assert.Equal(1, list.Count);
		// The new fellow's grade is looked up by its prefab in baseStateFellowList: 2 becomes 3.
		Assert.Equal(3, CDTables.rootJson["baseStateFellowList"]["arrayFellow"][list[0]["prefab"].Value]["grade"].AsInt);
		// 300 for a grade-2 change, 20 back for the one upgrade the new fellow starts without.
		Assert.Equal(720, User["mileage"].AsInt);
	}

	[Fact]
	public void GradeChangeWithOnlyTheFellowItselfLeftInItsPoolSaysThereIsNoneToChangeTo()
	{
		OwnFellow("boss1", 2);
		// The other grade-3 fellows are owned at their maxUpgrade, so they leave the pool.
		for (int i = 2; i <= 4; i++)
			User["fellowInfo"]["fellowList"][i - 1] = JSON.Parse("{\"prefab\":\"boss" + i + "\",\"level\":1,\"upgradeValue\":10,\"grade\":3,\"combat\":0}");
		// Together with boss1, the loop leaves four saved fellows.
		User["mileage"] = "1000";
		Commands.Run("fsm fellowChangeGradeUpBtn jsSelectObj=/DB/selectCharacterInfo");
		Commands.Run("click noticePopup okBtn");

		Assert.Equal("No fellow to change to", SystemMessage);
		// The refusal keeps all four fellows and the full 1000 mileage.
		Assert.Equal(4, User["fellowInfo"]["fellowList"].Count);
		Assert.Equal(1000, User["mileage"].AsInt);
	}

	[Fact]
	public void TheRewardInfoPopupListsEachStageAndMarksTheCurrentOne()
	{
		// Opening animalDungeon and then setting currentPage to 1 makes row 0 complete and row 1
		// current.
		Commands.Run("fsm dungeonOpenComplete jsSelectObj=animalDungeon");
		User["cartoonNormalDungeon"]["animalDungeon"]["currentPage"].AsInt = 1;
		CDTables.rootJson["selectDungeonInfo"] = JSON.Parse("{\"name\":\"animalDungeon\",\"hardMode\":false}");
		Commands.Run("open packageDungeonRewardInfoPopup");
		// The popup must be open before its initialise action fills the rows from
		// selectDungeonInfo.
		Commands.Run("fsm packageDungeonRewardInfoPopupInitalize");

		Transform scroll = GameObject.Find("packageDungeonRewardInfoPopup/panel/scroll").transform;
		Assert.True(scroll.Find("0/completeIcon").gameObject.activeSelf);
		Assert.True(scroll.Find("1/nowIcon").gameObject.activeSelf);
		Assert.False(scroll.Find("2/nowIcon").gameObject.activeSelf);
		Assert.Equal("20", scroll.Find("1/pay/reward").GetComponent<UILabel>().text);
	}

	[Fact]
	public void TheOptionPopupsButtonsMuteAndSizeTheCameraAndBackClosesIt()
	{
		Commands.Run("open optionPopup");
		Commands.Run("fsm optionPopupInitialize");
		// soundOffBtn stores 1 under soundOption and mutes soundMgr's AudioSource; sizeBtn3 stores
		// 3 and sets the orthographic size to 1.2.
		Commands.Run("tap optionPopup/soundOffBtn");
		Commands.Run("tap cameraSize/sizeBtn3");

		Assert.Equal(1, PlayerPrefs.GetInt(globalGameData.soundOption));
		Assert.True(soundMgr.instance.GetComponent<AudioSource>().mute);
		Assert.Equal(3, PlayerPrefs.GetInt(globalGameData.cameraSizeOption));
		Assert.Equal(1.2f, gameMgr.instance.cameraSize.orthographicSize);
		// Escape removes the popup, so Find returns null.
		Commands.Run("key Escape");
		Assert.Null(GameObject.Find("optionPopup"));
	}

	[Fact]
	public void ATweenSetOnASceneObjectMovesItWhenPlayed()
	{
		// The button's prefab is not written: its placeholder answers GetComponents with the tween asked for.
		string button = "/root/UI Root/uiCamera/main/topUi/gpgBtn";
		Commands.Run("fsm NguiSetTweenPosition tweenTarget=" + button + " from=0,0,0 to=0,200,0");
		// With waitFinish=true the play action waits for the tween's end, so the position is
		// already at the to value.
		Commands.Run("fsm NguiTweenPlay gameObject=" + button + " behaviour=TweenPosition waitFinish=true");

		Assert.Equal(new Vector3(0, 200, 0), GameObject.Find(button).transform.localPosition);
	}

	[Fact]
	public void SerializeShowsWhatAnEarlierActionOfTheSameFsmStoredUnderJs()
	{
		string label = "/root/UI Root/uiCamera/main/ui/userInfo/cash/cashLabel";
		// The fill is stored under /JS/row/fill of the FSM named card, and the serialize action
		// run in the same FSM reads it back.
		Commands.Run("fsm NguiSpriteGetFillMount in=card gameObject=/root/UI Root/uiCamera/main/topUi/gpgBtn/btn storeJs=/JS/row/fill");
		Commands.Run("fsm NguiSerializeList in=card wigets=" + label + " jsNames=/JS/row/fill");

		Assert.Equal("1", Label(label));
	}

	[Fact]
	public void TheFB2CardMergesTheSavedCardWithItsTableRowAndShowsMaxPastItsGradesLevels()
	{
		string label = "/root/UI Root/uiCamera/main/ui/userInfo/cash/cashLabel";
		// valueKeyJs=characters/0 picks the first saved card, and formats turns its lv into the
		// label text.
		Commands.Run("fsm FB2ID2CardDisplay valueKeyJs=characters/0 keys=lv formats=LV {0} storeJs=/DB/card");
		Commands.Run("fsm NguiSerializeList wigets=" + label + " jsNames=/DB/card/lv");

		// Level 3 shown as the next, 4, past the 3 upgrade rows of grade 3 (the table's pitcher01).
		Assert.Equal("MAX 4", Label(label));
		JSONNode card = CDTables.rootJson["card"];
		Assert.Equal(65, card["stat"][0].AsInt);
		Assert.Equal("true", card["stars"]["2"].Value);
		Assert.Equal("false", card["stars"]["3"].Value);
	}

	[Fact]
	public void TheFB2AthleteCardOfOneSavedCharacterMergesThatCharactersTableRow()
	{
		// athlete set to "1" names one saved character, so pitcher and each reguler slot come from
		// that one row.
		CDTables.rootJson["user"]["athlete"] = "1";
		Commands.Run("fsm FB2ID2CardDisplay storeJs=/DB/card");

		// Character 1 is a level-1 hitter01 (shown as the next level), the table's grade-2 row, in every slot.
		JSONNode card = CDTables.rootJson["card"];
		Assert.Equal("2", card["pitcher"]["lv"].Value);
		Assert.Equal("true", card["pitcher"]["stars"]["1"].Value);
		Assert.Equal(20, card["reguler"][2]["stat"][0].AsInt);
	}

	[Fact]
	public void AnFB2BonusWhoseFilterNoTableRowPassesFinishesAndStoresNoKey()
	{
		CDTables.rootJson["bonus"] = "/DB/characters/hitter01";
		// The filter now asks for grade 5, which no row passes, so the action stores an empty key.
		CDTables.rootJson["league"]["bonusRole"][0]["where"]["grade"][0] = "5";
		PlayMakerFSM fsm = Commands.Fsm("FB2BonusIndex2Key storeKeyJs=/DB/bonus");

		// IsRunning is false, so the action finished instead of waiting.
		Assert.False(fsm.Fsm.IsRunning);
		Assert.Equal("", CDTables.rootJson["bonus"].Value);
	}
}

/// <summary>The NGUI PlayMaker actions of src, each run by the player's `fsm` command on widgets a scene would hold, and the /DB and /JS keys the actions read.</summary>
public class PlayMakerActionTests : FreshData
{
	/// <summary>
	/// Builds a named GameObject, parents it without keeping its world position when a parent is
	/// given, and returns the new component; root objects are then found as /name.
	/// </summary>
	static T Add<T>(string name, GameObject parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent.transform, false);
		return go.AddComponent<T>();
	}

	[Fact]
	public void WidgetSetAndGetActionsChangeAndReadWhatTheWidgetsShow()
	{
		UISprite icon = Add<UISprite>("icon");
		UIProgressBar bar = Add<UIProgressBar>("bar");

		Commands.Run("fsm NguiSpriteSetSpriteName gameObject=/icon spriteName=hero_01");
		// With spriteHeight=0 the height stays at 100 while the width becomes 64.
		Commands.Run("fsm NguiSpriteSetSpriteSize gameObject=/icon spriteWidth=64 spriteHeight=0");
		Commands.Run("fsm NguiProgressSetValue gameObject=/bar value=0.25");
		// Commands.Fsm keeps the FSM, so that its store variable can be read afterwards.
		PlayMakerFSM got = Commands.Fsm("NguiSpriteGetSpriteName gameObject=/icon");

		Assert.Equal("hero_01", icon.spriteName);
		Assert.Equal(64, icon.width);
		Assert.Equal(100, icon.height);
		Assert.Equal(0.25f, bar.value);
		Assert.Equal("hero_01", got.FsmVariables.FindFsmString("store").Value);
	}

	[Fact]
	public void TweenActionsSetTheGroupsTweenAndPlayItToTheEnd()
	{
		GameObject panel = new GameObject("panel");
		TweenPosition other = panel.AddComponent<TweenPosition>();
		TweenPosition move = panel.AddComponent<TweenPosition>();
		move.tweenGroup = 1;
		// Both tweens start disabled. Only the group-1 tween takes the new values; the other keeps
		// a zero to value and a 1 s duration.
		other.enabled = move.enabled = false;

		Commands.Run("fsm NguiSetTweenPosition tweenTarget=/panel tweenGroup=1 from=0,0,0 to=0,200,0");
		Commands.Run("fsm NguiSetTweenDuration gameObject=/panel behaviour=TweenPosition tweenGroup=1 duration=0.5");
		// waitFinishEvent=moved sends moved when the tween ends.
		PlayMakerFSM fsm = Commands.Fsm("NguiTweenPlay gameObject=/panel behaviour=TweenPosition tweenGroup=1 waitFinishEvent=moved");

		Assert.Equal(new Vector3(0, 200, 0), panel.transform.localPosition);
		Assert.Equal(new[] { "moved" }, fsm.Fsm.lastEvents);
		Assert.Equal(Vector3.zero, other.to);
		Assert.Equal(1f, other.duration);
	}

	[Fact]
	public void TweenPlayWithNoTweenOfTheGroupFinishes()
	{
		new GameObject("panel").AddComponent<TweenPosition>();
		// No tween on the panel is in group 1, so the action finishes at once.
		PlayMakerFSM fsm = Commands.Fsm("NguiTweenPlay gameObject=/panel behaviour=TweenPosition tweenGroup=1");

		Assert.False(fsm.Fsm.IsRunning);
	}

	[Fact]
	public void ScrollBarScrollViewAndSpringPanelActionsMoveTheirPanels()
	{
		UIScrollView view = Add<UIScrollView>("view");
		// A 100-high clip over 300-high content gives the view room to scroll.
		view.gameObject.AddComponent<UIPanel>().baseClipRegion = new Vector4(0, 0, 100, 100);
		Add<UISprite>("content", view.gameObject).height = 300;
		view.verticalScrollBar = Add<UIScrollBar>("vbar");
		SpringPanel spring = Add<SpringPanel>("list");
		// The spring starts disabled, so the action has to start it; the 2 s wait lets it reach
		// 0,300,0.
		spring.enabled = false;
		UIScrollBar bar = Add<UIScrollBar>("bar");

		Commands.Run("fsm NguiScrollBarPosition gameObject=/bar setValue=0.5");
		Commands.Run("fsm NguiScrollViewPosition gameObject=/view verticalValue=1");
		Commands.Run("fsm NguiSetSpringPanel springpanelTarget=/list target=0,300,0");
		Commands.Run("wait 2");

		Assert.Equal(1f, view.verticalScrollBar.value);
		Assert.Equal(new Vector3(0, 100, 0), view.transform.localPosition);
		Assert.Equal(new Vector3(0, 300, 0), spring.transform.localPosition);
		Assert.Equal(0.5f, bar.value);
	}

	[Fact]
	public void EventTargetRoutesAClickToTheFsmUntilTheEventLeavesTheState()
	{
		GameObject menu = new GameObject("menu");
		NGuiPlaymakerEvent ev = Add<NGuiPlaymakerEvent>("btn");
		ev.targetObject = menu;
		ev.eventClick = "menuClick";

		// With resetOnExit=true, the click's picked event leaves the state, and the button gets
		// back menu and menuClick.
		PlayMakerFSM fsm = Commands.Fsm("NguiSetEventTarget eventObject=/btn eventClick=picked resetOnExit=true");
		Assert.Same(fsm.gameObject, ev.targetObject);
		ev.gameObject.SendMessage("OnClick");

		Assert.Equal(new[] { "picked" }, fsm.Fsm.lastEvents);
		Assert.Same(ev.gameObject, fsm.FsmVariables.FindFsmGameObject("storeEventObject").Value);
		Assert.Same(menu, ev.targetObject);
		Assert.Equal("menuClick", ev.eventClick);
	}

	[Theory]
	[InlineData(" targetObject=/plain nguiEvent=picked")]
	[InlineData("")]
	public void EventInterceptWithoutAnEventComponentToRouteFinishesAndLeavesItsState(string fields)
	{
		new GameObject("plain");
		// With no NGuiPlaymakerEvent to route, whether on /plain or with no fields at all, the
		// action finishes, and the FSM still takes the next event.
		PlayMakerFSM fsm = Commands.Fsm("NguiSetEventIntercept" + fields);
		Assert.False(fsm.Fsm.IsRunning);

		fsm.SendEvent("next");
		Assert.Equal(new[] { "next" }, fsm.Fsm.lastEvents);
	}

	[Fact]
	public void SerializeFillsTheWidgetsNamedLikeTheDataKeys()
	{
		GameObject card = new GameObject("card");
		UILabel weapon = Add<UILabel>("weaponLv", card);
		UILabel armor = Add<UILabel>("armorLv", card);
		UILabel other = Add<UILabel>("name", card);

		// Only weaponLv is listed in keys, so only it gets the format. armorLv is filled plainly,
		// and name, which has no data key, stays empty.
		Commands.Run("fsm NguiSerialize wiget=/card jsName=/DB/tables/user/player keys=weaponLv formatJs=Lv.{0}");

		Assert.Equal("Lv.1", weapon.text);
		Assert.Equal("1", armor.text);
		Assert.Equal("", other.text);
	}

	[Fact]
	public void JsonPlaymakerDbKeysAreLiveJsKeysLastUntilRemoved() {
		Fsm fsm = new Fsm();
		// A /DB key returns the live node, so the write changes CDTables' data. A missing key
		// gives null, and a string without a prefix comes back as itself.
		JsonPlaymaker.GetJsonFromKey("/DB/tables/user/player/weaponLv", fsm).AsInt = 4;
		Assert.Equal(4, CDTables.instance.GetData("tables/user/player/weaponLv").AsInt);
		Assert.Null((object)JsonPlaymaker.GetJsonFromKey("/DB/tables/user/none", fsm));
		Assert.Equal("athlete", JsonPlaymaker.GetStringFromKey("athlete", fsm));

		JsonPlaymaker.SetStringFromKey(fsm, "/JS/card/lv", "3");
		Assert.Equal("3", JsonPlaymaker.GetStringFromKey("/JS/card/lv", fsm));
		// Removing the Fsm from jsonList drops its /JS values.
		JsonPlaymaker.jsonList.Remove(fsm);
		Assert.Null((object)JsonPlaymaker.GetJsonFromKey("/JS/card/lv", fsm));
	}
}
