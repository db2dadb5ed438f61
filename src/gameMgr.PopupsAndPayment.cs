/*
 * Builds the game's popups and character previews by instantiating prefabs at fixed anchor objects
 * in the scene, and adds to or takes from the player's currency balances stored in the shared
 * CDTables JSON. Each popup loader loads a prefab, places it at an anchor under the UI root and
 * sets its labels; the notice, mail and message helpers choose "UI Root_width" over "UI Root" when
 * resolutionelusPortrait is set. payRise and payment both read the user table, switch on the pay
 * type, write the new balance back as a string and call the matching UI update. The short
 * on-screen messages reuse one scene object each, restarting its TweenAlpha so the text fades out
 * after a delay. loadBossModelPrefab stores its character in the shared saintUpgradeCtrl field.
 */
using UnityEngine;
using DMSimpleJSON;

public partial class gameMgr : MonoBehaviour{

	/// <summary>
	/// Opens the fellow result panel with the fellow's model inside it, sets its text from
	/// popupType, reports event progress and refreshes the fellow list and shop. It returns the
	/// fellow model, or null if either prefab cannot be loaded.
	/// </summary>
	public GameObject loadFellowPrefab(string fellowName,int popupType,int upgradeValue,int grade,string characterName,int sellPrice = 0){
		GameObject fellowUpgrade = resourceLoadMgr.instance.fellowUpgrade;
		if(fellowUpgrade == null){
			return null;
		}
		Vector3 popupPosition = GameObject.Find ("/root/UI Root/doorPoision").transform.position;
		GameObject fellowInstant = Instantiate (fellowUpgrade,popupPosition,Quaternion.identity);
		// The panel is renamed to "fellowUpgrade" under /root because the later lookups of
		// /root/fellowUpgrade and /root/fellowUpgrade/character use that exact path. Another name
		// would make them return null.
		fellowInstant.transform.parent = GameObject.Find ("/root").transform;
		fellowInstant.transform.name = "fellowUpgrade";

		// The same variable now holds the character prefab. If that prefab is missing, the method
		// returns null, but the panel created above stays in the scene.
		fellowUpgrade = resourceLoadMgr.instance.getPrefab(fellowName);
		if(fellowUpgrade == null){
			return null;
		}
		fellowInstant = Instantiate (fellowUpgrade,popupPosition,Quaternion.identity);
		fellowInstant.transform.FindChild ("hp").gameObject.SetActive (false);
		characterCtrl mainChar = fellowInstant.GetComponent<characterCtrl> ();
		mainChar._moveSpeed = 0;
		mainChar._aniMgr.setWalkAni ();
		mainChar.stopSpeech ();
		mainChar.oderSort (20);
		fellowInstant.transform.parent = GameObject.Find ("/root/fellowUpgrade/character").transform;
		// The scale is set after parenting, so it is relative to the character slot. 80 matches
		// the default scale used by loadFellowModelPrefab.
		fellowInstant.transform.localScale = new Vector3(80,80,80);

		GameObject fellowUpgradePanel = GameObject.Find ("/root/fellowUpgrade");
		Transform okBtnLabTransform = fellowUpgradePanel.transform.FindChild ("okBtn/label");
		gameObjectSetMgr.instance.setGameObjectLabel(okBtnLabTransform,stringMgr.instance.getJsonToStringData("ok"));
		Transform textLayer = fellowUpgradePanel.transform.FindChild ("textPanel/text");
		gameObjectSetMgr.instance.setGameObjectLabel(textLayer,stringMgr.instance.getJsonToStringData("fellowUpgradeSuccess"));
		Transform helpText = fellowUpgradePanel.transform.FindChild ("textPanel/helpText");
		GameObject.Find ("/root/fellowUpgrade/effect").SetActive (true);
		string addedGradeName = setCharacterGradeText(null,grade);

		string textString = string.Empty;

		// Type 0 is a new fellow. Grade 4 or higher puts an extra headline line first, then grade
		// text and name on one line and the scout text on the next.
		if(popupType == 0){
			if(grade >= 4){
				textString = stringMgr.instance.getJsonToStringData("fellowSGradeTakeMsg") + "\n";
			}
			textString += addedGradeName + characterName + "\n" + stringMgr.instance.getJsonToStringData("fellowScout");
		}
		else  if(popupType == 1){
			// The upgrade reports event progress with third argument 0, while types 2 and 3 report
			// with 2.
			if(eventMgr.instance.currentEventStep == eventMgr.EEVENTSTEP.eventStep1){
				eventMgr.instance.eventStep1CompleteCheck(eventMgr.EEVENTSTEP1_TYPE.fellowUpgrade,0,0,true);
			}

			// With upgradeValue 3 this gives grade text plus name, a line break, then "+3"
			// followed by the localized upgrade suffix.
			textString = addedGradeName + characterName + "\n+" + upgradeValue.ToString() + stringMgr.instance.getJsonToStringData("fellowUpgradeText");
		}
		else if(popupType == 2){
			// The localized "fellowGradeText" is used as a format string, with the grade text as
			// {0}.
			textString = string.Format(stringMgr.instance.getJsonToStringData("fellowGradeText"),addedGradeName);

			if(eventMgr.instance.currentEventStep == eventMgr.EEVENTSTEP.eventStep1){
				eventMgr.instance.eventStep1CompleteCheck(eventMgr.EEVENTSTEP1_TYPE.fellowUpgrade,0,2,true);
			}
		}
		else if(popupType == 3){
			textString = string.Format(stringMgr.instance.getJsonToStringData("fellowGradeText"),addedGradeName);
			// The default sellPrice of 0 leaves out the sell line. Only a positive price adds it,
			// formatted into "fellowUpgradeChangeSell".
			if(sellPrice > 0){
				textString += "\n";
				textString += string.Format(stringMgr.instance.getJsonToStringData("fellowUpgradeChangeSell"),sellPrice);
			}

			if(eventMgr.instance.currentEventStep == eventMgr.EEVENTSTEP.eventStep1){
				eventMgr.instance.eventStep1CompleteCheck(eventMgr.EEVENTSTEP1_TYPE.fellowUpgrade,0,2,true);
			}
			string tablesName = "/DB/tables/user/fellowBook";
			// "/DB/tables/user/fellowBook".Substring(4) strips the four characters "/DB/", leaving
			// "tables/user/fellowBook". The fellow's name is then added to that array in memory.
			JSONNode playerData = CDTables.instance.GetData(tablesName.Substring(4));

			JSONArray arr = playerData.AsArray;
			arr.Add(fellowName);	// This automatically converts the string to JSONData
		}

		// This check runs for every popupType and passes the grade, as well as any type-specific
		// report made above.
		if(eventMgr.instance.currentEventStep == eventMgr.EEVENTSTEP.eventStep1){
			eventMgr.instance.eventStep1CompleteCheck (eventMgr.EEVENTSTEP1_TYPE.fellowTakeGrade, grade, 0, false);
		}

		soundMgr.instance.PlaySound("useItem",globalGameData.soundVolume);
		// The help text is set only after the branches. A popupType other than 0 to 3 leaves it as
		// an empty string.
		gameObjectSetMgr.instance.setGameObjectLabel(helpText,textString);

		// The fellow list and the shop are rebuilt so they show the new fellow, grade or level
		// behind the panel.
		fellowListInitialize();
		fellowShopInitStart();

		return fellowInstant;
	}

