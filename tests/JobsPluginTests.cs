/*
 * Checks the ad paths from the running game's speed boost, which from level 79 waits on a notice
 * popup's OK, and from MadVideoAds, MadUnityAds and DsAdmob called directly on fresh data.
 * AdmobTests sets the static InterstitialAd.noFill and request counter, and its Dispose clears
 * noFill so that later tests get fills.
 */
using UnityEngine;
using Xunit;

/// <summary>The ads as the running game reaches them through cfMgr.</summary>
public class JobsPluginTests : InTheGame
{
	[Fact]
	public void FromLevel79TheSpeedBoostComesAfterAVideo()
	{
		User["player"]["lv"].AsInt = 79;
		Commands.Run("fsm startSpeedGame");
		// The speed is still 1 until the popup is confirmed.
		Assert.Equal(1, gameMgr.instance.gameSpeed);

		Commands.Run("click noticePopup okBtn");
		Engine.Run(0.5f);

		Assert.Equal(2, gameMgr.instance.gameSpeed);
		Assert.Equal(1f, Time.timeScale);
	}
}

public class VideoAdsTests : FreshData
{
	[Fact]
	public void AVideoAskedForBeforeOneIsReadyReportsNoReward()
	{
		bool? rewarded = null;
		MadVideoAds.instance.initAds(null, "player", ok => { });
		MadVideoAds.instance.showAds(ok => rewarded = ok);
		// The callback has already run with false before showAds returns.
		Assert.False(rewarded);
	}

	[Fact]
	public void UnityAdsInitialisedEarlierAreReadyForASecondInstance()
	{
		// The first instance's init lets the second report ready within 1.5 s.
		new GameObject("first").AddComponent<MadUnityAds>().init("game", "player", "zone", ok => { });
		bool? ready = null;
		MadUnityAds second = new GameObject("second").AddComponent<MadUnityAds>();
		second.init("game", "player", "zone", ok => ready = ok);
		Engine.Run(1.5f);
		Assert.True(ready);
		Assert.True(second.isReady());
	}
}

public class AdmobTests : FreshData
{
	public override void Dispose()
	{
		GoogleMobileAds.Api.InterstitialAd.noFill = false;
		base.Dispose();
	}

	[Fact]
	public void AnInterstitialThatFailsToLoadIsAskedForAgainLaterNotEveryFrame()
	{
		GoogleMobileAds.Api.InterstitialAd.noFill = true;
		GoogleMobileAds.Api.InterstitialAd.requests = 0;
		DsAdmob.instance.initInterstitial("unit");
		// Over 10 s the failed load is requested only once, and with fills back the 25 s that
		// follow reach a later request that loads.
		Engine.Run(10f);
		Assert.Equal(1, GoogleMobileAds.Api.InterstitialAd.requests);

		GoogleMobileAds.Api.InterstitialAd.noFill = false;
		Engine.Run(25f);
		Assert.True(DsAdmob.instance.isInterstitialLoaded());
	}
}
