/*
 * Runs the title screen. Start reads the saved user table, shows the client version, logs
 * analytics, picks or restores the game language before setting the title image, applies saved
 * mute options, requests server time and IAP products, and begins downloading a version manifest.
 * The download sets gameStart, which startGame checks. A touch on the bare UI Root calls
 * startGame, which requests a guest ID or, when an id is saved, sets loadGusetID and starts a
 * login. Update then waits for loadGusetID plus a saved id and loads the formerTitle or loading
 * scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class mainTitleMgr : MonoBehaviour {
	public Camera mainCamera;
	public UITexture titleImg;
	
	/// <summary>
	/// Read once in Start. Update sends a player with both values at 0, who has not yet started a
	/// game, to formerTitle.
	/// </summary>
	private int currentMission;
	private int currentStage;
	/// <summary>
	/// Set by jsonDownLoad when a version list is found, and cleared again by a version or server
	/// block. startGame ignores touches while it is false, which includes the time the download is
	/// still running.
	/// </summary>
	private bool gameStart = false;
	/// <summary>
	/// Store url taken from the manifest, set before the version popup is shown so goUrl can open
	/// it when that popup closes.
	/// </summary>
	private string url = string.Empty;
	
	// Use this for initialization
	void Start () {
		string path = "/DB/tables/user";
		// Substring(4) drops the leading "/DB/" so the lookup key is "tables/user".
		DMSimpleJSON.JSONNode table = CDTables.instance.GetData(path.Substring(4));
		currentMission = table["currentMission"].AsInt;
		currentStage = table["currentStage"].AsInt;

		globalGameData.mainTitleScene = true;
		globalGameData.loadGusetID = false;
		GameObject clientVer = GameObject.Find("/root/UI Root/Camera/clientVer");
		// There is no space before "ver": clientType "A", clientVer "1.2" and clientVerNum 12 give
		// "Aver 1.2(12)".
		string ver = globalGameData.clientType + "ver " + globalGameData.clientVer + "(" + globalGameData.clientVerNum + ")";
		clientVer.transform.GetComponent<UILabel>().text = ver;


		googleAnalyticsMgr.instance._ga.LogScreen("메인타이틀화면");
		googleAnalyticsMgr.instance._ga.LogEvent("clientVer", "clientVer", ver, 1);

		soundMgr.instance.PlaySound("bgmStage",globalGameData.soundVolume);

		// 언어 타입 Json 카피 데이터 처리
		if (CDTables.rootJson["tables"]["user"]["id"].Value.Length == 0)
		{
			// An empty user id is treated as a first run. The language comes from the device's
			// system language, with English for any language not listed, and is saved to
			// PlayerPrefs so later runs read it back in the else branch.
			globalGameData.languageType gameLanguage = globalGameData.languageType.kr;
			switch (Application.systemLanguage)
			{
			case SystemLanguage.Korean : gameLanguage = globalGameData.languageType.kr;break;
			case SystemLanguage.English : gameLanguage = globalGameData.languageType.en;break;
			case SystemLanguage.Japanese : gameLanguage = globalGameData.languageType.jp;break;
			case SystemLanguage.ChineseSimplified: gameLanguage = globalGameData.languageType.cn; break;
			case SystemLanguage.Chinese: gameLanguage = globalGameData.languageType.cn; break;
			case SystemLanguage.Thai: gameLanguage = globalGameData.languageType.tw; break;
			case SystemLanguage.ChineseTraditional: gameLanguage = globalGameData.languageType.tw; break;
			case SystemLanguage.Spanish : gameLanguage = globalGameData.languageType.es;break;
			case SystemLanguage.German: gameLanguage = globalGameData.languageType.de; break;
			case SystemLanguage.Indonesian : gameLanguage = globalGameData.languageType.id;break;
			case SystemLanguage.French: gameLanguage = globalGameData.languageType.fr; break;
			default: gameLanguage = globalGameData.languageType.en;break;
			}
			PlayerPrefs.SetInt(globalGameData.language,(int)gameLanguage);
			PlayerPrefs.Save();
			globalGameData.gameLanguageType = gameLanguage;
		}else
		{
			// Later runs read the saved int and cast it straight to languageType. GetInt returns 0
			// when the key is missing.
			int _gameLanguageType = PlayerPrefs.GetInt(globalGameData.language);
			globalGameData.gameLanguageType = (globalGameData.languageType)_gameLanguageType;
		}
		// Must run after gameLanguageType is set in either branch, because setTitleImg reads it.
		setTitleImg();

		///음악 플레이 할지 체크 
		bool mute = false;
		// A stored 1 means muted. Any other value, including the 0 GetInt returns for a missing
		// key, leaves the music playing. The effect sound check below follows the same rule.
		int checkNum = PlayerPrefs.GetInt(globalGameData.musicOption);
		if(checkNum == 1)
		{
			mute = true;
		}else
		{
			mute = false;
		}
		soundMgr.instance.setMusicMute(mute);

		///이펙트사운드 플레이 할지 체크
		mute = false;
		checkNum = PlayerPrefs.GetInt(globalGameData.soundOption);
		if(checkNum == 1)
		{
			mute = true;
		}else
		{
			mute = false;
		}
		soundMgr.instance.setSoundMute(mute);

		CDnetworkMgr.instance.requsetGetServerTime(false);
		// IAP 상품 정보 불러 오기
		IAPMgr.instance.initProductList(oninitProductResult);


		//igaworks 처리
		if (CDTables.rootJson["tables"]["user"]["player"]["exp"].AsLong >= 35575) 
		{
			// Shown only when the saved player exp is at least 35575.
			cfMgr.instance.showIgaworksNotiPopup (igwarks);
		}

		Screen.orientation = ScreenOrientation.Portrait;
		// Runs as a coroutine so the title keeps updating while the manifest downloads.
		StartCoroutine(jsonDownLoad());
	}

	/// <summary>
	/// Maps the language to one of three image suffixes: cn and tw share "tw", and es, de, id and
	/// fr use "en". A value not in the switch leaves langStr empty, so the path ends in
	/// "title_02_". Resources.Load returns null when nothing is found at the path.
	/// </summary>
	private void setTitleImg()
	{
		string langStr = string.Empty;
		switch (globalGameData.gameLanguageType) 
		{
		case globalGameData.languageType.kr:langStr = "kr";break;
		case globalGameData.languageType.en:langStr = "en";break;
		case globalGameData.languageType.jp:langStr = "jp";break;
		case globalGameData.languageType.cn:langStr = "tw";break;
		case globalGameData.languageType.tw:langStr = "tw";break;
		case globalGameData.languageType.es:langStr = "en";break;
		case globalGameData.languageType.de:langStr = "en";break;
		case globalGameData.languageType.id:langStr = "en";break;
		case globalGameData.languageType.fr:langStr = "en";break;
		}
		string path = string.Format("titleImg/title_02_{0}",langStr);
		Texture tex = Resources.Load(path, typeof(Texture)) as Texture;
		titleImg.mainTexture = tex;
	}

	/// <summary>
	/// Parses the downloaded JSON, takes the entry for the current storeType, and reads its
	/// accepted version numbers and its store url. gameStart becomes true when the version list
	/// reads as an array.
	/// </summary>
	IEnumerator jsonDownLoad() {
		WWW wwwDownloadText = new WWW(globalGameData.jsonCheckURL);
		
		yield return wwwDownloadText;
		DMSimpleJSON.JSONNode downloadText = DMSimpleJSON.JSONNode.Parse(wwwDownloadText.text);
		DMSimpleJSON.JSONNode versionJson = downloadText["version"][globalGameData.storeType];
		DMSimpleJSON.JSONArray versionArray = versionJson["version"].AsArray;
		DMSimpleJSON.JSONNode urlJson = versionJson["url"].Value;
		//Add check upate Version
		gameStart = versionArray != null;
		
		///다음 버전으로 업데이트 되었을 경우
		if (globalGameData.cheVer == false)
		{
			// When cheVer is false, clientVerNum must appear in the list. For example, list [10,
			// 11] with clientVerNum 9 leaves find false, so start is blocked, url is kept, and a
			// popup whose close runs goUrl is shown.
			bool find = false;
			for (int i = 0; i < versionArray.Count; i++)
			{
				if(globalGameData.clientVerNum == versionArray[i].AsInt)
				{
					find = true;
					break;
				}
			}
			if (find == false)
			{
				url = urlJson.Value;
				gameStart = false;
				loadNoticePopupPrefab(stringMgr.instance.getJsonToStringData("clientVerError"), goUrl);
			}

			// When server.available is true, start is also blocked and server.text is shown in a
			// plain popup.
			if (downloadText["server"]["available"].AsBool)
			{
				gameStart = false;
				loadPopupPrefab(string.Empty,downloadText["server"]["text"].Value);
			}
		}
	}
	
	void goUrl()
	{
		Application.OpenURL(url);
	}

	/// <summary>
	/// Callback for IAPMgr.initProductList. It hides the loading object under /root whatever the
	/// result. On failure it sets the IAPFail flag in rootJson and shows the iapInitilizeFail text.
	/// </summary>
	private void oninitProductResult(bool success)
	{
		GameObject rootUI = GameObject.Find("/root");
		if (rootUI)
		{
			rootUI.transform.FindChild("loading").gameObject.SetActive(false);
		}

		if (success)
		{
			return;
		}else
		{
			CDTables.rootJson["IAPFail"].AsBool = true;
			string errMsg = stringMgr.instance.getJsonToStringData("iapInitilizeFail");
			loadPopupPrefab("noticePopup", errMsg);	
		}
	}

	/// <summary>
	/// Instantiates the linkPopup prefab at the popupPoision position, names it, and fills its
	/// comment label. Returns null when the prefab fails to load.
	/// </summary>
	public GameObject loadPopupPrefab(string name, string comment) 
	{
		GameObject popupPoision = GameObject.Find("/root/UI Root/popupPoision");

		GameObject go = Resources.Load("prefab/popup/linkPopup") as GameObject;
		if(go == null)
		{
			return null;
		}
		GameObject noticePopup = GameObject.Instantiate(go,popupPoision.transform.position,Quaternion.identity);
		noticePopup.transform.name = name;
		
		Transform  commentLabel = noticePopup.transform.FindChild("comment");
		UILabel commentTxt = commentLabel.GetComponent<UILabel>();
		commentTxt.text = comment;

		
		return noticePopup;
	}
	
	/// <summary>
	/// Uses the same prefab and placement as loadPopupPrefab but keeps the default instance name.
	/// It hands delegateClosed to the noticePopup component, where okBtn runs it, and calls
	/// fileMgr.fileSave before returning.
	/// </summary>
	public GameObject loadNoticePopupPrefab(string comment, noticePopup.noticePopupClosed delegateClosed)
	{
		GameObject popupPoision = GameObject.Find("/root/UI Root/popupPoision");
		GameObject go = Resources.Load("prefab/popup/linkPopup") as GameObject;
		if(go == null)
		{
			return null;
		}
		GameObject noticePopupPrefab = GameObject.Instantiate(go,popupPoision.transform.position,Quaternion.identity);
		
		Transform commentLabel = noticePopupPrefab.transform.FindChild("comment");
		UILabel commentTxt = commentLabel.GetComponent<UILabel>();
		commentTxt.text = comment;
		
		noticePopup popup = noticePopupPrefab.GetComponent<noticePopup>();
		popup.setDelegate(delegateClosed);

		fileMgr.instance.fileSave();

		return noticePopupPrefab;
	}
	/// <summary>
	/// Names the instance after the prefab, since Instantiate would otherwise append "(Clone)" to
	/// the name.
	/// </summary>
	public void loadApplicationQuitPopupPrefab()
	{
		GameObject popupPoision = GameObject.Find("/root/UI Root/popupPoision");
		GameObject go = Resources.Load("prefab/popup/applicationQuitPopup") as GameObject;
		if(go == null)
		{
			return;
		}
		GameObject noticePopupPrefab = GameObject.Instantiate(go,popupPoision.transform.position,Quaternion.identity);
		noticePopupPrefab.transform.name = go.name;
	}

	void igwarks(bool ok)
	{
		
	}
	
	// Update is called once per frame
	void Update () {

		if(Application.platform == RuntimePlatform.Android)
		{
			if( Input.GetKeyDown(KeyCode.Escape) )
			{
				// With no popup listed, back opens the quit popup. Otherwise it destroys the
				// object found by the last name in popupMgr's list.
				if (popupMgr.instance.popoupNameList.Count == 0)
				{
					loadApplicationQuitPopupPrefab();
				}else
				{
					int idx = popupMgr.instance.popoupNameList.Count-1;
					GameObject target = GameObject.Find(popupMgr.instance.popoupNameList[idx]);
					Destroy(target);
				}
			}
		}

		// A touch starts the game only while no login is pending, and only when the first touch
		// begins over the bare "UI Root" object, so touches on other hovered objects do nothing
		// here.
		if(globalGameData.loadGusetID == false)
		{
			if(Input.touchCount > 0)
			{
				if(Input.GetTouch(0).phase == TouchPhase.Began)
				{
					if(UICamera.hoveredObject.name.Equals("UI Root"))
					{	
						startGame();
					}
				}
			}
		}
		


		// Both flags are cleared before a scene loads, so this branch does not fire again. A
		// player at mission 0 and stage 0 whose startGame flag is false gets that flag set and
		// goes to formerTitle; every other player goes to loading.
		if(globalGameData.loadGusetID == true && CDTables.rootJson["tables"]["user"]["id"].Value.Length > 0)
		{
			if(currentMission == 0 && currentStage == 0 && CDTables.rootJson["tables"]["user"]["startGame"].AsBool == false )
			{
				CDTables.rootJson["tables"]["user"]["startGame"].AsBool = true;
				globalGameData.mainTitleScene = false;
				globalGameData.loadGusetID = false;
				UnityEngine.SceneManagement.SceneManager.LoadScene("formerTitle");
			}else
			{
				globalGameData.mainTitleScene = false;
				globalGameData.loadGusetID = false;
				UnityEngine.SceneManagement.SceneManager.LoadScene("loading");
			}
		}
	}
	
	/// <summary>
	/// Does nothing until gameStart is true. Without a saved user id it requests a guest ID. With
	/// one, it sets loadGusetID, which Update waits on, and starts the login.
	/// </summary>
	void startGame()
	{
		if(globalGameData.loadGusetID == false && gameStart == true)
		{
			if(CDTables.rootJson["tables"]["user"]["id"].Value.Length == 0)
			{
				CDnetworkMgr.instance.requestGetGuestID();	
			}else
			{
				globalGameData.loadGusetID = true;
				CDsocial.instance.onGpgLogin();
			}
		}
	}
}
