using UnityEngine;

/// <summary>
/// The game's ads ("CF"): rewarded videos through MadVideoAds, interstitials through DsAdmob and
/// the IGAWorks notice popup through DsIgaworks. Kept across scenes.
/// </summary>
public class cfMgr : MonoBehaviour {
	private static cfMgr _instance = null;
	public static cfMgr instance
	{
		get
		{
			if (_instance == null)
				_instance = new GameObject("cfMgr", typeof(cfMgr)).GetComponent<cfMgr>();
			return _instance;
		}
	}

	const string admobInterstitialUnitId = "ADMOB_INTERSTITIAL_UNIT_ID_PLACEHOLDER";
	const string igaworksNotiPopupSpaceKey = "notice_popup";

	void Awake()
	{
		_instance = this;
		DMScene.DontDestroyOnScene(gameObject);

		// Null Unity Ads id: videos come from MVS, as in DsPluginSample.
		MadVideoAds.instance.initAds(null, Mad.MadUtil.instance.getDeviceUniqueId(), null);
		DsAdmob.instance.initInterstitial(admobInterstitialUnitId);
		DsIgaworks.instance.initIgaworks();
	}

	/// <summary>
	/// Pauses the game and locks the menu while the video plays; every caller's result handler
	/// unpauses and unlocks. With admobFallback, a video that is not ready is replaced by an
	/// interstitial, and its close reports the video as watched.
	/// </summary>
	public void startVideoAds(MadVideoAdsInterface.OnShowResult onShowResult, bool admobFallback = false)
	{
		if (gameMgr.instance != null)
		{
			gameMgr.instance.setMenuLock(true);
			gameMgr.instance.pauseUnity(true);
		}

		if (admobFallback && !MadVideoAds.instance.isReady())
		{
			startAdmob(() => { onShowResult(true); });
			return;
		}
		MadVideoAds.instance.showAds(onShowResult);
	}

	public void startAdmob(DsAdmob.AdmobInterstitialClosedDelegate closedDelegate)
	{
		DsAdmob.instance.showInterstitialAd(closedDelegate);
	}

	public void showIgaworksNotiPopup(DsIgaworks.NotiPopupCloseDelegte closeDelegate)
	{
		DsIgaworks.instance.showNotiPopup(igaworksNotiPopupSpaceKey, closeDelegate);
	}
}
