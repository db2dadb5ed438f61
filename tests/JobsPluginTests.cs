using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The ads and the notice as the running game reaches them through cfMgr.</summary>
public class JobsPluginTests : InTheGame
{
	[Fact]
	public void AWatchedVideoPaysTheConnectReward()
	{
		Commands.Run("click gameMgr connectRewardBtn");
		Engine.Run(0.5f);

		// connectReward row 0: 5 cash, then a 300 s wait for the next one.
		Assert.Equal(55, User["cash"].AsInt);
		Assert.Equal(1, User["history"]["cfViewCount"].AsInt);
		Assert.InRange(User["dayConnectCoolTime"].AsInt, 299, 300);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void FromLevel79TheSpeedBoostComesAfterAVideo()
	{
		User["player"]["lv"].AsInt = 79;
		Commands.Run("fsm startSpeedGame");
		Assert.Equal(1, gameMgr.instance.gameSpeed);

		Commands.Run("click noticePopup okBtn");
		Engine.Run(0.5f);

		Assert.Equal(2, gameMgr.instance.gameSpeed);
		Assert.Equal(1f, Time.timeScale);
	}
}

public class JobsNoticeTests : FreshData
{
	[Fact]
	public void AVeteransTitleShowsTheIgaworksNoticeAndStillLetsThemIn()
	{
		CDTables.instance.SetData("tables/user/player/exp", "35575");
		Scenes.Register();
		SceneManager.LoadScene("mainTitle");
		Engine.Run(1);
		Commands.Run("tap /root/UI Root");
		Engine.Run(1);

		Assert.Null(Engine.LastException);
		Assert.NotNull(GameObject.Find("startTouchBar"));
	}
}
