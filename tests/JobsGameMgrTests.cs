using System;
using DMSimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>gameMgr's jobs (gameMgr.cs … gameMgr.5.cs) in the game scene the player builds, past the intro story.</summary>
public class JobsGameMgrTests : FreshData
{
	const string Ui = "/root/UI Root/uiCamera/main/";

	static JSONNode User { get { return CDTables.rootJson["tables"]["user"]; } }

	static string Text(string path) { return GameObject.Find(path.StartsWith("/") ? path : Ui + path).GetComponent<UILabel>().text; }

	static string Popup(string name) { return GameObject.Find(name + "(Clone)").transform.Find("comment").GetComponent<UILabel>().text; }

	static bool Shown(string path) { GameObject go = GameObject.Find(Ui + path); return go != null && go.activeInHierarchy; }

	/// <summary>The title loads the tables (and, with an account, gets a guest id), the save is set up, then the game scene opens.</summary>
	static gameMgr Game(Action<JSONNode> save = null, bool account = false)
	{
		Scenes.Register();
		SceneManager.LoadScene("mainTitle");
		Engine.Run(1);
		if (account)
		{
			CDnetworkMgr.instance.requestGetGuestID();
			Engine.Run(0.5f);
		}
		User["history"]["firstStart"].AsInt = 1;
		if (save != null) save(User);
		SceneManager.LoadScene("cartoonDungeon");
		Engine.Run(1);
		return gameMgr.instance;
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
	}

	// J4
	[Fact]
	public void TheWelcomeMailIsPaidAndShown()
	{
		Game(account: true);
		Engine.Run(3);

		Assert.Equal("50", Text("ui/userInfo/cash/cashLabel"));
		Assert.Equal("Welcome! A gift for your start.", Popup("mailPopup"));
	}

	// J5
	[Fact]
	public void TheShopShowsStorePricesAndABoughtPackageAsSoldOut()
	{
		Game(u => u["iapBuy"]["package1"].AsInt = 1);

		Assert.Equal("60 gems", Text("ui/shopPanel/shopScroll/shop8/title"));
		Assert.Equal(globalGameData.payStr + "\u20a95,000", Text("ui/shopPanel/shopScroll/shop8/btn/value"));
		Assert.Equal("Package 1", Text("ui/shopPanel/shopScroll/shop5/title"));
		Assert.True(Shown("ui/shopPanel/shopScroll/shop5/soltBtn"));
		Assert.False(Shown("ui/shopPanel/shopScroll/shop6/soltBtn"));
	}
}
