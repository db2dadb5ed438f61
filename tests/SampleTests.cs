/*
 * Drives the sample scenes. Each test loads a scene, advances the engine clock, then issues tap or
 * click commands or sends messages. It then checks which scenes were loaded, the text of popups
 * and the list of purchases not yet consumed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The plugin sample app (player argument "sample"), through the player's scene builders and commands.</summary>
public class SampleTests : FreshData
{
	/// <summary>
	/// Scene names in load order, filled by the hook set in the constructor.
	/// </summary>
	readonly List<string> loads = new List<string>();

	public SampleTests()
	{
		Scenes.Register();
		// The hook records every load, so tests can compare the exact sequence of scenes.
		Engine.SceneLoaded = (name, built) => loads.Add(name);
	}

	void Load(string scene, float seconds)
	{
		SceneManager.LoadScene(scene);
		// Advancing time lets the scene's start-up and timed steps finish before the test looks at
		// it.
		Engine.Run(seconds);
	}

	static Text Shown(string title, string part)
	{
		// Array.Find gives null when no popup has this title, so .gameObject throws and the test
		// fails there.
		GameObject popup = Array.Find(UnityEngine.Object.FindObjectsOfType<NotiPopup>(), p => p.transform.Find("title").GetComponent<Text>().text == title).gameObject;
		return popup.transform.Find(part).GetComponent<Text>();
	}

	[Fact]
	public void TheMenusIapButtonOpensTheIapSample()
	{
		Load("sample", 0.5f);
		Commands.Run("tap /Canvas/Panel/btnIAPSample");
		Assert.Equal(new[] { "sample", "iapsample" }, loads);
	}

	[Fact]
	public void TheVideoAdButtonShowsTheRewardOnceTheAdIsReady()
	{
		Load("DsPluginSample", 1.5f);
		Commands.Run("tap /Canvas/BottomPanel/Buttons/VideoAds");
		Engine.Run(0.5f);
		Assert.Equal("맛있는거 사드세요!", Shown("광고시청완료", "msg").text);
	}

	[Fact]
	public void TheChosenProductIsBoughtAndTheStoreAnswersUnpaid()
	{
		Load("iapsample", 0.5f);
		// Value 1 selects the dropdown's second option, whose caption is checked below.
		Commands.Run("click /Canvas/Panel/Dropdown:Dropdown set_value 1");
		Commands.Run("tap /Canvas/Panel/Button1");
		Engine.Run(0.5f);
		Assert.Equal("60 Cash - ₩5,000", GameObject.Find("/Canvas/Panel/Dropdown").GetComponent<Dropdown>().captionText);
		Assert.Equal("실패", Shown("결재결과", "msg").text);
	}

	[Fact]
	public void PurchasesLeftUnconsumedAreEachTriedEvenWhenOneFails()
	{
		Load("iapsample", 0.5f);
		// the billing library reports two purchases not yet consumed; the store consumes neither
		GameObject canvas = GameObject.Find("/Canvas");
		canvas.SendMessage("onNotiNotYetConsume", "item0");
		canvas.SendMessage("onNotiNotYetConsume", "item1");
		// Five seconds gives both consume attempts time to run. An empty list means each id was
		// dropped even though the store consumed neither.
		Engine.Run(5f);
		Assert.Empty(canvas.GetComponent<MadIAPSample>()._notYetConsumeIdList);
	}
}
