// Stand-in for the Google Mobile Ads Unity plugin (AdMob), interstitials: an ad loads at once
// (OnAdLoaded on the next frame) and, shown, is closed by the player (OnAdClosed on the next frame).
using System;

namespace GoogleMobileAds.Api
{
	public class AdFailedToLoadEventArgs : EventArgs
	{
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class InterstitialAd
	{
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdClosed;

		private string _adUnitId;
		private bool _loaded;
		private bool _destroyed;

		public InterstitialAd(string adUnitId)
		{
			_adUnitId = adUnitId;
		}

		public void LoadAd(AdRequest request)
		{
			Stubs.Later.Run(() => {
				if (_destroyed) return;
				_loaded = true;
				if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
			});
		}

		public bool IsLoaded()
		{
			return _loaded;
		}

		public void Show()
		{
			if (!_loaded || _destroyed) return;
			_loaded = false;
			Stubs.Later.Run(() => {
				if (!_destroyed && OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
			});
		}

		public void Destroy()
		{
			_destroyed = true;
			_loaded = false;
		}
	}
}