	/// <summary>
	/// Loads the tutorial popup at the popup anchor, named after its prefab. It returns null if the
	/// prefab is missing.
	/// </summary>
	public GameObject loadTutorialPopupPrefab(){
		GameObject popUpNode = GameObject.Find ("/root/UI Root/popupPoision");
		GameObject popupPrefab = Resources.Load("prefab/popup/tutorialPopup") as GameObject;
		if(popupPrefab == null){
			return null;
		}
		GameObject popupInstant = Instantiate (popupPrefab,popUpNode.transform.position,Quaternion.identity);
		popupInstant.transform.name = popupPrefab.name;

		return popupInstant;
	}

	/// <summary>
	/// Creates the player's model for the costume panel at pos, parented under the panel
	/// background, with its health bar hidden and movement stopped. It returns null if the player
	/// prefab is not loaded.
	/// </summary>
	public GameObject loadPlayerModelPrefab(Vector3 pos){
		GameObject player = resourceLoadMgr.instance.player;

		if(player == null){
			return null;
		}
		GameObject playerModelInstant = Instantiate (player, pos,Quaternion.identity);
		playerModelInstant.transform.name = player.name;
		playerModelInstant.transform.parent = GameObject.Find ("/root/UI Root/uiCamera/main/ui/dungeonPanel/cosPanel/bg").transform;
		// The scale is applied after parenting, so 100 is relative to the panel background.
		playerModelInstant.transform.localScale = new Vector3 (100, 100, 100);

		playerModelInstant.transform.FindChild ("hp").gameObject.SetActive (false);
		characterCtrl mainChar = playerModelInstant.GetComponent<characterCtrl> ();
		mainChar._moveSpeed = 0;
		mainChar._playerStartAni = true;
		mainChar.stopSpeech ();

		return playerModelInstant;
	}

