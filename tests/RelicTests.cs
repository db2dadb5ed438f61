/*
 * Checks that relic levels and a bought costume stored in the user table change the hero, fellow
 * and skill stats read from characterStateDataMgr, and that gm.relicDrop picks a relic from table
 * rates. Each test writes strings into CDTables, calls relicManager.relicUpdate where relics
 * change, then reads the totals back. The first asserts pin the starting values, so later asserts
 * show only the added effect.
 */
using UnityEngine;
using Xunit;

public class RelicTests : GameMgrAsleep
{
	/// <summary>
	/// Levels are stored as strings under the relic's index, and the tests call relicUpdate
	/// afterwards so the totals are worked out again.
	/// </summary>
	static void setRelic(int index, int lv) {
		CDTables.instance.SetData("tables/user/relic/" + index + "/lv", lv.ToString());
	}

	[Fact]
	public void OwnedRelicsRaiseHeroAndFellowStats() {
		characterStateDataMgr stats = characterStateDataMgr.instance;
		Assert.Equal("20", stats.getPlayerTotalDamageState().getNumToString());
		Assert.Equal("100", stats.getPlayerTotalHpState().getNumToString());
		Assert.Equal("35", stats.getFellowHp("enemy1", 0, 0, 1, 1).getNumToString());
		Assert.Equal(3f, stats.getFellowCritical("enemy1", 0));

		// At lv 11 a relic of 5% + 2% a level gives 25%; critical rates add percent points.
		setRelic(3, 11);
		setRelic(4, 11);
		setRelic(10, 11);
		setRelic(11, 1);
		relicManager.instance.relicUpdate();

		Assert.Equal("22", stats.getPlayerTotalDamageState().getNumToString());
		Assert.Equal("112", stats.getPlayerTotalHpState().getNumToString());
		// 35 raised by 25% is 43.75, so the fellow's shown hp drops the fraction and reads 43.
		Assert.Equal("43", stats.getFellowHp("enemy1", 0, 0, 1, 1).getNumToString());
		// Relic 11 at lv 1 gives 5% with no level steps, so the critical rate goes from 3 to 8.
		Assert.Equal(8f, stats.getFellowCritical("enemy1", 0));
	}

	[Fact]
	public void RelicAtLevelZeroOrOffTheTableAddsNothing() {
		// Level 0 adds nothing, and index 999 has no relic entry, so damage must stay at 20.
		setRelic(3, 0);
		setRelic(999, 5);
		relicManager.instance.relicUpdate();

		Assert.Equal("20", characterStateDataMgr.instance.getPlayerTotalDamageState().getNumToString());
	}

	[Fact]
	public void ARollPastTheNormalAndRareRatesDropsAnEpicRelic() {
		// Relic 3 is made a dungeon drop of grade 2. With the normal and rare rates at 0, every
		// roll passes both and falls to the epic grade.
		CDTables.instance.SetData("relicInfo/relicArray/3/dungeonDrop", "1");
		CDTables.instance.SetData("relicInfo/relicArray/3/rare", "2");
		CDTables.instance.SetData("playData/relicDropRate/normal", "0");
		CDTables.instance.SetData("playData/relicDropRate/rare", "0");

		Assert.Equal(3, gm.relicDrop());
	}

	[Fact]
	public void ABoughtCostumeRaisesTheDamageOfItsSkill() {
		characterStateDataMgr stats = characterStateDataMgr.instance;
		Assert.Equal("20", stats.getPlayerStateSkillDamageState("skillFire").getNumToString());

		// The indie dungeon's costume (102) adds 10% to the fire skill, and to no other.
		CDTables.instance.SetData("tables/user/cartoonNormalDungeon/indieDungeon/costumeBuy", "true");

		// 20 raised by 10% is 22. No relicUpdate call is made, so the costume flag counts as soon
		// as it is stored.
		Assert.Equal("22", stats.getPlayerStateSkillDamageState("skillFire").getNumToString());
		// The ice skill stays at 20, so the bonus applies to one skill only.
		Assert.Equal("20", stats.getPlayerStateSkillDamageState("skillIce").getNumToString());
	}
}
