using System;
using DMSimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>The game's own PlayMaker actions, run in the game scene with the player's `fsm` command as a state of the scene's FSM graph would.</summary>
public class JobsPlayMakerTests : InTheGame
{
	const string heroPanel = "/root/UI Root/uiCamera/main/ui/heroPanel/weapon";

	/// <summary>The fellow info popup's FSM keeps the selected fellow under /DB/selectCharacterInfo.</summary>
	static void OwnFellow(string prefab, int grade)
	{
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
		Assert.Equal("99428", User["gold"].Value);
	}

	[Fact]
	public void EnteringTheStoneDungeonPaysItsCashAndLeavesTheStage()
	{
		User["cash"] = "1000";
		Commands.Run("fsm dungeonEnter dungeonType=0 selectObj=/root/UI Root/uiCamera/main/ui/dungeonPanel/stoneDestroy freeEnter=false");
		Engine.Run(1);

		Assert.True(gameMgr.instance.isDungeon);
		Assert.Equal(dungeonManager.EDUNGEONTYPE.stoneDestroy, dungeonManager.instance.dungeonType);
		Assert.Equal(1000 - CDTables.rootJson["playData"]["stoneDestroy"]["challengeCash"].AsInt, User["cash"].AsInt);
	}

	[Fact]
	public void AFellowJoinsTheFightAndItsButtonShowsLeave()
	{
		OwnFellow("enemy1", 1);
		string list = "/root/UI Root/uiCamera/main/ui/fellowPanel/scroll";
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
		Assert.Equal(3, CDTables.rootJson["baseStateFellowList"]["arrayFellow"][list[0]["prefab"].Value]["grade"].AsInt);
		// 300 for a grade-2 change, 20 back for the one upgrade the new fellow starts without.
		Assert.Equal(720, User["mileage"].AsInt);
	}

	[Fact]
	public void TheRewardInfoPopupListsEachStageAndMarksTheCurrentOne()
	{
		Commands.Run("fsm dungeonOpenComplete jsSelectObj=animalDungeon");
		User["cartoonNormalDungeon"]["animalDungeon"]["currentPage"].AsInt = 1;
		CDTables.rootJson["selectDungeonInfo"] = JSON.Parse("{\"name\":\"animalDungeon\",\"hardMode\":false}");
		GameObject popup = new GameObject("packageDungeonRewardInfoPopup") { isPlaceholder = true };
		Commands.Run("fsm packageDungeonRewardInfoPopupInitalize");

		Transform scroll = popup.transform.Find("panel/scroll");
		Assert.True(scroll.Find("0/completeIcon").gameObject.activeSelf);
		Assert.True(scroll.Find("1/nowIcon").gameObject.activeSelf);
		Assert.False(scroll.Find("2/nowIcon").gameObject.activeSelf);
		Assert.Equal("20", scroll.Find("1/pay/reward").GetComponent<UILabel>().text);
	}

	[Fact]
	public void TheOptionPopupsSoundButtonMutesTheSoundAndRemembersIt()
	{
		// The option popup prefab, as its FSM opens it.
		GameObject popup = new GameObject("optionPopup") { isPlaceholder = true };
		foreach (string part in new[] { "cameraSize", "fbBtn", "gpgPanel", "gcPanel" }) popup.transform.Find(part);
		Commands.Run("fsm optionPopupInitialize");
		Commands.Run("tap /optionPopup/soundOffBtn");

		Assert.Equal(1, PlayerPrefs.GetInt(globalGameData.soundOption));
		Assert.True(soundMgr.instance.GetComponent<AudioSource>().mute);
	}
}