	/// <summary>
	/// Shows the named fellow as a still model in the fellow info popup, marked as a fellow type
	/// and drawn with sort order 20.
	/// </summary>
	public GameObject loadFellowModelPrefab(string name,Vector3 pos){
		GameObject fellow = resourceLoadMgr.instance.getPrefab(name);

		if(fellow == null){
			return null;
		}
		GameObject fellowModelInstant = Instantiate (fellow, pos,Quaternion.identity);
		// The path has no leading slash, so the info popup is looked up by name. It must already
		// exist, or .transform throws.
		fellowModelInstant.transform.parent = GameObject.Find ("fellowInfoPopup/fellowBg/fellowModel").transform;
		fellowModelInstant.transform.name = name;
		characterCtrl mainChar = fellowModelInstant.GetComponent<characterCtrl> ();
		mainChar.characterType (characterCtrl.ECHARACTERTYPE.fellow,0);
		mainChar._moveSpeed = 0;
		// These five named models are shown at 60, and every other model at 80. A new oversized
		// model needs its name added here to be scaled down.
		if(name.Equals("boss8") || name.Equals("boss23") || name.Equals("boss1000")|| name.Equals("boss1001")|| name.Equals("boss1002")){
			fellowModelInstant.transform.localScale = new Vector3 (60,60,60);
		}else{
			fellowModelInstant.transform.localScale = new Vector3 (80,80,80);
		}
		fellowModelInstant.transform.FindChild ("hp").gameObject.SetActive (false);

		bossExtend boss = fellowModelInstant.GetComponent<bossExtend> ();
		if (boss) {
			mainChar._aniMgr.setWalkAni();
		} else {
			mainChar._aniMgr.setWalkAni();
		}
		mainChar.stopSpeech ();
		mainChar.oderSort (20);
		return fellowModelInstant;
	}

	/// <summary>
	/// Replaces the model shown in the raid info popup with the named one, in its idle animation
	/// and with sort order 19, and keeps its controller in saintUpgradeCtrl.
	/// </summary>
	public GameObject loadBossModelPrefab(string name){
		GameObject fellow = resourceLoadMgr.instance.getPrefab(name);

		if(fellow == null){
			return null;
		}

		GameObject position = GameObject.Find ("raidInfoPopup/backGround/position");

		// GetComponentsInChildren also returns the anchor itself. The loop removes only the first
		// transform whose name contains "boss", which is the model from an earlier call, because
		// each model is renamed to its prefab name.
		Transform[] allTransform = position.transform.GetComponentsInChildren<Transform>();
		foreach(Transform per in allTransform){
			if(per.name.Contains("boss")){
				Destroy(per.gameObject);
				break;
			}
		}

		GameObject fellowModelInstant = Instantiate (fellow, position.transform.position,Quaternion.identity);
		fellowModelInstant.transform.parent = position.transform;
		fellowModelInstant.transform.name = name;
		fellowModelInstant.transform.localScale = getCharacterSize_SaintInfo(name);
		fellowModelInstant.transform.FindChild ("hp").gameObject.SetActive (false);
		characterCtrl mainChar = fellowModelInstant.GetComponent<characterCtrl> ();
		mainChar._moveSpeed = 0;
		mainChar._playerStartAni = true;
		mainChar._aniMgr.setIdleAni();
		mainChar.stopSpeech ();
		mainChar.oderSort (19);

		// The shared saintUpgradeCtrl field is overwritten with the newest model's controller.
		// Destroy removes the old model at the end of the frame.
		saintUpgradeCtrl = mainChar;

		return fellowModelInstant;
	}

	/// <summary>
	/// Loads the fellow upgrade popup and hands delegateClosed to its noticePopup script. It
	/// returns null if the prefab is missing.
	/// </summary>
	public GameObject loadFellowUpgradePopupPrefab(noticePopup.noticePopupClosed delegateClosed){
		GameObject popUpNode = GameObject.Find ("/root/UI Root/popupPoision");
		GameObject fellowUpgrade = Resources.Load("prefab/popup/fellowUpGradePopup") as GameObject;

		if(fellowUpgrade == null){
			return null;
		}
		GameObject popupInstant = Instantiate (fellowUpgrade,popUpNode.transform.position,Quaternion.identity);
		popupInstant.transform.name = fellowUpgrade.name;

		noticePopup popupScript = popupInstant.GetComponent<noticePopup> ();
		popupScript.setDelegate (delegateClosed);
		return popupInstant;
	}

	//***********iap***************
	void loadIapPackage1PopupPrefab(){
		// These parameterless wrappers fix the package type at 1, 2 or 3, and the booster popup,
		// for callers that cannot pass an argument.
		loadIapPackagePopupPrefab(1);
	}
	void loadIapPackage2PopupPrefab(){
		loadIapPackagePopupPrefab(2);
	}
	void loadIapPackage3PopupPrefab(){
		loadIapPackagePopupPrefab(3);
	}
	void loadIapCfBoostPopupPrefab(){
		loadIapCfBoosterPopupPrefab();
	}
	//***********iap***************

	public void loadIapPackagePopupPrefab(int type){
		// The packagePopup prefab is used for every package type.
		GameObject popUpNode = GameObject.Find ("/root/UI Root/popupPoision");
		GameObject popupPrefab = Resources.Load("prefab/popup/packagePopup") as GameObject;

		if(popupPrefab == null){
			return;
		}
		// The chosen type is written to the shared root JSON under "iapPackage" before the popup
		// is instantiated. It is the only value this method writes for the popup.
		CDTables.rootJson ["iapPackage"].AsInt = type;
		GameObject popupInstant = Instantiate (popupPrefab,popUpNode.transform.position,Quaternion.identity);
		popupInstant.transform.name = popupPrefab.name;
	}

