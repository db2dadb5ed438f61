using UnityEngine;
using AssemblyCSharpMVpass;

public class MadMVS : MadVideoAdsInterface {

	private static string MVSDKApiKey = "MVSDK_API_KEY_PLACEHOLDER";

	private static string MVSDKAppIDForiOS = "11111"; // 테스트
	private static string MVSDKAppIDForAndroid = "MVSDK_APP_ID_ANDROID_PLACEHOLDER";
	private static string KRewardUnitIDForiOS = "11111"; // 광고ID 테스트
	private static string KRewardUnitIDForAndroid = "REWARD_UNIT_ID_ANDROID_PLACEHOLDER";

	private const string MVSDKApplicationIdForAndroid = "";
	
	private static int ADLoadFail_Max_Count = 5;
	
	private int _adLoadFailCnt = 0;
	private bool _enableTestMode = false;
	private bool _available = false;
	private bool _ready = false;
	private string _userId;
	private string _zoneId;
	
	public static MadVideoAdsInterface create(){
		GameObject gameObject = new GameObject ("rewardwallBridge");
		MadMVS bridge = gameObject.AddComponent (typeof(MadMVS)) as MadMVS;
		bridge.init ();
		DontDestroyOnLoad(gameObject);
		return bridge;
	}

	void init(){
		InitMVSDK();
	}
	
	public override void init(string gameId, string userId, string zoneId, MadVideoAdsInterface.OnReady readyDelegate) {
		
		string adUnitId = KRewardUnitIDForAndroid;
		#if UNITY_ANDROID && !UNITY_EDITOR
		MVRewardAdsUnity.sharedInstanceForAndroid(adUnitId);
		#elif (UNITY_IOS || UNITY_IPHONE) && !UNITY_EDITOR
		MVRewardAdsUnity.sharedInstanceForIOS(KRewardUnitIDForiOS);
		#endif
		
		_adLoadFailCnt = 0;
		
		this._onReady = readyDelegate;
		this._userId = userId;
		
		this._available = true;
		LoadAds();
	}
	
	public override bool isReady(){
		return _ready;
	}
	
	public override void show(MadVideoAdsInterface.OnShowResult resultDelegate) {
		if(!_available){
			if(resultDelegate != null){
				resultDelegate(false);
			}
			return;
		}
		this._onShowResult = resultDelegate;
		ShowAds();
	}
	
	private void InitMVSDK(){
		
		string appId = null;
		string apiKey = MVSDKApiKey;
		string gps_adid = null;

		#if UNITY_ANDROID && !UNITY_EDITOR
		appId = MVSDKAppIDForAndroid;
		gps_adid = string.Empty;
		#elif (UNITY_IOS || UNITY_IPHONE) && !UNITY_EDITOR
		appId = MVSDKAppIDForiOS;
		#elif UNITY_EDITOR
		appId = MVSDKAppIDForAndroid;
		gps_adid = string.Empty;
		#endif
			
		#if UNITY_ANDROID && !UNITY_EDITOR
		MVUnity.InitMVSDKInUnity(appId, apiKey, gps_adid);
		#elif (UNITY_IOS || UNITY_IPHONE) && !UNITY_EDITOR
		MVUnity.InitMVSDKWithGpsForIos(appId, apiKey);
		#endif
	}
	
	public override void LoadAds()
	{
		string unitId = null;

		#if UNITY_ANDROID && !UNITY_EDITOR
		unitId = KRewardUnitIDForAndroid;
		#endif
		
		MVRewardAdsUnity.LoadVideoInUnity(unitId);
	}
	
	public void ShowAds()
	{
		string unitId = null;
		string extraData = string.Empty;
		
		#if UNITY_ANDROID && !UNITY_EDITOR
		unitId = KRewardUnitIDForAndroid;
		#endif

		MVRewardAdsUnity.ShowVideoInUnity(unitId, extraData, _userId);
	}
	
	private void onVideoLoadSuccess(string message)
	{
		_adLoadFailCnt = 0;
		_ready = true;

		if(_onReady != null){
			_onReady(_ready);
		}
	}
	
	private void onVideoLoadFail(string message)
	{
		if (_adLoadFailCnt < ADLoadFail_Max_Count) {
			_adLoadFailCnt++;
			LoadAds();
		}
		
		_ready = false;
		if(_onReady != null){
			_onReady(_ready);
		}
	}
	
	private void onAdShow(string message)
	{
		if(_onShowResult != null){
			_onShowResult(true); //광고 시작되면 true 아니면 false
			_onShowResult = null;
		}
	}
	
	private void onShowFail(string errorMessage)
	{
		if(_onShowResult != null){
			_onShowResult(false); //광고 시작되면 true 아니면 false
			_onShowResult = null;
		}
	}
	
	private void onAdClose(string message)
	{
		MVRewardAdInfo unitInfo = JsonUtility.FromJson<MVRewardAdInfo>(message);
	}
	
	private void onVideoAdClicked(string unitId)
	{
	}
	
}
