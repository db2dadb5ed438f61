/*
 * Sample scene controller that connects a back button and three bottom-panel buttons to the
 * video-ad, Igaworks notice-popup and AdMob interstitial wrappers. Awake runs all setup and finds
 * each button by its path under this transform, so those children must exist. Results are reported
 * in NotiPopup dialogs.
 */
using UnityEngine;
using UnityEngine.UI;
using Mad;

public class DsPluginSample : MonoBehaviour {
	
	//Video Ads
	private string _userId = string.Empty;
	
	private MadVideoAds _videoAds;
	private Button _btnVideoAds;

	// Igaworks
	private Button _btnIgaworksNoti;

	// Admob
	private Button _btnAdmob;


	void Awake(){
		init ();
	}

	void init(){
		_userId = MadUtil.instance.getDeviceUniqueId ();

		initVideoAds ();

		initIgaworks ();

		initAdmob ();

		initBtnBack ();
	}

	void initBtnBack(){
		string uiName = "btnBack";
		Transform trm = transform.Find(uiName);
		var btn = trm.GetComponent<Button>();
		
		btn.onClick.AddListener(onBack);
	}
	
	void onBack(){
		UnityEngine.SceneManagement.SceneManager.LoadScene ("sample");
	}

	#region VideoAds
	private void initVideoAds(){
		initVideoAdsUi ();
		
		//Android
		string unityAdsAppId = "UNITY_ADS_APP_ID_PLACEHOLDER";

		//Android
		string unityAdsZoneId = "UNITY_ADS_ZONE_ID_PLACEHOLDER";
		
		// With a null app id, MadVideoAds.checkUseVideoAds rejects Unity Ads, so only the MVS
		// provider is initialized and kept.
		unityAdsAppId = null;

		_videoAds = MadVideoAds.instance;
		_videoAds.initAds (unityAdsAppId, _userId, onReadyVideoAds);
	}

	void initVideoAdsUi(){
		
		string uiName = "BottomPanel/Buttons/VideoAds";
		Transform trm = transform.Find(uiName);
		_btnVideoAds = trm.GetComponent<Button>();
		
		_btnVideoAds.onClick.AddListener (onButtonVideoAds);
		
		// The button stays disabled until onReadyVideoAds reports that some provider is ready.
		_btnVideoAds.interactable = false;
	}

	/// <summary>
	/// MadVideoAds calls this only when the combined readiness of its providers changes, at most
	/// once per one-second poll.
	/// </summary>
	void onReadyVideoAds(bool readyOk){
		_btnVideoAds.interactable = readyOk;
	}
	
	/// <summary>
	/// rewardOk comes from the provider that played the ad; Unity Ads reports true only for a
	/// finished view.
	/// </summary>
	void onShowVideoAds(bool rewardOk){
		if (rewardOk) {
			//광고 시청 완료.
			showRewardPopup ();
		}
	}

	void onButtonVideoAds(){
		_videoAds.showAds (onShowVideoAds);
	}

	void showRewardPopup(){
		NotiPopup.create ("광고시청완료", "맛있는거 사드세요!", ()=>{});
	}

	#endregion

	#region Igaworks

	void initIgaworks(){
		DsIgaworks.instance.userName = MadUtil.instance.getDeviceUniqueId();
		DsIgaworks.instance.initIgaworks();
		initIgaworksUi ();
	}

	void initIgaworksUi()
	{
		string uiName = "BottomPanel/Buttons/IgaworksNotiPopup";
		Transform trm = transform.Find(uiName);
		_btnIgaworksNoti = trm.GetComponent<Button>();

		_btnIgaworksNoti.onClick.AddListener (onButtonIgaworksNoti);
	}

	void showIgaworksNotiPopup()
	{
		// The response shows True after a popup click, and False after a cancel, a failed resource
		// load or a null key.
		DsIgaworks.instance.showNotiPopup ("test_popup_space", (ok)=>{
			showNotiPopupResponse(ok.ToString());
		});
	}


	void onButtonIgaworksNoti(){
		showIgaworksNotiPopup ();

	}

	void showNotiPopupResponse(string response){
		NotiPopup.create ("공지팝업 터치응답", response, ()=>{});
	}

	#endregion

	#region Admob

	void initAdmob(){
		DsAdmob.instance.initInterstitial ("ADMOB_INTERSTITIAL_UNIT_ID_PLACEHOLDER");
		initAdmobUi ();
	}

	void initAdmobUi()
	{
		string uiName = "BottomPanel/Buttons/Admob";
		Transform trm = transform.Find(uiName);
		_btnAdmob = trm.GetComponent<Button>();
		_btnAdmob.onClick.AddListener (onButtonAdmob);
	}
	
	void onButtonAdmob(){
		DsAdmob.instance.showInterstitialAd (() => {
		});
	}

	#endregion
}