	public void loadNotConnectResultPopupPopupPrefab(){
		// Unlike the other loaders, this one uses the door anchor instead of the popup anchor.
		Vector3 popupPosition = GameObject.Find ("/root/UI Root/doorPoision").transform.position;
		GameObject popupPrefab = Resources.Load("prefab/popup/notConnectResultPopup") as GameObject;

		if(popupPrefab == null){
			return;
		}
		GameObject popupInstant = Instantiate (popupPrefab,popupPosition,Quaternion.identity);
		popupInstant.transform.name = popupPrefab.name;
		popupInstant.transform.position = popupPosition;
	}

	/// <summary>
	/// Loads the stone info popup at the popup anchor. A missing prefab does nothing.
	/// </summary>
	public void loadStoneManagerPopupPrefab(){
		GameObject popUpNode = GameObject.Find ("/root/UI Root/popupPoision");
		GameObject popupPrefab = Resources.Load("prefab/popup/stoneInfoPopup") as GameObject;

		if(popupPrefab == null){
			return;
		}
		GameObject popupInstant = Instantiate (popupPrefab,popUpNode.transform.position,Quaternion.identity);
		popupInstant.transform.name = popupPrefab.name;
	}

	/// <summary>
	/// Loads the fixed charge popup at the popup anchor. A missing prefab does nothing.
	/// </summary>
	public void loadIapFixedChargePopupPrefab(){
		GameObject popUpNode = GameObject.Find ("/root/UI Root/popupPoision");
		GameObject popupPrefab = Resources.Load("prefab/popup/fixedChargePopup") as GameObject;

		if(popupPrefab == null){
			return;
		}
		GameObject popupInstant = Instantiate (popupPrefab,popUpNode.transform.position,Quaternion.identity);
		popupInstant.transform.name = popupPrefab.name;
	}

	/// <summary>
	/// Uses the same packagePopup prefab as the package loader, but sets "iapCfbooster" to 1 after
	/// instantiating instead of setting "iapPackage".
	/// </summary>
	public void loadIapCfBoosterPopupPrefab(){
		GameObject popUpNode = GameObject.Find ("/root/UI Root/popupPoision");
		GameObject popupPrefab = Resources.Load("prefab/popup/packagePopup") as GameObject;

		if(popupPrefab == null){
			return;
		}
		GameObject popupInstant = Instantiate (popupPrefab,popUpNode.transform.position,Quaternion.identity);
		popupInstant.transform.name = popupPrefab.name;

		CDTables.rootJson ["iapCfbooster"].AsInt = 1;
	}


	/// <summary>
	/// Opens a mail popup with comment as its text. Unlike the notice popup, it is not renamed,
	/// gets no close delegate and does not replace an open one.
	/// </summary>
	public GameObject loadMailPopupPrefab(string comment){
		string uiRootName = "UI Root";
		// In portrait layout the popup goes under "UI Root_width", so it is built under the UI
		// root that is in use.
		if(resolutionelusPortrait){
			uiRootName = "UI Root_width";
		}
		string popUpNodePath = string.Format("/root/{0}/popupPoision",uiRootName);
		GameObject popUpNode = GameObject.Find (popUpNodePath);
		GameObject popupPrefab = Resources.Load("prefab/popup/mailPopup") as GameObject;

		if(popupPrefab == null){
			return null;
		}
		GameObject popupInstant = Instantiate (popupPrefab,popUpNode.transform.position,Quaternion.identity);
		Transform commentText = popupInstant.transform.FindChild("comment");
		UILabel commentL = commentText.GetComponent<UILabel>();
		commentL.text = comment;
		return popupInstant;
	}

	/// <summary>
	/// Asks the player to confirm the link by opening a notice popup. faceBookComplete is handed
	/// over as the close delegate, so the reward is granted from the popup and not here.
	/// </summary>
	public void faceBookLinkBtn(){
		string moneyTableName = "/DB/playData/faceBookCash/cash";
		JSONNode userData = CDTables.instance.GetData(moneyTableName.Substring(4));
		int faceBookCash = userData.AsInt;

		string comment = stringMgr.instance.getJsonToStringData("faceBookLink");
		loadNoticePopupPrefab(comment,faceBookComplete);
	}

