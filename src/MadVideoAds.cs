/*
 * Singleton that puts an MVS provider and a Unity Ads provider behind one ready flag and one show
 * call. The first access creates both providers. initAds keeps Unity Ads only when an app id is
 * given, initializes each kept provider with its own ready callback, and destroys the rest. A
 * coroutine ORs the two per-provider flags once a second and notifies the caller only when the
 * result changes. showAds prefers Unity Ads and falls back to MVS. Each show result is passed to
 * the caller once, and MVS is asked to load again if it was ready.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Mad;

public class MadVideoAds : MonoBehaviour {
	private enum VideoAds{
		UnityAds,
		MVS,
	}
	
	private Dictionary<VideoAds, MadVideoAdsInterface> _videoAds;
	
	private bool _ready;
	
	private MadVideoAdsInterface.OnReady _onReady;
	private MadVideoAdsInterface.OnShowResult _onResult;
	
	private string _userId;

	private bool _unityAdsReady;
	private bool _MVSReady;

	private string _unityAdsAppId = string.Empty;
	private string _unityAdsZoneId = string.Empty;

	private static MadVideoAds _instance = null;
	private static GameObject _container;
	
	public static MadVideoAds instance {
		get {
			bool isInit = false;
			if (_instance == null) {
				_instance = (MadVideoAds)FindObjectOfType (typeof(MadVideoAds));
				if (_instance != null) {
					_container = _instance.gameObject;
				}
				isInit = true;
			}
			if (_instance == null) {
				_container = new GameObject ("MadVideoAds");
				_instance = _container.AddComponent (typeof(MadVideoAds)) as MadVideoAds;
				isInit = true;
			}
			if (isInit) {
				DontDestroyOnLoad (_container);
				_instance.init ();
			}
			return _instance;
		}
	}

	private void init(){
		_videoAds = new Dictionary<VideoAds, MadVideoAdsInterface> ();

		MadVideoAdsInterface mvsvideo = MadMVS.create();
		if (mvsvideo != null) {
			_videoAds.Add (VideoAds.MVS, mvsvideo);
		}
		
		// Unity Ads lives on this singleton's container, whereas MadMVS.create builds its own
		// persistent GameObject.
		MadVideoAdsInterface videoAds = _container.AddComponent (typeof(MadUnityAds)) as MadVideoAdsInterface;
		if (videoAds != null) {
			_videoAds.Add (VideoAds.UnityAds, videoAds);
		}

		StartCoroutine (checkReady());
	}

	private void initVideoAds(){
		// Removal is deferred to a second loop because changing a Dictionary during foreach throws
		// InvalidOperationException.
		List<VideoAds> unusedAds = new List<VideoAds>();
		foreach (KeyValuePair<VideoAds, MadVideoAdsInterface> vap in _videoAds) {
			if(!checkUseVideoAds(vap.Key)){
				unusedAds.Add(vap.Key);
				continue;
			}
			switch (vap.Key) {
			case VideoAds.UnityAds:
				initUnityAds(_userId, vap.Value);
				break;
			case VideoAds.MVS:
				initMVS(_userId, vap.Value);
				break;
			}
		}

		foreach (VideoAds key in unusedAds) {
			MadVideoAdsInterface value = _videoAds[key];
			Destroy (value);
			_videoAds.Remove(key);
		}
	}

	/// <summary>
	/// MVS is always used. Unity Ads is used only when _unityAdsAppId is non-empty, so a null or
	/// empty id removes it.
	/// </summary>
	private bool checkUseVideoAds(VideoAds kind){
		bool useVideoAds = false;
		switch (kind) {
		case VideoAds.UnityAds:
			if (string.IsNullOrEmpty (_unityAdsAppId)) {
				useVideoAds = false;
			}else{
				useVideoAds = true;
			}
			break;
		case VideoAds.MVS:
			useVideoAds = true;
			break;
		}
		return useVideoAds;
	}

	IEnumerator checkReady(){
		while (true) {
			// Example: Unity Ads false and MVS turning true gives currentReady true against a
			// stored false, so _onReady(true) fires once. Later ticks stay silent until both flags
			// are false.
			bool currentReady = _unityAdsReady || _MVSReady;
			if(_ready != currentReady){
				_ready = currentReady;
				if(_onReady != null){
					_onReady(_ready);
				}
			}
			yield return new WaitForSeconds(1f);
		}
	}

	private void showVideoAds(){
		// The per-provider flags are set only by callbacks registered in initVideoAds, so a flag
		// can be true only for a provider still in the dictionary.
		if (_unityAdsReady) {
			_videoAds[VideoAds.UnityAds].show (onShowResult);
		} else if (_MVSReady) {
			_videoAds[VideoAds.MVS].show (onShowResult);
		} else {
			onShowResult(false);
		}
	}

	#region UNITYADS

	private void initUnityAds(string userId, MadVideoAdsInterface videoAds){
		videoAds.init (_unityAdsAppId, userId, _unityAdsZoneId, onReadyUnityAds);
	}
	
	private void onReadyUnityAds(bool readyOk){
		_unityAdsReady = readyOk;
	}

	#endregion

	#region MVS

	private void initMVS(string userId, MadVideoAdsInterface videoAds){
		videoAds.init (string.Empty, userId, string.Empty, onReadyMVS);
	}

	private void onReadyMVS(bool readyOk){
		_MVSReady = readyOk;
	}

	#endregion

	#region API

	public void initAds(string userId, MadVideoAdsInterface.OnReady readyDelegate){
		_ready = false;
		_onReady = readyDelegate;
		_userId = userId;

		initVideoAds ();
	}

	/// <summary>
	/// The app id is stored before delegating, because initVideoAds reads it. The two-argument
	/// overload keeps whatever id was stored before, which starts out empty.
	/// </summary>
	public void initAds(string unityAdsAppId, string userId, MadVideoAdsInterface.OnReady readyDelegate){
		_unityAdsAppId = unityAdsAppId;
		initAds (userId, readyDelegate);
	}

	public bool isReady(){
		return _ready;
	}

	public void showAds(MadVideoAdsInterface.OnShowResult resultDelegate){
		// _ready is the polled value and can lag a provider's real state by up to a second.
		if (!_ready) {
			if(resultDelegate != null){
				resultDelegate(false);
			}
			return;
		}
		_onResult = resultDelegate;
		showVideoAds ();
	}

	private void onShowResult(bool rewardOk){
		// MVS is reloaded only if it was still flagged ready when the result arrived.
		if(_MVSReady){
			_videoAds[VideoAds.MVS].LoadAds ();
		}
		
		if (_onResult != null) {
			_onResult (rewardOk);
			_onResult = null;
		}
	}

	#endregion
}
