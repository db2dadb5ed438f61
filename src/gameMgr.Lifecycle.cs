/*
 * Runs the startup and lifetime hooks of the main game manager. Start reads the saved JSON tree
 * held by CDTables and PlayerPrefs, repairs or grants one-time data, refreshes the UI, starts the
 * timer coroutines and then asks the network manager for user data. Update swaps between portrait
 * and landscape once each time setResolutionelusPortraitBtn raises the switch flag. The other
 * members fill shop slots, apply mail and coupon rewards, grant hot-time cash, spend
 * connection-boost charges, and upgrade or show saint dungeon stats. Paths such as
 * "/DB/tables/user/x" are passed with their first four characters cut off, and many methods write
 * back into the same tree through the nodes they get.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using System;
using System.Security.Cryptography;
using DMSimpleJSON;
using System.Xml.Serialization;
using System.Linq;

using UnityEngine.Advertisements;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;


public partial class gameMgr : MonoBehaviour
{	
	/// <summary>
	/// Order matters here: addNewJsonKey runs before any table read, the relic cleanup runs before
	/// the auto-skill check near the end, and the user data request is the last step.
	/// </summary>
	void Start () 
	{		
		isChe = false;
		addNewJsonKey();
		gameEventCheck();

		// PlayerPrefs.GetInt returns 0 for a key that was never set. So a stored 0, including on a
		// fresh install, turns the damage effect and speech on, and any other value turns them
		// off.
		int option = PlayerPrefs.GetInt (globalGameData.damageOnOff);
		if (option == 0) { isDamageEffectOn = true; } else { isDamageEffectOn = false; }
		option = PlayerPrefs.GetInt (globalGameData.speechOnOff);
		if (option == 0) { isSpeechOn = true; } else { isSpeechOn = false; }
		relicSortState = PlayerPrefs.GetInt (globalGameData.relicSort);
				
		checkFellowBestUpgrade();

		string directPath = "/DB/tables/user/eventInfo";
		// Substring(4) drops the leading "/DB/", so this reads "tables/user/eventInfo". The stored
		// step integer is cast straight to the event step enum.
		JSONNode tempNode = CDTables.instance.GetData (directPath.Substring(4));
		int stepInt = tempNode["eventStep"].AsInt;
		eventMgr.instance.currentEventStep = (eventMgr.EEVENTSTEP)stepInt;

		// Local seconds are the last connect time shifted by utcTime hours; with utcTime 9 this
		// adds 32400 seconds.
		LOCAL_SECOND = CDTables.rootJson ["tables"] ["user"] ["lastConnectTime"].AsInt + (3600 * utcTime);

		//최초시작시 캐시지급
		if(CDTables.rootJson ["tables"] ["user"] ["history"] ["bestStageCash"].AsBool == false)
		{
			// The flag is set before the payment, so this cash grant happens once per save.
			CDTables.rootJson ["tables"] ["user"] ["history"] ["bestStageCash"].AsBool = true;
			directPath = "/DB/tables/user/bestStage";
			JSONNode tempDBData = CDTables.instance.GetData (directPath.Substring(4));
			int targetStage = int.Parse( tempDBData.Value );

			// Stages up to 500 pay one cash each, and each stage above 500 pays two. A best stage
			// of 300 gives 300; a best stage of 700 gives 500 + 200 * 2 = 900.
			int cashValue = 0;
			int overStage = targetStage - 500;
			if(overStage > 0)
			{
				cashValue += overStage * 2;
				cashValue += 500;
			}
			else
			{
				cashValue = targetStage;
			}
			payRise(globalGameData.payType.cash, cashValue, string.Empty, true, 5);
		}
		
		// The IAP helper gets the saved user id before the store slots are set up in iapInitialize
		// further down.
		MadIAP.instance.userId = CDTables.rootJson ["tables"] ["user"] ["id"].Value;

		globalGameData.mainTitleScene = false;
		globalGameData.loadGusetID = false;
		resolutionelusPortrait = false;		

		if( globalGameData.cheVer )
		{
			systemMessage(utcTime + " : utcTime", 7f);
		}

		directPath = "/DB/tables/user/relic";
		JSONNode directValue = CDTables.instance.GetData (directPath.Substring(4));
		JSONClass userRelic = directValue as JSONClass;

		directPath = "/DB/relicInfo/relicArray";
		JSONNode tempValue = CDTables.instance.GetData (directPath.Substring(4));
		JSONArray relicTable = tempValue.AsArray;

		string relicKey = string.Empty;
		int relicKeyIndex = 0;

		List<string> noObjectKeys = new List<string>();

		// Drops bad relic entries. int.Parse throws on a key that is not a number. A negative key
		// is removed on the spot, and i is stepped back so the entry that slides into slot i is
		// not skipped.
		if(userRelic != null)
		{
			for( int i = 0; i < userRelic.Count; i++)
			{
				relicKey = userRelic.GetKey(i);
				relicKeyIndex = int.Parse (relicKey);

				if(relicKeyIndex < 0)
				{					
					userRelic.Remove(i);
					i--;
				}
				else if(relicTable.Count <= relicKeyIndex)
				{
					// Keys at or past the relic table length are collected here and removed by key
					// after the loop, so the index walk is not disturbed.
					noObjectKeys.Add(relicKey);
				}
			}

			for( int i = 0; i < noObjectKeys.Count;i++)
			{
				userRelic.Remove(noObjectKeys[i]);
			}
		}

		animalDungeonOneCheck();
		saintDungeonKeyNameCheck();
		checkBouCostumCount();

		dayInit(false);

		// userCfBoostCheck sets gameCfBuf from the saved boost count before the stage starts
		// below.
		userCfBoostCheck();
		userConnectRewardCheck();
		hotTimeCheck();

		changeWidthUi();

		skillCoolTimeCheck("skillFire");
		skillCoolTimeCheck("skillIce");
		skillCoolTimeCheck("skillPoison");
		skillCoolTimeCheck("skillStun");
		skillCoolTimeCheck("skillSummon");
		skillCoolTimeCheck("skillGargoyle");

		setFellowInfo();


		//스토리 관리
		int firstStart = CDTables.rootJson ["tables"] ["user"] ["history"] ["firstStart"].AsInt;
		// A firstStart of 0 marks a new save: it is set to 1 and the story opens at scene 0
		// instead of a stage. Every later launch goes straight to startStage.
		if(firstStart == 0)
		{
			CDTables.rootJson ["tables"] ["user"] ["history"] ["firstStart"].AsInt = 1;
			storyManager.instance.sceneStart(0);
		}
		else
		{
			startStage();
		}

		// localCurrentTime is started by name so that currentTimeReStart can stop it by the same
		// string. The other coroutines are started from IEnumerator values.
		StartCoroutine ("localCurrentTime");
		StartCoroutine (questIng());
		StartCoroutine (dungeonInitTime());	

		userMapaeUpdate();
		userHighMapaeUpdate();
		userCashUpdate();
		userGoldUpdate();
		userEventPayUpdate();

		// userStoneLevelUpdate runs only while this flag is false; after that the flag stays true
		// in the saved tree.
		if(CDTables.rootJson ["tables"] ["user"] ["history"] ["stoneDefenceFirstResult"].AsBool == false)
		{
			CDTables.rootJson ["tables"] ["user"] ["history"] ["stoneDefenceFirstResult"].AsBool = true;
			userStoneLevelUpdate();
		}
		
		packageDungeonOpenUi();
		
		// Spawns a player model at the costume panel anchor for the free-view preview, sets it to
		// idle and marks its start animation.
		GameObject freeViewObject = GameObject.Find("/root/UI Root/uiCamera/main/ui/dungeonPanel/cosPanel/bg/postion");
		GameObject freeViewPlayerObject = loadPlayerModelPrefab(freeViewObject.transform.position);
		playerFreeViewObj = freeViewPlayerObject.GetComponent<playerCtrl>();
		playerFreeViewObj._characterCtrl._aniMgr.setIdleAni();
		playerFreeViewObj._characterCtrl._playerStartAni = true;
		checkAllEvent();

		iapInitialize();

		// Purchases left unconsumed are handled right after the store slots are set up by
		// iapInitialize.
		if(IAPMgr.instance._notYetConsumeIdList.Count > 0)
		{
			startRunNotYetConsum();
		}

		fellowSortState = PlayerPrefs.GetInt (globalGameData.fellowSort);

		achievementBtnNewImgCheck();

		noConnectResult();

		userStatPointUpdate();

		StartCoroutine (checkMail());

		GameObject GPGBtn = GameObject.Find ("/root/UI Root/uiCamera/main/topUi/gpgBtn/btn");
		string spriteName01 = "18_google-icon_bt_00";
		UIButton GPGBtn_Ctrl = GPGBtn.GetComponent<UIButton>();
		GPGBtn_Ctrl.normalSprite = spriteName01;

		// Options 1, 2 and 3 map to sizes 0.8, 1 and 1.2. A stored 0 (never set) or any other
		// value keeps 1.
		option = PlayerPrefs.GetInt (globalGameData.cameraSizeOption);
		float cameraSizeValue = 1f;
		switch(option)
		{
			case 1 : cameraSizeValue = 0.8f; break;
			case 2 : cameraSizeValue = 1f; break;
			case 3 : cameraSizeValue = 1.2f; break;
		}
		cameraSizeChanging(cameraSizeValue);

		autoSkillLabel.text = stringMgr.instance.getJsonToStringData ("autoSkill");
		widthAutoSkillLabel.text = stringMgr.instance.getJsonToStringData ("autoSkill");
		// As with the other switches, a stored 0 or a key that was never set starts auto skill on.
		option = PlayerPrefs.GetInt (globalGameData.autoSkillOnOff);
		if(option == 0)
		{ autoSkillStart(true); }
		else
		{ autoSkillStart(false); }

		// Auto skill is shown only when relic 67 has a level above 0. This reads the relic object
		// after the cleanup above; a save without one has no relic 67.
		if (userRelic != null && userRelic ["67"] ["lv"].AsInt > 0)
		{
			autoSkillView(true);
		}
		else
		{
			autoSkillView(false);
		}

		CDnetworkMgr.instance.requsetGetUserData(false, true);
	}

	/// <summary>
	/// Finds the fellow with the highest upgradeValue and logs its prefab name, grade letter, level
	/// and upgrade value as an analytics event. Only a strictly greater value replaces the best, so
	/// ties go to the earlier entry.
	/// </summary>
	void checkFellowBestUpgrade()
	{
		string directPath = "/DB/tables/user/fellowInfo/fellowList";
		JSONNode tempNode = CDTables.instance.GetData (directPath.Substring(4));
		JSONArray tempArray = tempNode.AsArray;

		int bestValue = 0;
		int checkValue = 0;
		int grade = 0;
		int level = 0;
		string name = string.Empty;

		for (int i = 0; i < tempNode.Count; i++) 
		{
			checkValue = tempArray[i] ["upgradeValue"].AsInt;
			if(bestValue < checkValue)
			{
				bestValue = checkValue;
				name = tempArray[i]["prefab"].Value;
				grade = tempArray[i]["grade"].AsInt;
				level = tempArray[i]["level"].AsInt;
			}
		}

		// If no fellow has an upgradeValue of at least 1, nothing is logged.
		if(bestValue < 1){ return; }

		string gradeName = string.Empty;
		// Grades 1 to 6 map to the letters C, B, A, S, R and U. Grade 7, grade 8 and any other
		// value log an empty grade.
		switch(grade)
		{
			case 1 : gradeName = "C"; break;		//커몬
			case 2 : gradeName = "B"; break;	//언커먼 (레어)
			case 3 : gradeName = "A"; break;		//레어(슈퍼레어)
			case 4 : gradeName = "S"; break;	//에픽 (하이퍼 레어) - 슈퍼
			case 5 : gradeName = "R" ; break; 	//슈퍼 에픽 (하이퍼슈퍼레어) - 슈퍼
			case 6 : gradeName = "U"; break; 	//신화 (울트라 레어) 최상급 일러
			
			case 7 : break;		//에프 - 도서관 점령자
			case 8 : break;		//에펙 길드 동료
			default : gradeName = string.Empty; break;
		}

		// The stored level is shown plus one, so a saved level of 0 appears as 1.
		string eventLabel = string.Format("이름:{0},등급:{1},레벨:{2}, 강화:+{3}", name, gradeName, level+1, bestValue);
		googleAnalyticsMgr.instance._ga.LogEvent("fellow", "upgrade", eventLabel, 0);
	}
	
	/// <summary>
	/// Shows the offline result popup once when: any former-life mission value is above 0, the
	/// saved resultTime is over ten minutes, bestStage is above 1, and the popup has not been shown
	/// since the last resume.
	/// </summary>
	public void noConnectResult()
	{
		string directPath = "/DB/playData/formerLife";
		JSONNode directValue = CDTables.instance.GetData (directPath.Substring(4));
		
		int noramlMap = directValue ["normalFormerLifeMission"].AsInt;
		int cashMap = directValue ["cashFormerLifeMission"].AsInt;
		int transcendMap = directValue ["transcendFormerLifeMission"].AsInt;
		if(noramlMap > 0 || cashMap > 0 || transcendMap > 0)
		{
			int resultTimeSec = CDTables.rootJson ["tables"] ["user"] ["resultTime"].AsInt;	
			// This uses integer division. 659 seconds gives 10 minutes and fails the check; 660
			// gives 11 and passes.
			int resultTimeMin = resultTimeSec / 60;
			if(resultTimeSec > 0 && resultTimeMin > 10 && bestStage > 1 && !noConnectResultCheck)
			{
				// noConnectResultCheck blocks repeats until OnApplicationPause clears it on
				// resume.
				noConnectResultCheck = true;
				loadNotConnectResultPopupPopupPrefab();
			}
		}
	}

	/// <summary>
	/// After a five-second wait, it marks jpCashComplete, shows the notice and then grants 300
	/// cash. The flag is written before the payment.
	/// </summary>
	IEnumerator jpCashReward()
	{
		yield return new WaitForSeconds(5f);
		CDTables.rootJson ["tables"] ["user"] ["history"] ["jpCashComplete"].AsBool = true;
		loadNoticePopupPrefab("事前予約報酬で３００宝石を獲得しました。", null);
		payRise(globalGameData.payType.cash, 300, string.Empty, false, 3);
	}


	/// <summary>
	/// Waits two seconds before asking the network manager for the mail list.
	/// </summary>
	IEnumerator checkMail()
	{
		yield return new WaitForSeconds(2f);
		CDnetworkMgr.instance.requsetGetMailList();
	}

	/// <summary>
	/// Applies one mail or coupon item. A positive payValue goes to payRise for the listed pay
	/// types; then each flag or count field in the item triggers its grant. A mail popup follows
	/// only for items that are not coupons.
	/// </summary>
	public void getMailComplete(JSONNode item, string message, bool coupon = false)
	{
		// conformPayLoadCount is always true, so coupon == conformPayLoadCount passes the coupon
		// flag itself as the fourth argument to payRise.
		bool conformPayLoadCount = true;
		int payType = item["payType"].AsInt;
		long payValue = item["payValue"].AsLong;

		if(payValue > 0)
		{
			globalGameData.payType checkPayType = (globalGameData.payType)payType;
			switch(checkPayType)
			{
				// Gold is passed as a string in the third argument with a numeric amount of 0,
				// unlike the other types. A payType outside this list grants nothing.
				case globalGameData.payType.gold : payRise (checkPayType, 0, payValue.ToString (), false, 3); break;
				case globalGameData.payType.cash : payRise (checkPayType, payValue, string.Empty, coupon == conformPayLoadCount, 3);break;
				case globalGameData.payType.mapae : payRise (checkPayType, payValue, string.Empty, coupon == conformPayLoadCount, 3);break;
				case globalGameData.payType.mileage : payRise (checkPayType, payValue, string.Empty, coupon == conformPayLoadCount, 3);break;
				case globalGameData.payType.soulStone : payRise (checkPayType, payValue, string.Empty, coupon == conformPayLoadCount, 3);break;
				case globalGameData.payType.jungsu : payRise (checkPayType, payValue, string.Empty, coupon == conformPayLoadCount, 3);break;
				case globalGameData.payType.exp : payRise (checkPayType, payValue, string.Empty, coupon == conformPayLoadCount, 3);break;
				case globalGameData.payType.cfBoost : payRise(checkPayType, payValue, string.Empty, coupon == conformPayLoadCount, 3); break;
				case globalGameData.payType.eventType : payRise(checkPayType, payValue, string.Empty, coupon == conformPayLoadCount, 3); break;
				case globalGameData.payType.highMapae : payRise(checkPayType, payValue, string.Empty, coupon == conformPayLoadCount, 3); break;
			}
		}

		int package1 = item["package1"].AsInt;
		int package2 = item["package2"].AsInt;
		int package3 = item["package3"].AsInt;
		int indieBook = item["indie_book"].AsInt;
		int gameSpeed = item["gameSpeed"].AsInt;
		int speedGameReset = item["speedGameReset"].AsInt;

		int cfBoost = item["cfBoost"].AsInt;
				
		string fellowName = item["fellowName"].Value;

		int relic = item["relic"].AsInt;

		int fixedCharge = item["fixedCharge"].AsInt;

		// The package, book and fixed-charge flags act only when they are exactly 1. gameSpeed and
		// cfBoost act when positive and pass their value on.
		if(package1 == 1)
		{
			iapCharacterPackage1(true);
		}
		
		if(package2 == 1)
		{
			iapCharacterPackage2(true);
		}
		
		if(package3 == 1)
		{
			iapCharacterPackage3(true);
		}

		if(indieBook == 1)
		{
			iapIndieBook(true);
		}

		if(gameSpeed > 0)
		{
			iapSpeedGameStart(gameSpeed);
		}

		if(speedGameReset == 1)
		{
			speedGameResetStart();
		}

		if(cfBoost > 0)
		{
			cfBoostCountUp(cfBoost);
		}
		
		if(fixedCharge == 1)
		{
			iapFixedCharge(true);
		}

		// A fellow name grants that fellow. Coupons get no mail popup, so for a coupon a message
		// with the fellow's translated name is shown as well.
		if(fellowName.Length > 0)
		{
			addTakeFellow(fellowName);
			if(coupon)
			{
				int grade = 0;
				string charName = string.Empty;
				getFellowInfo(fellowName, out grade, out charName);
				string takeMsg = stringMgr.instance.getJsonToStringData ("fellowTakeMsg");
				fellowRelicTakeMessage(string.Empty, fellowName, grade, charName + takeMsg, 3f);
			}
		}

		if(relic > 0)
		{
			// relic holds the relic index plus one, so 0 means no relic and 1 adds relic 0.
			relicAdd(relic - 1);
		}

		item = null;
		if(!coupon)
		{
			loadMailPopupPrefab(message);
		}
	}

	/// <summary>
	/// Grants each of two daily hot-time cash rewards when lastConnectTime falls inside its window
	/// and the user's matching hotTime flag is still 0. The flag is then set to "1", so that flag
	/// does not pay again while it stays set.
	/// </summary>
	public void hotTimeCheck()
	{
		int connectionTime = CDTables.rootJson ["tables"] ["user"] ["lastConnectTime"].AsInt;
		// This gives seconds since the start of the day from the raw lastConnectTime, without the
		// utcTime shift used for LOCAL_SECOND; for example, 90000 becomes 3600.
		int tempTime = connectionTime % 86400;

		string directPath = "/DB/playData/time";
		JSONNode dbData = CDTables.instance.GetData (directPath.Substring(4));

		int hotTimeStartSec1 = dbData["hotTimeStartSec1"].AsInt;
		int hotTimeEndSec1 = dbData["hotTimeEndSec1"].AsInt;
		
		int hotTimeStartSec2 = dbData["hotTimeStartSec2"].AsInt;
		int hotTimeEndSec2 = dbData["hotTimeEndSec2"].AsInt;

		directPath = "/DB/tables/user/hotTime1";
		string tempStr = string.Empty;
		JSONNode userData1 = CDTables.instance.GetData (directPath.Substring(4));
		// Both ends of each window are inclusive. The two windows are checked independently, so
		// one call can pay both and show two notices.
		if(userData1.AsInt == 0 && tempTime >= hotTimeStartSec1 && tempTime <= hotTimeEndSec1)
		{
			userData1.Value = "1";

			directPath = "/DB/playData/time/hotTimeRewardCash1";
			JSONNode rewardCashNode = CDTables.instance.GetData (directPath.Substring(4));
			int rewardCash = rewardCashNode.AsInt;
			payRise(globalGameData.payType.cash, rewardCash, string.Empty, false, 3);

			tempStr = string.Format(stringMgr.instance.getJsonToStringData ("hotTimeRewardStr"), rewardCash);
			loadNoticePopupPrefab(tempStr, null);
		
		}

		directPath = "/DB/tables/user/hotTime2";
		JSONNode userData2 = CDTables.instance.GetData (directPath.Substring(4));
		if(userData2.AsInt == 0 && tempTime >= hotTimeStartSec2 && tempTime <= hotTimeEndSec2)
		{
			userData2.Value = "1";
			
			directPath = "/DB/playData/time/hotTimeRewardCash2";
			JSONNode rewardCashNode = CDTables.instance.GetData (directPath.Substring(4));
			int rewardCash = rewardCashNode.AsInt;
			payRise(globalGameData.payType.cash, rewardCash, string.Empty, false, 3);
			
			tempStr = string.Format(stringMgr.instance.getJsonToStringData ("hotTimeRewardStr"), rewardCash);
			loadNoticePopupPrefab(tempStr, null);
		}
	}

	/// <summary>
	/// Fills every shop slot from the store metadata. Each of the three character packages shows
	/// its sold-out overlay when its iapBuy flag is 1, and a true IAPFail node disables every slot.
	/// </summary>
	public void iapInitialize()
	{
		string directPath = "/DB/IAPFail";
		JSONNode tempNode = CDTables.instance.GetData (directPath.Substring(4));
		bool iapFail = false;
		// If the IAPFail node is null, iapFail stays false.
		if (tempNode != null) { iapFail = tempNode.AsBool; }

		GameObject root = GameObject.Find ("/root/UI Root/uiCamera/main/ui/shopPanel/shopScroll");

		int iapBuy1 = CDTables.rootJson ["tables"] ["user"] ["iapBuy"] ["package1"].AsInt;
		int iapBuy2 = CDTables.rootJson ["tables"] ["user"] ["iapBuy"] ["package2"].AsInt;
		int iapBuy3 = CDTables.rootJson ["tables"] ["user"] ["iapBuy"] ["package3"].AsInt;
		shopInitialize (root, "shop2", "gameSpeedUp", iapFail);
		shopInitialize (root, "shop3", "autoGameUp", iapFail);
		shopInitialize (root, "shop4", "cfRewardUp", iapFail);

		shopInitialize (root, "shop5", "characterPackage1", iapFail, 	iapBuy1 == 1);
		shopInitialize (root, "shop6", "characterPackage2", iapFail,	iapBuy2 == 1);
		shopInitialize (root, "shop7", "characterPackage3", iapFail, iapBuy3 == 1);
		
		shopInitialize (root, "shop8", "cash1", iapFail);
		shopInitialize (root, "shop9", "cash2", iapFail);
		shopInitialize (root, "shop10", "cash3", iapFail);
		shopInitialize (root, "shop11", "cash4", iapFail);

		shopInitialize (root, "shop12", "fixedCharge", iapFail);

		shopInitialize (root, "shop13", "gameSUpExtend", iapFail);

		// Writes the current cfBoostCount into its label after the slots are built.
		cfBoostCountTextUpdate();
	}

	/// <summary>
	/// Acts only when resolutionelusSwitch is set, clears it, and rebuilds the UI for the
	/// orientation held in resolutionelusPortrait. True moves to the width UI root at 1280x720
	/// landscape; false returns to the portrait root at 720x1280.
	/// </summary>
	void Update ()
	{
		if(resolutionelusPortrait == true && resolutionelusSwitch == true)
		{
			uiCamera.SetActive(false);
			widthUi.SetActive(true);
			resolutionelusSwitch = false;
			// The black background, warning, fever bar, auto time label and speed label fields are
			// re-pointed to objects under the newly active root, because the other root has just
			// been deactivated.
			UIRoot uiroot = GameObject.Find("/root/game Root").GetComponent<UIRoot>();
			uiroot.manualWidth = 1280;
			uiroot.manualHeight = 720;
			// offsetY is 257 in landscape and 0 in portrait.
			offsetY = 257f;
			nextStageBlackBg = GameObject.Find("/root/UI Root_width/uiCamera/nextStageEffect");
			nextStageBlackBg.SetActive(false);
			warningBg = GameObject.Find("/root/UI Root_width/uiCamera/warningMessage");
			feverBar.transform.parent = GameObject.Find("UI Root_width").transform;
			feverBar.transform.localPosition = new Vector3(-182f, 412f, 0f);
			feverBar.transform.localScale = new Vector3(0.741f, 0.741f, 0.741f);
			string findStr = string.Format ("/root/UI Root_width/uiCamera/main/ui/autoGameBtn/timeLabel");
			autoTimeLabel = GameObject.Find (findStr).GetComponent<UILabel> ();
			findStr = string.Format ("/root/UI Root_width/uiCamera/main/ui/speedBtn/speedLabel");
			gameSpeedLabel = GameObject.Find (findStr).GetComponent<UILabel> ();

			changeWidthUi();
			dungeonManager.instance.dungeonUIChange(isDungeon);

			Screen.orientation = ScreenOrientation.LandscapeLeft;
			// Height and width are passed swapped, so the current screen size is turned to the new
			// orientation.
			Screen.SetResolution(Screen.height, Screen.width, true); 
		}
		else if(resolutionelusPortrait == false && resolutionelusSwitch == true)
		{
			uiCamera.SetActive(true);
			widthUi.SetActive(false);
			resolutionelusSwitch = false;
			UIRoot uiroot = GameObject.Find("/root/game Root").GetComponent<UIRoot>();
			uiroot.manualWidth = 720;
			uiroot.manualHeight = 1280;
			offsetY = 0f;
			nextStageBlackBg = GameObject.Find("/root/UI Root/uiCamera/nextStageEffect");
			nextStageBlackBg.SetActive(false);
			warningBg = GameObject.Find("/root/UI Root/uiCamera/warningMessage");
			feverBar.transform.parent = GameObject.Find("UI Root").transform;
			feverBar.transform.localPosition = new Vector3(-104f, 560f, 0f);
			feverBar.transform.localScale = new Vector3(0.741f, 0.741f, 0.741f);
			
			string findStr = string.Format ("/root/UI Root/uiCamera/main/ui/autoGameBtn/timeLabel");
			autoTimeLabel = GameObject.Find (findStr).GetComponent<UILabel> ();
			findStr = string.Format ("/root/UI Root/uiCamera/main/ui/speedBtn/speedLabel");
			gameSpeedLabel = GameObject.Find (findStr).GetComponent<UILabel> ();

			changeWidthUi();
			dungeonManager.instance.dungeonUIChange(isDungeon);

			Screen.orientation = ScreenOrientation.Portrait;
			Screen.SetResolution(Screen.height, Screen.width, true); 
		}
	}

	/// <summary>
	/// Sets the camera size and moves the slider to match, using slider = 1 - (size - 0.2). A size
	/// of 0.8 gives 0.4, 1 gives 0.2 and 1.2 gives 0.
	/// </summary>
	public void cameraSizeChanging(float size)
	{
		cameraSize.orthographicSize = size;
		cameraSlider.value = 1 - (size - 0.2f);
	}
	/// <summary>
	/// This is the inverse of cameraSizeChanging: size = 0.2 + (1 - slider). A slider at 0.4 gives
	/// 0.8, and the range 0 to 1 gives sizes 1.2 down to 0.2.
	/// </summary>
	public void changeCameraSize()
	{
		cameraSize.orthographicSize = 0.2f + (1 - cameraSlider.value);
	}

	/// <summary>
	/// Refreshes the speed and auto timers and all six skill buttons; the soul stone count is
	/// updated only when DHVer is set. Start and both branches of Update call this after the UI
	/// root is chosen.
	/// </summary>
	void changeWidthUi()
	{
		if(globalGameData.DHVer)
		{
			updateSouleStoneCount();
		}
		userSpeedTimeCheck ();
		userAutoTimeCheck ();

		skillBtnInit("skillFire");
		skillBtnInit("skillIce");
		skillBtnInit("skillPoison");
		skillBtnInit("skillStun");
		skillBtnInit("skillSummon");
		skillBtnInit("skillGargoyle");
	}

	/// <summary>
	/// Fills the slot named name under shopPath with the price, title, comment, icon and click
	/// handler for iapName. It returns at once if that slot is absent; otherwise the child lookups
	/// below expect btn/value, title, comment, btn, soltBtn and shopIcon under it.
	/// </summary>
	void shopInitialize(GameObject shopPath, string name, string iapName, bool fail, bool soltOut = false)
	{	
		ProductMetadata productMetadata = IAPMgr.instance.getIAPProductMetadata(iapName);

		Transform btnValueTr = null;
		Transform btnTitleTr = null;
		Transform btnCommentTr = null;
		Transform btnTr = null;
		Transform soltBtnTr = null;

		Transform iapIconTr = null;

		Transform tempTr = shopPath.transform.FindChild(name);
		if(tempTr == null)
		{ return; }
		
		btnValueTr = tempTr.FindChild("btn/value");
		UILabel btnValueLabel = btnValueTr.GetComponent<UILabel>();
		// The price text is payStr followed by the store's localized price. Several cases below
		// replace it with the view label, and a failure replaces it again.
		btnValueLabel.text = globalGameData.payStr + productMetadata.localizedPriceString;

		btnTitleTr = tempTr.transform.FindChild("title");
		UILabel btnTitleLabel = btnTitleTr.GetComponent<UILabel>();
		btnTitleLabel.text = productMetadata.localizedTitle;

		btnCommentTr = tempTr.transform.FindChild("comment");
		UILabel btnCommentLabel = btnCommentTr.GetComponent<UILabel>();
		
		btnTr = shopPath.transform.FindChild(name + "/btn");
		UIButton checkBtn = btnTr.GetComponent<UIButton>();

		soltBtnTr = shopPath.transform.FindChild(name + "/soltBtn");
		// soltOut only shows the sold-out overlay; the buy button stays enabled and wired.
		soltBtnTr.gameObject.SetActive(soltOut);
		gameObjectSetMgr.instance.setGameObjectLabel(soltBtnTr, stringMgr.instance.getJsonToStringData ("soldOut"));

		iapIconTr = shopPath.transform.FindChild(name + "/shopIcon");
		UISprite iapIconSprite = iapIconTr.GetComponent<UISprite>();

		string iconName = string.Empty;

		// Clearing first keeps repeated calls from stacking click handlers on the same button.
		checkBtn.onClick.Clear();

		string baseStr = string.Empty;

		switch(iapName)
		{
			case "autoGameUp":
				iconName = "00_AUTO";
				string directPath = "/DB/playData/time";
				JSONNode timeDBData = CDTables.instance.GetData (directPath.Substring(4));
				int autoTimeToTimeSec = timeDBData["autoTimeToTimeSec"].AsInt;
				int autoTime = timeDBData["autoTime"].AsInt;	

				directPath = "/DB/tables/user/player/autoTimeLv";
				JSONNode autoTimeLv = CDTables.instance.GetData (directPath.Substring(4));
				// The title shows the next level (saved level + 1) and the seconds each level
				// adds.
				btnTitleLabel.text = string.Format (stringMgr.instance.getJsonToStringData ("autoGameTitle"), autoTimeLv.AsInt + 1 , autoTimeToTimeSec);

				checkBtn.onClick.Add(new EventDelegate(autoGameTimeUp));	

				// This is the current maximum auto time: autoTime + autoTimeToTimeSec * level. For
				// example, 300 + 60 * 2 = 420 seconds.
				string maxTime = (autoTime + (autoTimeToTimeSec * autoTimeLv.AsInt)).ToString ();
				btnCommentLabel.text = stringMgr.instance.getJsonToStringData ("autoGameComment") + maxTime + stringMgr.instance.getJsonToStringData ("sec");

				break;

			case "cash1":
				iconName = "00_cash60";
				btnTitleLabel.text = stringMgr.instance.getJsonToStringData ("shoptitle6");
				checkBtn.onClick.Add(new EventDelegate(cashIAPBtn1));
				baseStr = "shopComment1";
				btnCommentLabel.text = stringMgr.instance.getJsonToStringData (baseStr);
				break;

			case "cash2":
				iconName = "00_cash150";
				btnTitleLabel.text = stringMgr.instance.getJsonToStringData ("shoptitle7");
				checkBtn.onClick.Add(new EventDelegate(cashIAPBtn2));
				baseStr = "shopComment1";
				btnCommentLabel.text = stringMgr.instance.getJsonToStringData (baseStr);
				break;
			case "cash3":
				iconName = "00_cash600";
				btnTitleLabel.text = stringMgr.instance.getJsonToStringData ("shoptitle8");
				checkBtn.onClick.Add(new EventDelegate(cashIAPBtn3));
				baseStr = "shopComment1";
				btnCommentLabel.text = stringMgr.instance.getJsonToStringData (baseStr);
				break;
			case "cash4":
				iconName = "00_cash2200";
				btnTitleLabel.text = stringMgr.instance.getJsonToStringData ("shoptitle9");
				checkBtn.onClick.Add(new EventDelegate(cashIAPBtn4));
				baseStr = "shopComment1";
				btnCommentLabel.text = stringMgr.instance.getJsonToStringData (baseStr);
				break;

			case "gameSpeedUp":
				iconName = "00_X2";
				btnTitleLabel.text = stringMgr.instance.getJsonToStringData ("shoptitle1");
				checkBtn.onClick.Add(new EventDelegate(IAPgameSpeedBtn));
				baseStr = "shopComment1";
				btnCommentLabel.text = stringMgr.instance.getJsonToStringData (baseStr);
				break;

			case "gameSUpExtend":
				iconName = "00_X2";
				btnTitleLabel.text = stringMgr.instance.getJsonToStringData ("shoptitle11");
				checkBtn.onClick.Add(new EventDelegate(IAPgameSpeedExtendBtn));
				baseStr = "shopComment1";
				btnCommentLabel.text = stringMgr.instance.getJsonToStringData (baseStr);
				break;

			case "cfRewardUp":
				iconName = "00_booster";				
				btnTitleLabel.text = stringMgr.instance.getJsonToStringData ("shoptitle2");
				btnValueLabel.text = stringMgr.instance.getJsonToStringData ("viewBtn");				
				checkBtn.onClick.Add (new EventDelegate (loadIapCfBoostPopupPrefab));
				baseStr = "shopComment2";
				btnCommentLabel.text = stringMgr.instance.getJsonToStringData (baseStr);
				break;

			case "characterPackage1":
				btnTitleLabel.text = stringMgr.instance.getJsonToStringData ("shoptitle3");
				btnValueLabel.text = stringMgr.instance.getJsonToStringData ("viewBtn");
				iconName = "00_Beginner";
				checkBtn.onClick.Add(new EventDelegate(loadIapPackage1PopupPrefab));
				baseStr = "shopComment3";
				btnCommentLabel.text = stringMgr.instance.getJsonToStringData (baseStr);
				
				break;
			case "characterPackage2":
				btnTitleLabel.text = stringMgr.instance.getJsonToStringData ("shoptitle4");
				btnValueLabel.text = stringMgr.instance.getJsonToStringData ("viewBtn");
				iconName = "00_Intermediate";
				checkBtn.onClick.Add(new EventDelegate(loadIapPackage2PopupPrefab));
				baseStr = "shopComment4";
				btnCommentLabel.text = stringMgr.instance.getJsonToStringData (baseStr);
				break;
			case "characterPackage3":
				btnTitleLabel.text = stringMgr.instance.getJsonToStringData ("shoptitle5");
				btnValueLabel.text = stringMgr.instance.getJsonToStringData ("viewBtn");
				iconName = "00_special";				
				checkBtn.onClick.Add (new EventDelegate (loadIapPackage3PopupPrefab));
				baseStr = "shopComment5";
				btnCommentLabel.text = stringMgr.instance.getJsonToStringData (baseStr);
				break;
				
			case "fixedCharge":
				btnTitleLabel.text = stringMgr.instance.getJsonToStringData ("shoptitle10");
				btnValueLabel.text = stringMgr.instance.getJsonToStringData ("viewBtn");
				iconName = "04_fixedicon_1";
				checkBtn.onClick.Add(new EventDelegate(loadIapFixedChargePopupPrefab));
				baseStr = "shopComment6";
				btnCommentLabel.text = stringMgr.instance.getJsonToStringData (baseStr);
				break;
		}

		// A failure overrides the price and comment set above and disables the button, but the
		// icon is still set afterward.
		if(fail == true)
		{
			checkBtn.isEnabled = false;
			btnValueLabel.text = stringMgr.instance.getJsonToStringData ("iapFail1");
			btnCommentLabel.text = stringMgr.instance.getJsonToStringData ("iapFail2");
		} 
		iapIconSprite.spriteName = iconName;					
	}

	void cfBoostCountTextUpdate()
	{
		int cfBoostCount = CDTables.rootJson ["tables"] ["user"] ["cfBoostCount"].AsInt;
		string countString = stringMgr.instance.getJsonToStringData("cfBoostCountText") + cfBoostCount.ToString ();
		cfBoostCountLabel.text = countString;
	}

	/// <summary>
	/// Chooses the boosted multiplier while at least one boost charge remains, and the original
	/// multiplier otherwise.
	/// </summary>
	public void userCfBoostCheck()
	{	
		int cfBoostCount = CDTables.rootJson ["tables"] ["user"] ["cfBoostCount"].AsInt;
		if(cfBoostCount <= 0)
		{
			gameCfBuf = globalGameData.cfBufOriginValue;
		}
		else
		{
			gameCfBuf = globalGameData.cfBufValue;
		}
	}

	/// <summary>
	/// Spends one boost charge. With none left, it only resets the multiplier. Otherwise it
	/// decrements and saves the count, then updates the label.
	/// </summary>
	void cfBoostRewardUse()
	{
		int cfBoostCount = CDTables.rootJson ["tables"] ["user"] ["cfBoostCount"].AsInt;
		if(cfBoostCount <= 0)
		{
			gameCfBuf = globalGameData.cfBufOriginValue;
			return ;
		}

		cfBoostCount--;
		CDTables.rootJson ["tables"] ["user"] ["cfBoostCount"].AsInt = cfBoostCount;
		cfBoostCountTextUpdate();

		if(cfBoostCount <= 0)	//0 or -1 원래 배율 연결 보상 재설정
		{
			gameCfBuf = globalGameData.cfBufOriginValue;
			connectRewardInit();
		}
	}

	
	/// <summary>
	/// Opens a share page in the external browser with a preset text.
	/// </summary>
	public void setTestPushBtn()
	{
		Application.OpenURL("https://twitter.com/intent/tweet?text=[マンガダンジョン https://app.example/download  <<Android Free]&hashtags=マンガダンジョン&url=https://status.example/statuses/1&original_referer=");
	}
	
	/// <summary>
	/// Stores and saves the language choice in PlayerPrefs and sets the global language type before
	/// loading the mainTitle scene.
	/// </summary>
	public void changeLanguage(globalGameData.languageType type)
	{
		PlayerPrefs.SetInt (globalGameData.language, (int)type);
		PlayerPrefs.Save ();
		globalGameData.gameLanguageType = type;
		SceneManager.LoadScene ("mainTitle");
	}

	/// <summary>
	/// Only flips the requested orientation and raises the switch; Update applies the change on its
	/// next run.
	/// </summary>
	public void setResolutionelusPortraitBtn()
	{
		resolutionelusPortrait = !resolutionelusPortrait;
		resolutionelusSwitch = true;
	}

	/// <summary>
	/// Ends the analytics session on every pause and every resume. Pausing saves LOCAL_SECOND as
	/// noConnectTime. Resuming, unless the IAP helper reports iapPause, re-arms the offline result
	/// popup and requests server time.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		googleAnalyticsMgr.instance._ga.StopSession ();
		
		if(pauseStatus == true)
		{
			CDTables.rootJson ["tables"] ["user"] ["noConnectTime"].AsInt = LOCAL_SECOND;
		}
		else
		{
			if(!IAPMgr.instance.iapPause)
			{
				noConnectResultCheck = false;
				CDnetworkMgr.instance.requsetGetServerTime(true);
			}
		}
	}

	/// <summary>
	/// Restarts the clock coroutine. Stopping by name works because Start launched it with the same
	/// string.
	/// </summary>
	public void currentTimeReStart()
	{		
		StopCoroutine ("localCurrentTime");
		StartCoroutine ("localCurrentTime");
	}

	/// <summary>
	/// Sets static flags on startScene and resourceLoadMgr as the app quits.
	/// </summary>
	void OnApplicationQuit()
	{
		startScene.notStart = true;
		resourceLoadMgr.notCreate = true;
	}
	

	/// <summary>
	/// Spends jungsu (1, or 5 with quickUp). Only if the payment succeeds does it raise one stat of
	/// the selected saint dungeon course by the same amount; types 1 to 4 select hp, damage,
	/// critical and skill chance.
	/// </summary>
	public void upgradeSaintStat(int type, bool quickUp)
	{
		int cost = 1;
		if(quickUp) { cost = 5; }
		
		if(payment(globalGameData.payType.jungsu, cost, string.Empty, null))
		{
			string directPath = "/DB/selectDungeonInfo";
			// The course name comes from selectDungeonInfo, and that course's stats live under
			// cartoonSaintDungeon/<name> in the user tables.
			JSONNode courseName = CDTables.instance.GetData (directPath.Substring(4));			
			
			directPath = "/DB/tables/user/cartoonSaintDungeon/" + courseName["name"].Value;
			JSONNode DBData = CDTables.instance.GetData (directPath.Substring(4));

			string statType = string.Empty;
			switch(type)
			{
				case 1 : statType = "statHp"; break;
				case 2 : statType = "statDamage"; break;
				case 3 : statType = "statCritical"; break;
				case 4 : statType = "statSkillChance"; break;
			}
			
			int upValue = 1;
			if(quickUp){ upValue = 5;}

			int targetValue = DBData[statType].AsInt;
			DBData[statType].AsInt = targetValue + upValue;
			// The level-up effect plays only when saintUpgradeCtrl is set; the stat is written
			// either way.
			if(saintUpgradeCtrl != null)
			{
				saintUpgradeCtrl._aniMgr.levelUpEffect(saintUpgradeCtrl.transform.position, 20);	//레벨업 이미지	
			}			
		}
	}

	/// <summary>
	/// Looks up a fellow by prefab name. grade comes from the fellow list, and charName is the
	/// fellow's charName key translated through the language table for the current language.
	/// </summary>
	public void getFellowInfo(string prefabName ,out int grade, out string charName)
	{
		string directPath = "/DB/baseStateFellowList/arrayFellow";
		JSONNode tempArray = CDTables.instance.GetData (directPath.Substring(4));
		JSONNode tempValue = tempArray [prefabName];
		grade = tempValue ["grade"].AsInt;		
		charName = CDTables.rootJson ["language"] ["arrayTranslation"] [tempValue["charName"].Value] [globalGameData.getLanguage()].Value;
	}

	/// <summary>
	/// Shows the selected course's saint stats for prefab. Each value is its base plus its
	/// per-upgrade gain times the upgrade count saved by upgradeSaintStat.
	/// </summary>
	public void updateSaintStat(string prefab, Transform hpTr, Transform damageTr, Transform criticalTr, Transform skillChanceTr)
	{
		string directPath = "/DB/selectDungeonInfo/name";
		JSONNode selectDungeonName = CDTables.instance.GetData (directPath.Substring(4));
		string courseName = selectDungeonName.Value;
		directPath = "/DB/tables/user/cartoonSaintDungeon/" + courseName;
		JSONNode DBData = CDTables.instance.GetData (directPath.Substring(4));
		
		directPath = "/DB/baseStateFellowList/arrayFellow";
		JSONNode tempArray = CDTables.instance.GetData (directPath.Substring(4));
		JSONNode tempValue = tempArray [prefab];
		
		int statHpUpValue = DBData["statHp"].AsInt;
		int statDamageUpValue = DBData["statDamage"].AsInt;
		int statCriticalUpValue = DBData["statCritical"].AsInt;
		int statSkillChanceUpValue = DBData["statSkillChance"].AsInt;
		
		numUnitAlphabet tempUnit = new numUnitAlphabet();
		numUnitAlphabet hpUnit = new numUnitAlphabet(tempValue["hp"].Value);
		numUnitAlphabet hpUpUnit = new numUnitAlphabet(tempValue["hpValue"].Value);
		numUnitAlphabet damageUnit = new numUnitAlphabet(tempValue["damage"].Value);
		numUnitAlphabet damageUpUnit = new numUnitAlphabet(tempValue["damageValue"].Value);
		
		// hp and damage are computed with numUnitAlphabet as base + gain * count, and the result
		// is shown through getAlphabetStr.
		tempUnit = hpUnit + (hpUpUnit * (float)statHpUpValue);
		gameObjectSetMgr.instance.setGameObjectLabel(hpTr, tempUnit.getAlphabetStr());
		
		tempUnit = damageUnit + (damageUpUnit * (float)statDamageUpValue);
		gameObjectSetMgr.instance.setGameObjectLabel(damageTr, tempUnit.getAlphabetStr());
		
		// Critical and skill chance are plain floats. A base of 5 with a gain of 0.5 and 4
		// upgrades shows "7(%)".
		float criticalValue = tempValue["critical"].AsFloat + (tempValue["criticalValue"].AsFloat * statCriticalUpValue);
		gameObjectSetMgr.instance.setGameObjectLabel(criticalTr, criticalValue.ToString() + "(%)");
		
		float skillChanceValue = tempValue["skillChance"].AsFloat + (tempValue["skillChanceValue"].AsFloat * statSkillChanceUpValue);
		gameObjectSetMgr.instance.setGameObjectLabel(skillChanceTr, skillChanceValue.ToString() + "(%)");
	}
}