	/// <summary>
	/// Grants the linking reward. It hides the top bar button, adds the stored cash amount, sets
	/// the history flag, shows a notice and opens a share page chosen by language.
	/// </summary>
	void faceBookComplete(){
		GameObject touchPanel = GameObject.Find ("/root/UI Root/uiCamera/main/topUi/cashFaceBook");
		touchPanel.SetActive (false);

		string moneyTableName = "/DB/playData/faceBookCash/cash";
		JSONNode userData = CDTables.instance.GetData(moneyTableName.Substring(4));
		int faceBookCash = userData.AsInt;
		// msg is false, so no pay message appears; the amount is shown in the notice below. The
		// trailing 3 is only the message delay.
		payRise(globalGameData.payType.cash,faceBookCash,string.Empty,false,3);

		// The flag and the new cash are written before loadNoticePopupPrefab, which ends by
		// calling fileMgr.instance.fileSave().
		CDTables.rootJson["tables"]["user"]["history"]["faceBookLink"].AsBool = true;

		string comment = string.Format(stringMgr.instance.getJsonToStringData("faceBookLinkComplete"),faceBookCash);
		loadNoticePopupPrefab(comment,null);

		// Korean, Japanese and Taiwanese each open their own share link, and any other language
		// opens the global one.
		if(globalGameData.gameLanguageType == globalGameData.languageType.kr){
            Application.OpenURL("https://www.facebook.com/sharer/sharer.php?u=https://video.example/promo/kr");
		}else if(globalGameData.gameLanguageType == globalGameData.languageType.jp){
			Application.OpenURL("https://twitter.com/intent/tweet?text=[マンガダンジョン https://store.example/app  <<Android Free]&hashtags=マンガダンジョン&url=https://video.example/promo/jp&original_referer=");
		}else if(globalGameData.gameLanguageType == globalGameData.languageType.tw){
			Application.OpenURL("https://www.facebook.com/sharer/sharer.php?u=https://video.example/promo/tw");
		}else{
			Application.OpenURL("https://www.facebook.com/sharer/sharer.php?u=https://video.example/promo/global");
		}
	}

	/// <summary>
	/// Shows the localized payment help text in a notice popup with no close delegate.
	/// </summary>
	public void payHelpPopup(){
		loadNoticePopupPrefab(stringMgr.instance.getJsonToStringData("payHelp"),null);
	}

	/// <summary>
	/// Shows a notice with comment and an optional close delegate, sizes it to the text length,
	/// saves game data and returns the popup, or null if the prefab is missing.
	/// </summary>
	public GameObject loadNoticePopupPrefab(string comment,noticePopup.noticePopupClosed delegateClosed){
		string uiRootName = "UI Root";
		if(resolutionelusPortrait){
			uiRootName = "UI Root_width";
		}
		string popUpNodePath = string.Format("/root/{0}/popupPoision",uiRootName);
		GameObject popUpNode = GameObject.Find (popUpNodePath);
		// Only one notice exists at a time: any popup named "noticePopup" is destroyed first. The
		// new one gets that same name, so the next call finds and replaces it.
		GameObject oldPopup = GameObject.Find ("noticePopup");
		if(oldPopup != null){
			Destroy (oldPopup);
		}
		GameObject popupPrefab = Resources.Load("prefab/popup/noticePopup") as GameObject;

		if(popupPrefab == null){
			return null;
		}
		GameObject popupInstant = Instantiate (popupPrefab,popUpNode.transform.position,Quaternion.identity);
		popupInstant.transform.name = popupPrefab.name;
		Transform commentText = popupInstant.transform.FindChild("comment");
		UILabel commentL = commentText.GetComponent<UILabel>();
		commentL.text = comment;
		noticePopup popupScript = popupInstant.GetComponent<noticePopup> ();
		popupScript.setDelegate (delegateClosed);

		// Height grows by 2 per character with a floor of 500. A 20-character text gives 440,
		// which is raised to 500; an 80-character text gives 560.
		int height = comment.Length*2 + 400;
		if(height < 500){
			height = 500;
		}
		Transform backgroundBg = popupInstant.transform.FindChild("backGround/bg");
		UISprite backgroundBgSprite = backgroundBg.GetComponent<UISprite> ();
		backgroundBgSprite.height = height;

		Transform buttonGroup = popupInstant.transform.FindChild("panel");
		// The button group sits 210 above the bottom edge. For height 560 that is -280 + 210 =
		// -70, and height/2 uses integer division.
		buttonGroup.localPosition = new Vector3 (buttonGroup.localPosition.x,-(height/2)+210,buttonGroup.localPosition.z);

		Transform commentText2 = popupInstant.transform.FindChild("comment");
		UILabel commentL2 = commentText2.GetComponent<UILabel>();
		// This is the same label as commentL. For height 560 its height is 260 and its y is (560 -
		// 200) / 2 = 180.
		commentL2.height = height-300;
		commentText2.localPosition = new Vector3 (commentText2.localPosition.x,(height-200)/2,buttonGroup.localPosition.z);		

		// Every notice popup saves game data before returning, so callers that store values just
		// before it get them written.
		fileMgr.instance.fileSave ();
		return popupInstant;
	}

	/// <summary>
	/// Shows msg on the single shared system message object, which fades from fully visible to
	/// invisible after delay seconds.
	/// </summary>
	public void systemMessage(string msg,float delay = 1){
		string uiRootName = "UI Root";
		if(resolutionelusPortrait){
			uiRootName = "UI Root_width";
		}
		string systemMsgNodePath = string.Format("/root/{0}/uiCamera/systemMessage",uiRootName);
		GameObject systemMsg = GameObject.Find (systemMsgNodePath);

		Transform systemMsgLabel = systemMsg.transform.FindChild("systemMsgLabel");
		UILabel systemMsgL = systemMsgLabel.GetComponent<UILabel>();
		systemMsgL.text = msg;
		systemMsg.SetActive (true);

		// ResetToBeginning before enabling restarts the fade. A message sent while the previous
		// one is fading shows at full alpha again, not partway through.
		TweenAlpha tween = systemMsg.GetComponent<TweenAlpha>();
		tween.delay = delay;
		tween.from = 1;
		tween.to = 0;
		tween.ResetToBeginning();
		tween.enabled = true;
	}

