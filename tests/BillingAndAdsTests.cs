using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class BillingAndAdsTests
{
	[Fact]
	public void ProductsLoadWithTheirPricesAndAPurchaseComesBackUnpaid()
	{
		Engine.Reset();
		bool? loaded = null, bought = null;
		IAPMgr.instance.initProductList(ok => loaded = ok);
		Engine.Run(0.1f);

		Assert.True(loaded);
		Assert.Equal(14, MadIAP.instance.getProductIdList().Length);
		ProductMetadata cash1 = IAPMgr.instance.getIAPProductMetadata("cash1");
		Assert.Equal("\u20a95,000", cash1.localizedPriceString);
		Assert.Equal("60 Cash", cash1.localizedTitle);

		IAPMgr.instance.clickBuyIAP("cash1", ok => bought = ok);
		Engine.Run(0.1f);
		Assert.False(bought);
		Assert.True(IAPMgr.instance.iapPause);
	}

	[Fact]
	public void ARewardedVideoIsWatchedToTheEnd()
	{
		Engine.Reset();
		bool ready = false;
		bool? rewarded = null;
		MadVideoAds.instance.initAds(null, "player", ok => ready = ok);
		Engine.Run(1.5f);
		Assert.True(ready);

		MadVideoAds.instance.showAds(ok => rewarded = ok);
		Engine.Run(0.1f);
		Assert.True(rewarded);
	}

	[Fact]
	public void AVideoAskedForBeforeOneIsReadyReportsNoReward()
	{
		Engine.Reset();
		bool? rewarded = null;
		MadVideoAds.instance.initAds(null, "player", ok => { });
		MadVideoAds.instance.showAds(ok => rewarded = ok);
		Assert.False(rewarded);
	}

	[Fact]
	public void AnInterstitialShownReportsItsClose()
	{
		Engine.Reset();
		bool closed = false;
		DsAdmob.instance.initInterstitial("unit");
		DsAdmob.instance.showInterstitialAd(() => closed = true);
		Engine.Run(0.2f);
		Assert.True(closed);
	}
}
