using System;
using System.IO;
using DMSimpleJSON;
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;

public class DataTests : FreshData
{
	[Fact]
	public void NewPlayerDataThenSavedChangeIsBackAfterRestart() {
		JSONNode user = CDTables.instance.GetData("tables/user");
		Assert.Equal("", user["id"].Value);
		Assert.Equal(0, user["cash"].AsInt);
		Assert.Equal(30, CDTables.instance.GetData("stageDataArray/stageDataArray").Count);

		CDTables.instance.SetData("tables/user/cash", "123");
		fileMgr.instance.fileSave();
		CDTables.instance.SetData("tables/user/cash", "7");
		Engine.Reset();

		Assert.Equal(123, CDTables.instance.GetData("tables/user/cash").AsInt);
		Assert.Equal(1, CDTables.instance.GetData("tables/user/player/weaponLv").AsInt);
	}

	[Fact]
	public void JsonPlaymakerDbKeysAreLiveJsKeysLastUntilRemoved() {
		Fsm fsm = new Fsm();
		JsonPlaymaker.GetJsonFromKey("/DB/tables/user/player/weaponLv", fsm).AsInt = 4;
		Assert.Equal(4, CDTables.instance.GetData("tables/user/player/weaponLv").AsInt);
		Assert.Null((object)JsonPlaymaker.GetJsonFromKey("/DB/tables/user/none", fsm));
		Assert.Equal("athlete", JsonPlaymaker.GetStringFromKey("athlete", fsm));

		JsonPlaymaker.SetStringFromKey(fsm, "/JS/card/lv", "3");
		Assert.Equal("3", JsonPlaymaker.GetStringFromKey("/JS/card/lv", fsm));
		JsonPlaymaker.jsonList.Remove(fsm);
		Assert.Null((object)JsonPlaymaker.GetJsonFromKey("/JS/card/lv", fsm));
	}
}