	/// <summary>
	/// Shows a pickup message with either a fellow icon in its grade frame or a relic icon without
	/// a frame. It fades after delay seconds, 3 by default.
	/// </summary>
	public void fellowRelicTakeMessage(string relicIcon,string fellowName,int grade,string msg,float delay = 3){
		string uiRootName = "UI Root";
		if(resolutionelusPortrait){
			uiRootName = "UI Root_width";
		}
		string systemMsgNodePath = string.Format("/root/{0}/uiCamera/fellowTakeMessage",uiRootName);
		GameObject systemMsg = GameObject.Find (systemMsgNodePath);

		Transform msgLabel = systemMsg.transform.FindChild("msgLabel");
		UILabel msgL = msgLabel.GetComponent<UILabel>();
		msgL.text = msg;

		Transform imgLabel = systemMsg.transform.FindChild("fellowIcon");
		UISprite msgR = imgLabel.GetComponent<UISprite>();
		Transform bgLayer = systemMsg.transform.FindChild("fellowIcon/bg");
		UISprite bgSprite = bgLayer.GetComponent<UISprite>();
		Transform edgeLayer = systemMsg.transform.FindChild("fellowIcon/edge");
		UISprite edgeSprite = edgeLayer.GetComponent<UISprite>();

		// fellowName wins when both are given. If both are empty, the sprite and frames are left
		// as the last call set them.
		if(fellowName.Length > 0){
			msgR.spriteName = fellowName;
			bgLayer.gameObject.SetActive(true);
			edgeLayer.gameObject.SetActive(true);
			setCharacterGradeFrameImg(grade,bgSprite,edgeSprite);
		}else if(relicIcon.Length > 0){
			msgR.spriteName = relicIcon;
			bgLayer.gameObject.SetActive(false);
			edgeLayer.gameObject.SetActive(false);
		}

		systemMsg.SetActive (true);

		TweenAlpha tween = systemMsg.GetComponent<TweenAlpha>();
		tween.delay = delay;
		tween.from = 1;
		tween.to = 0;
		tween.ResetToBeginning();
		tween.enabled = true;
	}
	/// <summary>
	/// Shows the amount received as msg followed by the localized "payTakeText", with the
	/// currency's icon, on the shared pay message object.
	/// </summary>
	public void payTakeMessage(globalGameData.payType type,string msg,float delay = 3){
		string uiRootName = "UI Root";
		if(resolutionelusPortrait){
			uiRootName = "UI Root_width";
		}
		string systemMsgNodePath = string.Format("/root/{0}/uiCamera/payMessage",uiRootName);
		GameObject systemMsg = GameObject.Find (systemMsgNodePath);

		string takeResult = stringMgr.instance.getJsonToStringData("payTakeText");

		Transform msgLabel = systemMsg.transform.FindChild("msgLabel");
		UILabel msgL = msgLabel.GetComponent<UILabel>();
		msgL.text = msg + takeResult;

		Transform icon = systemMsg.transform.FindChild("icon");
		if(icon){
			UISprite iconSprite = icon.GetComponent<UISprite>();
			// The icon child is optional; without it only the text changes. The pay type's enum
			// value picks the sprite through getPayIcon.
			iconSprite.spriteName = getPayIcon((int)type);
		}
		systemMsg.SetActive (true);

		TweenAlpha tween = systemMsg.GetComponent<TweenAlpha>();
		tween.delay = delay;
		tween.from = 1;
		tween.to = 0;
		tween.ResetToBeginning();
		tween.enabled = true;
	}
	/// <summary>
	/// Adds value (or goldValue for gold) to the chosen balance, stores it as a string and
	/// refreshes its display. It returns false for a type it does not handle and true otherwise.
	/// </summary>
	public bool payRise(globalGameData.payType type,long value,string goldValue = "",bool msg = false,int delay = 3){
		string userPath = "/DB/tables/user";
		// "/DB/tables/user".Substring(4) is "tables/user". That is the same node as
		// CDTables.rootJson["tables"]["user"], which is why highMapae is read there and written
		// through userData["history"].
		JSONNode userData = CDTables.instance.GetData(userPath.Substring(4));

		numUnitAlphabet gold = new numUnitAlphabet();
		numUnitAlphabet preGold = new numUnitAlphabet(userData["gold"].Value);
		int cash = userData["cash"].AsInt;
		long mapae = userData["mapae"].AsLong;
		long highmapae = CDTables.rootJson["tables"]["user"]["history"]["highMapae"].AsLong;
		long mileage = userData["mileage"].AsLong;
		long soulStone = userData["soulStone"].AsLong;
		int jungsu = userData["jungsu"].AsInt;
		int up = 0;
		long upL = 0;
		long upM = 0;
		long upH = 0;
		long upS = 0;

		// The message is shown before the balance changes. For gold the text comes from goldValue
		// in alphabet-unit form, because value is not used for gold.
		if(msg){
			string msgTxt = value.ToString();
			if(type == globalGameData.payType.gold){
				numUnitAlphabet msgGold = new numUnitAlphabet(goldValue);
				msgTxt = msgGold.getAlphabetStr();				
			}
			payTakeMessage(type,msgTxt,delay);
		}

		switch (type) {
		case globalGameData.payType.gold:
			numUnitAlphabet userGold = new numUnitAlphabet(goldValue);
			gold = preGold + userGold;

			userData ["gold"] = gold.getNumToString();
			userGoldUpdate();
			break;
		case globalGameData.payType.cash:
			// cash is stored as an int, so value is narrowed to int before it is added.
			up = (cash + (int)value);

			userData ["cash"] = (up).ToString();
			userCashUpdate();
			break;
		case globalGameData.payType.mapae:
			upM = (mapae + value);

			userData ["mapae"] = (upM).ToString();
			userMapaeUpdate();
			break;
		case globalGameData.payType.highMapae:
			upH = (highmapae + value);
			userData ["history"]["highMapae"] = (upH).ToString();
			userHighMapaeUpdate();
			break;
		case globalGameData.payType.mileage:
			upL = (mileage + value);

			userData ["mileage"] = (upL).ToString();
			break;
		case globalGameData.payType.soulStone:
			if(eventMgr.instance.currentEventStep == eventMgr.EEVENTSTEP.eventStep2 && eventMgr.instance.eventStep1Day == 2){
				//2배로 적립 
				value *= 2;
			}

			upS = (soulStone + value);

			userData ["soulStone"] = (upS).ToString();

			// During these events every soul stone gain also adds 1 to eventPay, whatever value
			// is. A gain of 5 adds 5 stones (10 on the doubled day) but 1 event point, and plays
			// the gain animation at the portal if enemyPotalObj is set.
			if(globalGameData.gameEventType == globalGameData.eventType.halloween2017 ||
				globalGameData.gameEventType == globalGameData.eventType.christmas2017 || 
				globalGameData.gameEventType == globalGameData.eventType.firstSnow2017 ||
				globalGameData.gameEventType == globalGameData.eventType.event2018){
				up = CDTables.rootJson["tables"]["user"]["history"]["eventPay"].AsInt + 1;
				CDTables.rootJson["tables"]["user"]["history"]["eventPay"].AsInt = up;
				userEventPayUpdate();
				if(enemyPotalObj){
					getUpAni((int)globalGameData.payType.eventType,"1",enemyPotalObj._damageEffectTransform.position);
				}
			}
			break;
		case globalGameData.payType.jungsu:
			up = (jungsu + (int)value);

			userData ["jungsu"] = (up).ToString();
			break;
		case globalGameData.payType.exp:
			// Experience is stored as a long under player, and userLevelUpdate reacts to the new
			// total.
			long exp = userData["player"]["exp"].AsLong;

			long up1 = exp + value;

			userData ["player"]["exp"].AsLong = up1;

			userLevelUpdate();
			break;
		case globalGameData.payType.cfBoost:
			// Booster gains are passed on to cfBoostCountUp and not stored here.
			cfBoostCountUp((int)value);
			break;
		case globalGameData.payType.eventType:
			// Event points live under history and grow by value cast to int.
			up = CDTables.rootJson["tables"]["user"]["history"]["eventPay"].AsInt + (int)value;
			CDTables.rootJson["tables"]["user"]["history"]["eventPay"].AsInt = up;
			userEventPayUpdate();
			break;
		default:
			return false;
		}
		return true;
	}
	/// <summary>
	/// This method spends currency: gold (through goldValue), cash, soulStone, mileage, jungsu and
	/// eventType subtract value, so callers pass a positive amount (mapae and highMapae, which
	/// nothing pays with, add it). When the result would be negative, a failure message is shown,
	/// false is returned and nothing is stored.
	/// </summary>
	public bool payment(globalGameData.payType type,int value,string goldValue,resultDelegate resultDelegateFn = null){
		string userPath = "/DB/tables/user";
		JSONNode userData = CDTables.instance.GetData(userPath.Substring(4));

		numUnitAlphabet gold = new numUnitAlphabet();
		numUnitAlphabet preGold = new numUnitAlphabet(userData["gold"].Value);
		int cash = userData["cash"].AsInt;
		long mapae = userData["mapae"].AsLong;
		// userData is the tables/user node, so this reads the same highMapae value that payRise
		// reads through CDTables.rootJson.
		long highmapae = userData["history"]["highMapae"].AsLong;
		long mileage = userData["mileage"].AsLong;
		long soulStone = userData["soulStone"].AsLong;
		int jungsu = userData["jungsu"].AsInt;
		int up = 0;
		long upL = 0;
		long upM = 0;
		long upH = 0;
		long upS = 0;
		switch (type) {
		case globalGameData.payType.gold:
			numUnitAlphabet userGold = new numUnitAlphabet(goldValue);
			gold = preGold - userGold;
			// A result below zero reads as zero; paying exactly all of the gold is let through.
			if(gold.IsZero() && preGold.getNumToString() != userGold.getNumToString()){
				string errorMsg = stringMgr.instance.getJsonToStringData("goldFail");
				systemMessage(errorMsg,1);
				return false;
			}
			userData ["gold"] = gold.getNumToString();

			userGoldUpdate();
			break;
		case globalGameData.payType.cash:
			// With cash 100 and value 30 this stores 70. With value 130 the result is -30, the
			// check fails and cash stays 100.
			up = (cash - value);

			if(up < 0){
				string errorMsg = stringMgr.instance.getJsonToStringData("cashFail");
				systemMessage(errorMsg,1);
				return false;
			}

			userData ["cash"] = (up).ToString();

			userCashUpdate();
			break;
		case globalGameData.payType.mapae:
			upM = (mapae + value);

			if(upM < 0){
				string errorMsg = stringMgr.instance.getJsonToStringData("mapaeFail");
				systemMessage(errorMsg,1);
				return false;
			}
			userData ["mapae"] = (upM).ToString();
			userMapaeUpdate();
			break;
		case globalGameData.payType.highMapae:
			upH = (highmapae + value);

			if(upH < 0){
				string errorMsg = stringMgr.instance.getJsonToStringData("highMapaeFail");
				systemMessage(errorMsg,1);
				return false;
			}
			userData ["history"]["highMapae"] = (upH).ToString();
			userHighMapaeUpdate();
			break;
		case globalGameData.payType.mileage:
			upL = (mileage - value);

			if(upL < 0){
				string errorMsg = stringMgr.instance.getJsonToStringData("mileageFail");
				systemMessage(errorMsg,1);
				return false;
			}
			userData ["mileage"] = (upL).ToString();
			break;
		case globalGameData.payType.soulStone:
			upS = (soulStone - value);

			if(upS < 0){
				string errorMsg = stringMgr.instance.getJsonToStringData("soulStoneFail");
				systemMessage(errorMsg,1);
				return false;
			}
			userData ["soulStone"] = (upS).ToString();
			break;
		case globalGameData.payType.jungsu:
			up = (jungsu - value);

			if(up < 0){
				string errorMsg = stringMgr.instance.getJsonToStringData("jungsuFail");
				systemMessage(errorMsg,1);
				return false;
			}
			userData ["jungsu"] = (up).ToString();
			break;
		case globalGameData.payType.eventType:
			// eventPay is read and written through the root JSON path, and the check keeps it at
			// zero or above: 5 less 5 stores 0.
			int eventPay = CDTables.rootJson["tables"]["user"]["history"]["eventPay"].AsInt;
			up = eventPay - value;

			if(up < 0){
				string errorMsg = stringMgr.instance.getJsonToStringData("eventPayFail");
				systemMessage(errorMsg,1);
				return false;
			}
			CDTables.rootJson["tables"]["user"]["history"]["eventPay"].AsInt = up;
			userEventPayUpdate();
			break;
		default:
			return false;
		}
		return true;
	}
	/// <summary>
	/// Takes count soul stones straight from the table and refreshes the gargoyle button. Only a
	/// stored count of zero or less makes it return false without changing anything.
	/// </summary>
	public bool souleStoneCount(int count){
		int soulPay = CDTables.rootJson["tables"]["user"]["soulStone"].AsInt;
		if(soulPay <= 0){
			return false;
		}
		soulPay -= count;
		CDTables.rootJson["tables"]["user"]["soulStone"].AsInt = soulPay;
		updateSouleStoneCount();
		return true;
	}
	/// <summary>
	/// Shows the current soul stone count on the gargoyle skill button.
	/// </summary>
	public void updateSouleStoneCount(){
		int soulPay = CDTables.rootJson["tables"]["user"]["soulStone"].AsInt;
		string uiRootName = "UI Root";
		if(resolutionelusPortrait){
			uiRootName = "UI Root_width";
		}
		string topUiPathName = string.Format("/root/{0}/uiCamera/main/ui/skillBtn",uiRootName);
		string gargoyleBtnPath = string.Format("{0}/skillGargoyle",topUiPathName);
		GameObject gargoyleBtn = GameObject.Find (gargoyleBtnPath);
		// The button is absent from some screens; in that case the label is left alone and the
		// method returns.
		if(gargoyleBtn == null){
			return;
		}
		Transform countLabelTr = gargoyleBtn.transform.FindChild ("countLabel");
		UILabel countLabel = countLabelTr.GetComponent<UILabel> ();			
		countLabel.text = soulPay.ToString();
		countLabelTr.gameObject.SetActive(true);
	}
}
