/*
 * Unity Ads provider for MadVideoAds. With no game id or on an unsupported platform, init leaves
 * it unavailable, so show reports false at once. Otherwise it initializes the SDK if needed and
 * starts two coroutines. checkInitialize polls every frame until the SDK is initialized.
 * checkReady waits for availability, then polls once a second and calls _onReady only when
 * readiness changes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Advertisements;

public class MadUnityAds : MadVideoAdsInterface
{
	private bool _enableTestMode = false;

	private bool _available = false;
	private bool _ready = false;

	private string _zoneId;

	public override void LoadAds()
	{
		
	}

	public override void init (string gameId, string userId, string zoneId, OnReady readyDelegate)
	{
		_onReady = readyDelegate;
		if (string.IsNullOrEmpty (gameId)) {
			_available = false;
			return;
		}
		if (!UnityEngine.Advertisements.Advertisement.isSupported) {
			_available = false;
			return;
		}

		// An already initialized SDK is marked available directly, so checkInitialize is not
		// needed.
		if (UnityEngine.Advertisements.Advertisement.isInitialized) {
			_available = true;
			_zoneId = zoneId;
			StartCoroutine(checkReady());
			return;
		}

		_zoneId = zoneId;
		UnityEngine.Advertisements.Advertisement.Initialize(gameId , _enableTestMode);

		StartCoroutine(checkInitialize());
		StartCoroutine(checkReady());
    }

	IEnumerator checkInitialize()
	{
		while(true){

			if(_available){
				yield break;
			}

			_available = Advertisement.isInitialized;

			yield return null;
		}
	}

	IEnumerator checkReady()
	{
		while (true) {

			if (!_available) {
				yield return null;
				continue;
			}

			// Example: _ready false and IsReady true gives one callback with true; later polls
			// stay silent until IsReady turns false.
			if (_ready != Advertisement.IsReady ()) {
				_ready = Advertisement.IsReady ();
				if (_onReady != null) {
					_onReady (_ready);
				}
			}
			
			yield return new WaitForSeconds(1f);
		}
	}

	public override bool isReady ()
	{
		return _ready;
	}
	
	public override void show (OnShowResult resultDelegate)
	{
		if (!_available) {
			if (resultDelegate != null) {
				resultDelegate(false);
			}
			return;
		}
		
		_onShowResult = resultDelegate;

		var options = new ShowOptions();
		options.resultCallback = onShowResult;
		Advertisement.Show(_zoneId, options);
		
	}

	// 광고 실행 콜백.
	void onShowResult (ShowResult result) {
		bool rewardOk = false;
		
		switch(result)
		{
		case ShowResult.Finished :
			rewardOk = true;
			break;
		case ShowResult.Skipped :
			rewardOk = false;
			break;
		case ShowResult.Failed :
			rewardOk = false;
			break;
		}

		if (_onShowResult != null) {
			_onShowResult(rewardOk);
			_onShowResult = null;
			// Readiness is re-read at once after a show rather than waiting for the next
			// one-second poll.
			_ready = Advertisement.IsReady();
			if (_onReady != null) {
				_onReady(_ready);
			}
		}
	}
}
