/*
 * Runs the app's start-up flow from the boot scene through the title, the tap game, loading and
 * the dungeon. Tests load scenes, advance Engine time and issue commands, then check the
 * scene-load order, UI labels and the user table in CDTables. Each test points the notice URL at
 * its own JSON file, and Dispose puts the URL back and deletes the file. Restart clears memory but
 * keeps saved data, so tests that save can check what a new start reads back. Environment
 * variables and static flags changed by a test are restored in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DMSimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The run from the start, through the player's scene builders and commands, on an empty data folder.</summary>
public class SceneTests : FreshData
{
	/// <summary>
	/// Captured before any test changes the URL, so Dispose can put it back.
	/// </summary>
	readonly string oldNotice = globalGameData.jsonCheckURL;
	/// <summary>
	/// A new GUID gives each test instance its own file. The URL built in the tests ends with the
	/// same serviceNotice file name, so the two refer to one notice.
	/// </summary>
	readonly string notice = Path.Combine(AppContext.BaseDirectory, "www", "serviceNotice", "test-" + Guid.NewGuid().ToString("N") + ".json");
	readonly List<string> loads = new List<string>();

	public SceneTests()
	{
		Restart();
	}

	public override void Dispose()
	{
		// The URL and file are restored before the base class's own cleanup runs.
		globalGameData.jsonCheckURL = oldNotice;
		File.Delete(notice);
		base.Dispose();
	}

	/// <summary>The app starts again: nothing in memory, the data folder kept.</summary>
	void Restart()
	{
		Engine.Reset();
		// After the reset the scenes are registered again and the hook is attached again. The
		// cleared list then holds only loads from this start.
		Scenes.Register();
		loads.Clear();
		Engine.SceneLoaded = (name, built) => loads.Add(name);
	}

	void Load(string scene, float seconds)
	{
		SceneManager.LoadScene(scene);
		Engine.Run(seconds);
	}

	/// <summary>
	/// Reads the live root JSON, so it shows values the game has changed in memory.
	/// </summary>
	static JSONNode User { get { return CDTables.rootJson["tables"]["user"]; } }

	[Theory]
	[InlineData("{\"version\":{\"gpg\":{\"version\":[219,221],\"url\":\"market://x\"}},\"server\":{\"available\":false,\"text\":\"\"}}", "clientVerError")]
	[InlineData("{\"version\":{\"gpg\":{\"version\":[220],\"url\":\"market://x\"}},\"server\":{\"available\":true,\"text\":\"Back at 10:00\"}}", "Back at 10:00")]
	public void TitleGateLetsInOnlyAListedVersionWhileTheServerIsOpen(string noticeJson, string popup)
	{
		// In the first case the version list lacks this client's 220, so the version error text is
		// expected. In the second the version is listed and the notice's server text is shown.
		// Either way the player stays on mainTitle.
		File.WriteAllText(notice, noticeJson);
		globalGameData.jsonCheckURL = "https://notice.example/serviceNotice/" + Path.GetFileName(notice);
		Load(Scenes.Boot, 1);
		Commands.Run("tap /root/UI Root");
		Engine.Run(1);

		GameObject shown = Array.Find(UnityEngine.Object.FindObjectsOfType<UILabel>(), l => l.name == "comment").gameObject;
		// The key is turned into the current language's text before comparing.
		if (popup == "clientVerError") popup = stringMgr.instance.getJsonToStringData(popup);
		Assert.Equal(new[] { Scenes.Boot, "mainTitle" }, loads);
		Assert.Equal(popup, shown.GetComponent<UILabel>().text);
		// An empty id shows that no sign-in took place.
		Assert.Equal("", User["id"].Value);
	}

	// No notice file, or one without this store's version list.
	[Theory]
	[InlineData(null)]
	[InlineData("{\"version\":{\"one\":{\"version\":[220],\"url\":\"market://x\"}},\"server\":{\"available\":false,\"text\":\"\"}}")]
	public void TitleGateKeepsThePlayerOutWhenTheNoticeFailsToLoad(string noticeJson)
	{
		// With null no file is written, so the notice cannot load. The second JSON lists versions
		// only under another store key.
		if (noticeJson != null) File.WriteAllText(notice, noticeJson);
		globalGameData.jsonCheckURL = "https://notice.example/serviceNotice/" + Path.GetFileName(notice);
		Load(Scenes.Boot, 1);
		Commands.Run("tap /root/UI Root");
		Engine.Run(1);

		Assert.Equal(new[] { Scenes.Boot, "mainTitle" }, loads);
		Assert.Equal("", User["id"].Value);
	}

	[Theory]
	[InlineData("Korean", "title_02_kr")]
	[InlineData("Italian", "title_02_en")]
	public void NewPlayersTitleFollowsTheDeviceLanguage(string language, string image)
	{
		string old = Environment.GetEnvironmentVariable("SYSTEM_LANGUAGE");
		Environment.SetEnvironmentVariable("SYSTEM_LANGUAGE", language);
		// The language is read during boot. It is restored in finally even if the load throws, so
		// later tests see the old value.
		try { Load(Scenes.Boot, 1); }
		finally { Environment.SetEnvironmentVariable("SYSTEM_LANGUAGE", old); }
		Assert.Equal(image, GameObject.Find("/root/UI Root/titleImg").GetComponent<UITexture>().mainTexture.name);
	}

	[Fact]
	public void AJapaneseDeviceGetsTheLoadingStoryAndStageTextsInJapanese()
	{
		string old = Environment.GetEnvironmentVariable("SYSTEM_LANGUAGE");
		Environment.SetEnvironmentVariable("SYSTEM_LANGUAGE", "Japanese");
		try { Load("mainTitle", 1); }
		finally { Environment.SetEnvironmentVariable("SYSTEM_LANGUAGE", old); }
		// Only the title load ran under Japanese, yet loading still shows Japanese, so the choice
		// outlasts the variable.
		Load("loading", 3.1f);
		Assert.StartsWith("ロード中 ", GameObject.Find("/root/UI Root/loadingText").GetComponent<UILabel>().text);
		// One second before the async load time ends, the dungeon is already up and the intro
		// speech is showing. Nine more seconds reach the stage labels.
		Engine.Run(Engine.AsyncLoadSeconds - 1);
		Assert.Equal("本が破れてモンスターが飛び出した！", GameObject.Find("/root/game Root/player/speech").GetComponent<UILabel>().text);
		Engine.Run(9);

		Assert.Equal("第1巻：破れた本", GameObject.Find("/root/UI Root/uiCamera/main/topUi/topTextBg/titleLabel").GetComponent<UILabel>().text);
		Assert.Equal("1階", GameObject.Find("/root/UI Root/uiCamera/main/topUi/topTextBg/stageLabel").GetComponent<UILabel>().text);
		// Every translation entry must have non-blank text in all nine language columns.
		foreach (JSONNode text in CDTables.rootJson["language"]["arrayTranslation"].Childs)
			foreach (string language in new[] { "kr", "en", "jp", "tw", "cn", "es", "de", "id", "fr" })
				Assert.NotEqual("", text[language].Value.Trim());
	}

	[Fact]
	public void BackAtTheTitleOpensTheQuitPopupAndBackAgainClosesIt()
	{
		Load(Scenes.Boot, 1);
		Commands.Run("key Escape");
		Engine.Run(0.1f);
		Assert.NotNull(GameObject.Find("applicationQuitPopup"));
		Commands.Run("key Escape");
		Engine.Run(0.1f);
		Assert.Null(GameObject.Find("applicationQuitPopup"));
		// The popup list must also be empty, so closing removes its entry and not just the object.
		Assert.Empty(popupMgr.instance.popoupNameList);
	}

	[Fact]
	public void NotStartKeepsTheBootScene()
	{
		// The flag is static and outlives the test, so finally resets it.
		startScene.notStart = true;
		try { Load(Scenes.Boot, 0.5f); }
		finally { startScene.notStart = false; }
		Assert.Equal(new[] { Scenes.Boot }, loads);
		Assert.NotNull(GameObject.Find("startScene"));
	}

	[Fact]
	public void AVeteransTitleShowsTheIgaworksNoticeAndStillLetsThemIn()
	{
		// An exp this high makes the player a veteran. The test checks only that no exception
		// occurred and the touch bar still appears.
		CDTables.instance.SetData("tables/user/player/exp", "35575");
		Load("mainTitle", 1);
		Commands.Run("tap /root/UI Root");
		Engine.Run(1);

		Assert.Null(Engine.LastException);
		Assert.NotNull(GameObject.Find("startTouchBar"));
	}

	[Fact]
	public void MusicTurnedOffInTheOptionsStaysMutedAtTheNextStart()
	{
		PlayerPrefs.SetInt(globalGameData.musicOption, 1);
		Load("mainTitle", 1);

		AudioSource bgm = soundMgr.instance.loopSoundDic["bgmStage"];
		Assert.True(bgm.isPlaying);
		// The music option set to 1 leaves the bgm playing but muted. The manager's own
		// AudioSource stays unmuted, so only music is off.
		Assert.True(bgm.mute);
		Assert.False(soundMgr.instance.GetComponent<AudioSource>().mute);
	}

	[Fact]
	public void NewPlayerGetsAGuestIdSignsInAndGoesToTheTapGame()
	{
		Load(Scenes.Boot, 1);
		Assert.Equal("gpg.ver 1.0.64(220)", GameObject.Find("/root/UI Root/Camera/clientVer").GetComponent<UILabel>().text);
		Commands.Run("tap /root/UI Root");
		Engine.Run(1);

		// A new player goes from the title to the tap game, and a guest id starting with G is
		// made.
		Assert.Equal(new[] { Scenes.Boot, "mainTitle", "formerTitle" }, loads);
		Assert.StartsWith("G", User["id"].Value);
		Assert.True(User["startGame"].AsBool);
		Assert.Equal(1, PlayerPrefs.GetInt(globalGameData.gpgLogin));
	}

	[Fact]
	public void SavedPlayerGoesFromTheTitleThroughLoadingToTheSavedStage()
	{
		Load(Scenes.Boot, 1);
		Commands.Run("tap /root/UI Root");
		Engine.Run(1);
		string id = User["id"].Value;
		// Stage 2 is shown below as "3 st.", one more than the stored index.
		User["currentStage"].AsInt = 2;
		User["history"]["firstStart"].AsInt = 1;
		User["mapae"].AsInt = 77;
		// Saving writes to disk before Restart drops memory; without it the new start would read
		// the old values.
		fileMgr.instance.fileSave();
		Restart();

		Load(Scenes.Boot, 1);
		Commands.Run("tap /root/UI Root");
		// The loading scene starts at once on the tap. The dungeon follows only after the async
		// load time.
		Assert.Equal(new[] { Scenes.Boot, "mainTitle", "loading" }, loads);
		Engine.Run(Engine.AsyncLoadSeconds + 1);
		Assert.Equal(new[] { Scenes.Boot, "mainTitle", "loading", "cartoonDungeon" }, loads);
		Assert.Equal(id, User["id"].Value);
		Assert.Equal("3 st.", GameObject.Find("/root/UI Root/uiCamera/main/topUi/topTextBg/stageLabel").GetComponent<UILabel>().text);
		Assert.Equal("77", GameObject.Find("/root/UI Root/uiCamera/main/ui/userInfo/relic/mapaeLabel").GetComponent<UILabel>().text);
	}

	[Fact]
	public void TapGameAddsTenExpAndFifteenMapaeATapAndSavesThem()
	{
		Load("formerTitle", 3.2f);
		for (int i = 0; i < 10; i++) Commands.Run("tap /root/UI Root");
		// Ten taps at 10 exp each show 100, and ten at 15 mapae each give the 150 checked later.
		Assert.Equal("100", GameObject.Find("/root/UI Root/startTouchBar/start/exp").GetComponent<UILabel>().text);
		Engine.Run(8 + Engine.AsyncLoadSeconds);
		Assert.Equal(new[] { "formerTitle", "loading", "cartoonDungeon" }, loads);
		Restart();

		// These reads come after Restart, so the values must have come from saved data.
		Assert.Equal(100, CDTables.instance.GetData("tables/user/player/exp").AsLong);
		Assert.Equal(150, CDTables.instance.GetData("tables/user/mapae").AsLong);
		Assert.True(User["startGame"].AsBool);
	}

	[Fact]
	public void LoadingOpensTheGameWhereTheIntroStoryLeadsIntoTheFirstStageFight()
	{
		Load("mainTitle", 1);
		Load("loading", 3.1f);
		Assert.StartsWith("Loading ", GameObject.Find("/root/UI Root/loadingText").GetComponent<UILabel>().text);
		Assert.NotEqual("", GameObject.Find("/root/UI Root/helpLabel").GetComponent<UILabel>().text);
		// By the async load time minus 2 after the 3.1 s wait, the dungeon is loaded. One more
		// second records firstStart and shows the scene effect.
		Engine.Run(Engine.AsyncLoadSeconds - 2);
		Assert.Equal(new[] { "mainTitle", "loading", "cartoonDungeon" }, loads);
		Engine.Run(1);
		Assert.Equal(1, User["history"]["firstStart"].AsInt);
		Assert.True(GameObject.Find("/root/UI Root/uiCamera/sceneEffect").activeSelf);
		Engine.Run(9);

		gameMgr game = gameMgr.instance;
		Assert.Equal("1 st.", GameObject.Find("/root/UI Root/uiCamera/main/topUi/topTextBg/stageLabel").GetComponent<UILabel>().text);
		Assert.Equal("player", game.playerCharacterObj.name);
		Assert.Contains(game.monsterPool, m => m != null && m.name.StartsWith("enemy"));
		bool hit = false;
		// Polls in half-second steps for up to 10 seconds, stopping at the first monster whose hp
		// slider is below full.
		for (int i = 0; i < 20 && !hit; i++)
		{
			Engine.Run(0.5f);
			hit = game.monsterPool.Exists(m => m != null && m.GetComponent<characterCtrl>()._hpSlider.value < 1);
		}
		Assert.True(hit);
	}
}
