// Stand-in for the Google Mobile Ads Unity plugin (AdMob), interstitials: an ad loads at once
// (OnAdLoaded on the next frame) and, shown, is closed by the player (OnAdClosed on the next frame);
// while a test sets noFill, every load fails instead (OnAdFailedToLoad on the next frame).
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

		/// <summary> Test hook (no SDK API): while set, loads fail, as with no network or no ad fill. </summary>
		public static bool noFill;
		/// <summary> Test hook: the ad requests made since the last reset. </summary>
		public static int requests;

		public InterstitialAd(string adUnitId)
		{
			_adUnitId = adUnitId;
		}

		public void LoadAd(AdRequest request)
		{
			requests++;
			Stubs.Later.Run(() => {
				if (_destroyed) return;
				if (noFill)
				{
					if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs());
					return;
				}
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
