using System;
using System.IO;
using DMSimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>CDnetworkMgr's requests, posted through DsHttpsObject to the stand-in server and answered on a later frame.</summary>
public class NetworkTests : FreshData
{
	public override void Dispose() {
		gameMgr.instance = null;
		globalGameData.loadGusetID = false;
		base.Dispose();
	}

	static JSONNode user { get { return CDTables.instance.GetData("tables/user"); } }

	/// <summary>The title's first start: its tables are loaded and hold no id yet, so a guest id is asked for (mainTitleMgr.startGame).</summary>
	static string guestId() {
		Assert.Equal("", user["id"].Value);
		CDnetworkMgr.instance.requestGetGuestID();
		Engine.Run(0.5f);
		return user["id"].Value;
	}

	[Fact]
	public void AGuestIdIsStoredSavedAndLetsTheTitleGoOn() {
		string id = guestId();

		Assert.NotEqual("", id);
		Assert.NotEqual("", user["lastConnectTime"].Value);
		// Google Play signs in and links the account to the id; the title may move on.
		Assert.True(globalGameData.loadGusetID);
		Assert.Null(Engine.LastException);
		Engine.Reset();
		Assert.Equal(id, user["id"].Value);
	}

	[Fact]
	public void SavedUserDataComesBackFromTheServer() {
		guestId();
		user["cash"] = "123";
		CDnetworkMgr.instance.requsetSetUserData(false);
		Engine.Run(0.5f);
		user["cash"] = "7";

		CDnetworkMgr.instance.requsetGetUserData(false, false);
		Engine.Run(0.5f);

		Assert.Equal(123, user["cash"].AsInt);
		Assert.True(user["startGame"].AsBool);
		Assert.Null(Engine.LastException);
		Engine.Reset();
		Assert.Equal(123, user["cash"].AsInt);
	}

	[Fact]
	public void ACouponPaysOnceAndIsRefusedTheSecondTime() {
		guestId();
		// In the game: the UI under /root, gameMgr (asleep: only its pay and popup methods are
		// used) and the option popup with the code typed in, which couponInput reads.
		new GameObject("root").isPlaceholder = true;
		GameObject sleeping = new GameObject("gameMgr");
		sleeping.SetActive(false);
		gameMgr.instance = sleeping.AddComponent<gameMgr>();
		GameObject option = new GameObject("optionPopup");
		option.isPlaceholder = true;
		option.transform.Find("info/coupon/textInput/Input/Label").GetComponent<UILabel>().text = "WELCOME";

		Commands.Run("fsm couponInput");
		Engine.Run(0.5f);
		Assert.Equal(100, user["cash"].AsInt);
		Assert.Null(GameObject.Find("noticePopup(Clone)"));

		Commands.Run("fsm couponInput");
		Engine.Run(0.5f);
		Assert.Equal(100, user["cash"].AsInt);
		GameObject notice = GameObject.Find("noticePopup(Clone)");
		Assert.Equal(stringMgr.instance.getJsonToStringData("couponFail1"), notice.transform.Find("comment").GetComponent<UILabel>().text);
		Assert.Null(Engine.LastException);
		Engine.Reset();
		Assert.Equal(100, user["cash"].AsInt);
	}
}
