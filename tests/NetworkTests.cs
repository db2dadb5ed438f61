using DMSimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>CDnetworkMgr's requests, posted through DsHttpsObject to the stand-in server and answered on a later frame.</summary>
public class NetworkTests : FreshData
{
	public override void Dispose() {
		globalGameData.loadGusetID = false;
		base.Dispose();
	}

	static JSONNode user { get { return CDTables.instance.GetData("tables/user"); } }

	[Fact]
	public void SavedUserDataComesBackFromTheServer() {
		// The title's first start: its tables hold no id yet, so a guest id is asked for (mainTitleMgr.startGame).
		Assert.Equal("", user["id"].Value);
		CDnetworkMgr.instance.requestGetGuestID();
		Engine.Run(0.5f);
		user["cash"] = "123";
		user["relic"] = JSON.Parse("[1]");
		CDnetworkMgr.instance.requsetSetUserData(false);
		Engine.Run(0.5f);
		user["cash"] = "7";
		user["relic"].Add(new JSONData("2"));

		CDnetworkMgr.instance.requsetGetUserData(false, false);
		Engine.Run(0.5f);

		Assert.Equal(123, user["cash"].AsInt);
		// relic cubes (an array) are not taken from the server: the local ones stay
		Assert.Equal(2, user["relic"].Count);
		Assert.True(user["startGame"].AsBool);
		Assert.Null(Engine.LastException);
		Engine.Reset();
		Assert.Equal(123, user["cash"].AsInt);
	}
}

/// <summary>A coupon typed into the game's option popup, which couponInput reads and sends to the server.</summary>
public class CouponTests : InTheGame
{
	[Fact]
	public void ACouponPaysOnceAndIsRefusedTheSecondTime() {
		int cash = User["cash"].AsInt;
		Commands.Run("open optionPopup");
		Commands.Run("type optionPopup/info/coupon/textInput/Input/Label WELCOME");

		Commands.Run("fsm couponInput");
		Engine.Run(0.5f);
		Assert.Equal(cash + 100, User["cash"].AsInt);
		Assert.Null(GameObject.Find("noticePopup"));

		Commands.Run("fsm couponInput");
		Engine.Run(0.5f);
		Assert.Equal(cash + 100, User["cash"].AsInt);
		Assert.Equal(stringMgr.instance.getJsonToStringData("couponFail1"), Label("noticePopup/comment"));
		Assert.Null(Engine.LastException);
		Engine.Reset();
		Assert.Equal(cash + 100, CDTables.instance.GetData("tables/user/cash").AsInt);
	}
}
