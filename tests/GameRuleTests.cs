using UnityEngine;
using Xunit;

// gameMgr's rules on the player's data: what a payment takes, what a saint buff gives, which
// event step is played, what a package dungeon result shows.
public class GameRuleTests : GameMgrAsleep
{
	static string user(string key) { return CDTables.instance.GetData("tables/user/" + key).Value; }

	[Fact]
	public void PaymentTakesTheCostAndRefusesAShortBalance() {
		CDTables.instance.SetData("tables/user/gold", "1000");
		CDTables.instance.SetData("tables/user/cash", "150");
		CDTables.instance.SetData("tables/user/soulStone", "40");

		Assert.True(gm.payment(globalGameData.payType.gold, 0, "300"));
		Assert.Equal("700", user("gold"));
		Assert.False(gm.payment(globalGameData.payType.gold, 0, "5000"));
		Assert.Equal("700", user("gold"));
		Assert.True(gm.payment(globalGameData.payType.gold, 0, "700"));
		Assert.Equal("0", user("gold"));

		Assert.True(gm.payment(globalGameData.payType.cash, 100, string.Empty));
		Assert.False(gm.payment(globalGameData.payType.cash, 100, string.Empty));
		Assert.Equal("50", user("cash"));

		Assert.True(gm.payment(globalGameData.payType.soulStone, 30, string.Empty));
		Assert.False(gm.payment(globalGameData.payType.soulStone, 30, string.Empty));
		Assert.Equal("10", user("soulStone"));
	}

	[Fact]
	public void TheDriftingSaintBuffRaisesHpByItsPercent() {
		GameObject fellow = new GameObject("fellow");
		characterCtrl ctrl = fellow.AddComponent<characterCtrl>();
		ctrl._shadowEffectTransform = fellow.transform;
		ctrl._hp = new numUnitAlphabet("1000");
		ctrl._totalHp = new numUnitAlphabet("1000");
		gm.playerPool.Add(fellow);

		// The saintDrifting row gives 20%, times the relic factor 1.
		gm.setSaintBuff(gameMgr.ESAINTBUFF.drifting);

		Assert.Equal("1200", ctrl._hp.getNumToString());
		Assert.Equal("1200", ctrl._totalHp.getNumToString());

		// Applied again for a fighter that joins, it leaves a buffed one as it is.
		gm.setSaintBuff(gameMgr.ESAINTBUFF.drifting);
		Assert.Equal("1200", ctrl._totalHp.getNumToString());

		// When the buff ends, a wounded fighter keeps its ratio of the maximum from before, and
		// the next drifting saint raises that maximum again, not the raised one.
		ctrl._hp = new numUnitAlphabet("600");
		gm.setSaintBuff(gameMgr.ESAINTBUFF.none);
		Assert.Equal("500", ctrl._hp.getNumToString());
		Assert.Equal("1000", ctrl._totalHp.getNumToString());
		gm.setSaintBuff(gameMgr.ESAINTBUFF.drifting);
		Assert.Equal("1200", ctrl._totalHp.getNumToString());
	}

	[Fact]
	public void AStoredEventStepOfOneIsPlayedAsTwo() {
		CDTables.instance.SetData("tables/user/eventInfo/eventStep", "1");

		eventMgr events = new GameObject("eventMgr").AddComponent<eventMgr>();

		Assert.Equal(2, (int)events.currentEventStep);
		Assert.Equal("2", user("eventInfo/eventStep"));
	}

	[Fact]
	public void APackageDungeonResultShowsARelicKindInOneSlot() {
		GameObject popup = new GameObject("packageDungeonResultPopup") { isPlaceholder = true };
		CDTables.instance.SetData("tables/user/relic/0/lv", "1");
		dungeonManager.instance.takeRelicList.AddRange(new[] { 0, 0 });

		Commands.Run("fsm packageDungeonResultPopup");

		Transform pay = popup.transform.Find("panel/middleBg/pay");
		Assert.True(pay.Find("0").gameObject.activeSelf);
		Assert.False(pay.Find("1").gameObject.activeSelf);
	}

	// A gold spend borrows from the group above (the top one or not); one more than the balance is refused.
	[Theory]
	[InlineData("2000500", "1.0B", "1.9C", "001999500")]
	[InlineData("688161019", "131.0A", "688.1C", "688160888")]
	[InlineData("942", "1.0C", "", "942")]
	[InlineData("", "1.0A", "", "0")]
	public void GoldSpendBorrowsFromTheGroupAboveAndRefusesMoreThanTheBalance(string balance, string price, string shown, string saved) {
		goldManager gold = new GameObject("goldManager").AddComponent<goldManager>();
		gold.setDBLoadGold(balance);

		Assert.Equal(shown, gold.goldMinus(price));
		Assert.Equal(saved, gold.getDBSaveGold());
	}

	[Fact]
	public void GoldPastUnitZIsShownWithTwoLetters() {
		goldManager gold = new GameObject("goldManager").AddComponent<goldManager>();
		gold.setDBLoadGold("1" + new string('0', 78));

		Assert.Equal("1.0AA", gold.getUserGoldStr());
	}

	[Fact]
	public void GoldAddedToAnEmptyBalanceStartsItsFirstGroup() {
		goldManager gold = new GameObject("goldManager").AddComponent<goldManager>();
		gold.setDBLoadGold("");

		Assert.Equal("5.0A", gold.goldPlus("5.0A"));
		Assert.Equal("005", gold.getDBSaveGold());
	}
}
