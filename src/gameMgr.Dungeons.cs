/*
 * Builds the NGUI widgets for the fellow shop, the dungeon entry panels and the dungeon costume
 * list from JSON nodes fetched through CDTables, and performs the daily reset of dungeon entry
 * counters. Each panel method looks up child transforms by fixed names and fills labels through
 * stringMgr and gameObjectSetMgr, so the scene hierarchy must match those paths. A coroutine
 * checks the clock once a second and, when the day number advances, calls dungeonEnterDataInit.
 * That method rewrites the general, stone-defence, normal and saint dungeon counters and then
 * saves everything with a single fileMgr call. The costume methods share the stored
 * currentDungeonCos value and push it to the player models.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Game manager.
/// </summary>
public partial class gameMgr : MonoBehaviour 
{
	/// <summary>
	/// Fills one fellow-shop slot under tr from row index of userFellowShopNode. Stats come from
	/// jsonFellowTable keyed by prefab name. Ownership, level and upgrade state come from the first
	/// matching entry in jsonUserFellowInfo.
	/// </summary>
	private	void fellowShopInit(int index, DMSimpleJSON.JSONNode jsonUserFellowInfo, DMSimpleJSON.JSONArray userFellowShopNode, DMSimpleJSON.JSONNode jsonFellowTable, Transform tr)
	{
		string 				dataName		= userFellowShopNode[index]["prefab"].Value;
		bool				buy				= userFellowShopNode[index]["buy"].AsBool;

		// An empty prefab is replaced by "enemy1", and that value is also written back into the
		// shop node. Later opens therefore see the default too.
		if(dataName == string.Empty || dataName.Length == 0)
		{
			userFellowShopNode[index]["prefab"].Value = "enemy1";
			dataName = "enemy1";
		}
		Transform 			character 		= tr.FindChild("fellowIcon");
		UISprite 			fellowImage 	= character.GetComponent<UISprite>();
		fellowImage.spriteName = dataName;
		Transform 			bg 				= character.transform.FindChild("bg");
		UISprite 			bgImage			= bg.GetComponent<UISprite>();
		Transform 			edge			= character.transform.FindChild("edge");
		UISprite 			edgeImage 			= edge.GetComponent<UISprite>();

		// desJson is the table row for this fellow and supplies attribute, grade, maxUpgrade,
		// charName, buyValue and buyType.
		DMSimpleJSON.JSONNode	desJson		= jsonFellowTable[dataName];

		Transform 			attrBg 			= tr.FindChild("attrIcon");
		UISprite 			attrImage 		= attrBg.GetComponent<UISprite>();
		attrImage.spriteName				= desJson["attribute"].Value;

		Transform 			complete		= tr.FindChild("completeIcon");
		Transform 			buyBtn 			= tr.FindChild("buyBtn");
		Transform 			upgrade 		= tr.FindChild("upgradeIcon");

		DMSimpleJSON.JSONArray userFellowListNode = jsonUserFellowInfo.AsArray;
		int 				fellowLevel 		= 0;
		int 				upgradeValue 		= 0;
		int 				fellowGrade 		= desJson["grade"].AsInt;
		// initGrade keeps the table grade even after the loop below swaps fellowGrade for the
		// owned grade. The tutorial discount further down tests this base grade, not the upgraded
		// one.
		int 				initGrade			= desJson["grade"].AsInt;
		bool				isFellowBuy 		= false;

		// A fellow counts as owned only when an entry in the user list has the same prefab. Only
		// the first match is used.
		for(int arrayCount = 0; arrayCount < userFellowListNode.Count; arrayCount++)
		{
			if(userFellowListNode[arrayCount]["prefab"].Value.Equals(dataName))
			{
				isFellowBuy = true;
				fellowLevel = userFellowListNode[arrayCount]["level"].AsInt;
				upgradeValue = userFellowListNode[arrayCount]["upgradeValue"].AsInt;
				fellowGrade = userFellowListNode[arrayCount]["grade"].AsInt;
				break;
			}
		}

		// The upgrade icon appears only for owned fellows.
		upgrade.gameObject.SetActive(isFellowBuy);

		string frameGradeText = "C";
		// Grades 1 through 6 map to C, B, A, S, R and U. Any other value falls back to C, so grade
		// 4 gives the frame sprite "05_Scharacterbox".
		switch(fellowGrade)
		{
		case 1:
			frameGradeText = "C";
			break;
		case 2:
			frameGradeText = "B";
			break;
		case 3:
			frameGradeText = "A";
			break;
		case 4:
			frameGradeText = "S";
			break;
		case 5:
			frameGradeText = "R";
			break;
		case 6:
			frameGradeText = "U";
			break;
		default:
			frameGradeText = "C";
			break;
		}

		UISprite frame 			= tr.GetComponent<UISprite>();
		frame.spriteName 		= string.Format("05_{0}characterbox", frameGradeText);

		setCharacterGradeFrameImg(fellowGrade, bgImage, edgeImage);
		int 				maxUpgrade	= desJson["maxUpgrade"].AsInt;
		Transform 			text		= complete.FindChild("complete");
		string 				textstr 	= stringMgr.instance.getJsonToStringData("fellowBuyComplete");

		// Reaching maxUpgrade swaps the completion text from bought to fully upgraded.
		if(upgradeValue == maxUpgrade)
		{
			textstr = stringMgr.instance.getJsonToStringData("fellowUpgradeComplete");
		}

		gameObjectSetMgr.instance.setGameObjectLabel(text, textstr);

		// The slot shows the completion badge instead of the buy button when the fellow is fully
		// upgraded or the shop row's buy flag is set.
		if(upgradeValue == maxUpgrade || buy == true)
		{
			complete.gameObject.SetActive(true);
			buyBtn.gameObject.SetActive(false);
		}else
		{
			complete.gameObject.SetActive(false);
			buyBtn.gameObject.SetActive(true);
		}


		Transform 			name 		= tr.FindChild("name");
		UILabel 			nameLab 	= name.GetComponent<UILabel>();

		string 				gradeText  	= setCharacterGradeText(null, fellowGrade);

		// The bracketed hex is an NGUI color tag for the name that follows. The name itself is
		// looked up in the translation table by charName and the current language.
		nameLab.text 					= gradeText + "[00C4D0FF]" + CDTables.rootJson["language"]["arrayTranslation"][desJson["charName"].Value][globalGameData.getLanguage()].Value; 

		Transform 			btnText 	= tr.FindChild("buyBtn/value");
		UILabel 			btnLab 		= btnText.GetComponent<UILabel>();
		btnLab.text						= desJson["buyValue"].Value;

		// 게임을 가르치는 과정에서 등급4만 50%할인 되게 처리
		if((eventMgr.instance.currentEventStep == eventMgr.EEVENTSTEP.eventStep2 && eventMgr.instance.eventStep1Day == 0) &&
			initGrade == 4)
		{
			// Integer halving rounds down, so a buyValue of "301" shows 150. int.Parse throws if
			// buyValue is not a plain integer string.
			btnLab.text	= (int.Parse(btnLab.text) / 2).ToString();
		}

		Transform 			btnType 	= tr.FindChild("buyBtn/text");
		UILabel 			btntype 	= btnType.GetComponent<UILabel>();
		// The button caption reads as buy for a fellow the player doesn't own yet, and as upgrade
		// once it is owned.
		if(isFellowBuy == false)
		{
			btntype.text = stringMgr.instance.getJsonToStringData("fellowBuyBtn");
		}else
		{
			btntype.text = stringMgr.instance.getJsonToStringData("fellowUpgradeBtn");
		}

		Transform			payIconTr	= tr.FindChild("buyBtn/icon");
		UISprite			payIcon		= payIconTr.GetComponent<UISprite>();

		payIcon.spriteName	= getPayIcon(desJson["buyType"].AsInt);
	}


	/// <summary>
	/// Turns a stored payment type number into the name of its currency icon sprite. Any value that
	/// is not one of the listed payType cases returns an empty string.
	/// </summary>
	public	string			getPayIcon(int type)
	{
		string				tempStr		= string.Empty;

		switch((globalGameData.payType)type)
		{
			case globalGameData.payType.gold:
				tempStr = "19_gold_icon_00";
				break;
			case globalGameData.payType.cash:
				tempStr = "21_jewelry_icon_00";
				break;
			case globalGameData.payType.mapae:
				tempStr = "20_Mapae_icon_00";
				break;
			case globalGameData.payType.mileage:
				tempStr = "21_Mileage_icon_00";
				break;
			case globalGameData.payType.soulStone:
				tempStr = "21_Fragments_icon_00";
				break;
			case globalGameData.payType.jungsu:
				tempStr = "21_essence_icon_00";
				break;
			case globalGameData.payType.exp:
				tempStr = "21_EXP_icon_00";
				break;
			case globalGameData.payType.cfBoost:
				tempStr = "00_booster";
				break;
		    case globalGameData.payType.eventType:
				tempStr = "eventPay";
				break;
			case globalGameData.payType.highMapae:
				tempStr = "highMapae";
				break;
			default:
				tempStr = string.Empty;
				break;
		}

		return tempStr;
	}

	/// <summary>
	/// Prepares the dungeon tab. It hides the costume help comment and sets up the five dungeon
	/// rows under the scroll view. Each name must match both a child object and a key in the
	/// dungeon tables.
	/// </summary>
	public void dungeonInit()
	{
		GameObject		cosPanel	=	GameObject.Find("/root/UI Root/uiCamera/main/ui/dungeonPanel/cosPanel");
		Transform		cosPanelComent		= cosPanel.transform.FindChild("bg/comment");
		cosPanelComent.gameObject.SetActive(false);

		GameObject 		dungeon	= GameObject.Find("/root/UI Root/uiCamera/main/ui/dungeonPanel/dungeonTab/dungeonScorll");

		string			jsonPath	= "/DB/tables/user/cartoonNormalDungeon";
		// Substring(4) removes the 4-character "/DB/" prefix, giving
		// "tables/user/cartoonNormalDungeon" as the CDTables key.
		DMSimpleJSON.JSONNode dungeonTmpJson	=	CDTables.instance.GetData(jsonPath.Substring(4));

		normalDungeonInit(dungeon,"animalDungeon");
		normalDungeonInit(dungeon,"religiousBodyDungeon");
		normalDungeonInit(dungeon,"indieDungeon");
		normalDungeonInit(dungeon,"driftingDungeon");
		normalDungeonInit(dungeon,"hsiYuChiDungeon");


	}

	/// <summary>
	/// Labels one dungeon row, whose name is both the child object name and the JSON key. It shows
	/// the current normal and hard stage or a completion text, the title and the open-button and
	/// help texts.
	/// </summary>
	private	void normalDungeonInit(GameObject objRoot, string dungeonNmae)
	{
		Transform 	closeBg 	= null;
		Transform 	openBg 		= null;
		Transform 	dungeonName = null;
		Transform 	dungeonRoot = null;

		// A stored page equal to totalStage means every stage is cleared. In that case the
		// completion text replaces the stage number.
		int			totalStage	= 100;

		int			currentPage	= 0;
		string		arrIndex	= string.Empty;

		string 		jsonpath 	= "/DB/playData/cartoonNormalDungeon/" + dungeonNmae;
		DMSimpleJSON.JSONNode dungeonTmpJson = CDTables.instance.GetData(jsonpath.Substring(4));


		// bar is the open-state background and is used both inside and after the table check. The
		// row must therefore always have an openBg child.
		Transform	bar			= objRoot.transform.FindChild(dungeonNmae + "/openBg");

		jsonpath = "/DB/tables/user/cartoonNormalDungeon/" + dungeonNmae;
		DMSimpleJSON.JSONNode dungeonTableJson = CDTables.instance.GetData(jsonpath.Substring(4));

		if(dungeonTableJson != null)
		{
			currentPage	= dungeonTableJson["currentPage"].AsInt;
			// Pages are stored from 0, so page 0 is shown as stage 1. The localized format string
			// receives that number as {0}.
			arrIndex 	= string.Format(stringMgr.instance.getJsonToStringData("currentStageView"),(currentPage+1));
			arrIndex 	= "Lv.1(" + arrIndex + ")";

			Transform currentStage = bar.FindChild("currentStageText1");
			if(currentPage == totalStage)
			{
				arrIndex = stringMgr.instance.getJsonToStringData("dungeonComplete");
			}
			gameObjectSetMgr.instance.setGameObjectLabel(currentStage, arrIndex);

			// The same label steps run again for the hard track, which is read from
			// hardCurrentPage and written to currentStageText2.
			currentPage	= dungeonTableJson["hardCurrentPage"].AsInt;
			arrIndex 	= string.Format(stringMgr.instance.getJsonToStringData("currentStageView"),(currentPage+1));
			arrIndex 	= "Lv.2(" + arrIndex + ")";
			
			currentStage = bar.FindChild("currentStageText2");
			if(currentPage == totalStage)
			{
				arrIndex = stringMgr.instance.getJsonToStringData("dungeonComplete");
			}
			gameObjectSetMgr.instance.setGameObjectLabel(currentStage, arrIndex);
		}		

		dungeonName = objRoot.transform.FindChild(dungeonNmae + "/name");
		gameObjectSetMgr.instance.setGameObjectLabel(dungeonName,stringMgr.instance.getJsonToStringData(dungeonNmae	+	"Title"));

		Transform 	freeBtnText = bar.transform.FindChild("freeBtn/text");
		gameObjectSetMgr.instance.setGameObjectLabel(freeBtnText, stringMgr.instance.getJsonToStringData("openDungeonBtnText"));

		// The closed-state background gets the same open-button text and a help line.
		closeBg = objRoot.transform.FindChild(dungeonNmae + "/closeBg");
		Transform	btnText	= closeBg.FindChild("buyBtn/text");
		
		string 		btnTextStr	= stringMgr.instance.getJsonToStringData("openDungeonBtnText");
		
		gameObjectSetMgr.instance.setGameObjectLabel(btnText, btnTextStr);
		
		Transform	helpText	= closeBg.FindChild("helpText");
		gameObjectSetMgr.instance.setGameObjectLabel(helpText, stringMgr.instance.getJsonToStringData("packageDungeonHelpText"));

	}

	/// <summary>
	/// Sets the free-entry counters, button captions and entry costs for one dungeon panel Tr. It
	/// also chooses whether the free or the paid button shows for the normal and the hard track.
	/// The three flags select the cost rule and drop the Lv prefixes; hard-track children are
	/// optional.
	/// </summary>
	public	void dungeonEnterBtnInit(DMSimpleJSON.JSONNode jsonDungeonInfo, DMSimpleJSON.JSONNode jsonPlayData, Transform Tr, bool raidType = false, bool stonDestroy = false, bool stoneDefence = false)
	{

		if(jsonDungeonInfo == null)
		{
			return;
		}

		int 		currentEnterCount 		= jsonDungeonInfo["currentEnterCount"].AsInt;
		int			freeEnterCount			= jsonDungeonInfo["freeEnterCount"].AsInt;
		int			hardCurrentEnterCount	= jsonDungeonInfo["hardCurrentEnterCount"].AsInt;
		int			hardFreeEnterCount		= jsonDungeonInfo["hardFreeEnterCount"].AsInt;
		int			challengeCash			= jsonPlayData["challengeCash"].AsInt;
		int			hardChallengeCash		= jsonPlayData["challengeCash"].AsInt;

		// A stored hard free count of 1 or less is replaced by the normal free count and written
		// back into jsonDungeonInfo. The hard track then shares the normal allowance.
		if(hardFreeEnterCount <= 1)
		{
			jsonDungeonInfo["hardFreeEnterCount"].AsInt = freeEnterCount;
			hardFreeEnterCount							= freeEnterCount;
		}

		Transform 	TrEnterFreeCount		= Tr.FindChild("freeBtn/enterText");
		UILabel		labEnterFreeCount		= TrEnterFreeCount.GetComponent<UILabel>();

		// Remaining free entries are clamped at zero. For example, 5 entries used out of 3 free
		// shows "0/3".
		int currentCount = freeEnterCount - currentEnterCount;
		if(currentCount < 0)
			currentCount = 0;

		labEnterFreeCount.text	= string.Format("{0}/{1}",currentCount, freeEnterCount);

		Transform 	TrHardEnterFreeCount		= Tr.FindChild("hardFreeBtn/enterText");
		// Unity's Transform converts to false when the child is missing, so panels without a hard
		// track skip this block.
		if(TrHardEnterFreeCount)
		{
			UILabel		labHardEnterFreeCount	= TrHardEnterFreeCount.GetComponent<UILabel>();
			
			int currentHardCount = hardFreeEnterCount - hardCurrentEnterCount;
			if(currentHardCount < 0)
				currentHardCount = 0;
			
			labHardEnterFreeCount.text	= string.Format("{0}/{1}",currentHardCount, hardFreeEnterCount);
		}

		string	str1 = string.Empty;
		string	str2 = string.Empty;

		// The "Lv1." and "Lv2." prefixes only appear on plain dungeons, not on raid or stone
		// panels.
		if(raidType == false && stonDestroy == false && stoneDefence == false)
		{
			str1 = "Lv1.";
			str2 = "Lv2.";
		}

		Transform	Trfree		= Tr.FindChild("freeBtn");
		Transform	Trfree_img	= Trfree.FindChild("value");
		gameObjectSetMgr.instance.setGameObjectLabel(Trfree_img, str1+ stringMgr.instance.getJsonToStringData("overcome"));
		
		Transform	Tr2			= Tr.FindChild("btn");
		Transform	Tr2_img		= Tr2.FindChild("value");
		UILabel		Tr2Label	= Tr2_img.GetComponent<UILabel>();
		Transform	Tr2_text	= Tr2.FindChild("text");
		gameObjectSetMgr.instance.setGameObjectLabel(Tr2_text, str1	+	stringMgr.instance.getJsonToStringData("dungeonEnter"));
		
		Transform	freeHard		= Tr.FindChild("hardFreeBtn");
		Transform	btnHard			= Tr.FindChild("hardBtn");
		
		if(freeHard)
		{
			Transform	freeHardImg		= freeHard.FindChild("value");
			gameObjectSetMgr.instance.setGameObjectLabel(freeHardImg, str2 + stringMgr.instance.getJsonToStringData("overcome"));
			
			Transform	btnHardText		= btnHard.FindChild("text");
			gameObjectSetMgr.instance.setGameObjectLabel(btnHardText, str2 + stringMgr.instance.getJsonToStringData("dungeonEnter"));
		}
		
		UILabel		Tr3Label	= null;
		if(btnHard)
		{
			Transform	Tr3_img		= btnHard.FindChild("value");
			Tr3Label	= Tr3_img.GetComponent<UILabel>();
		}

		// Stone destroy always shows the flat challengeCash.
		if(stonDestroy)
		{
			Tr2Label.text	=	challengeCash.ToString();
		}else if(stoneDefence)
		{
			// Each entry beyond the free allowance doubles the cost. With a base of 100, 5 entries
			// used and 3 free, the loop runs twice and shows 400. If the count is zero or
			// negative, the base cost stays.
			int repetabilityNum = currentEnterCount - freeEnterCount;
			for(int count=0; count < repetabilityNum;count++)
			{
				challengeCash	=	challengeCash	*	2;
			}
			
			Tr2Label.text	=	challengeCash.ToString();
		}else
		{
			// 입장값이 1트랙당 누적으로 들어간다.
			int		dividNum	= (currentEnterCount +1)	-	freeEnterCount;
			// Worked example: with 3 free entries and 4 used, dividNum is (4+1)-3 = 2, so the cost
			// shown is twice challengeCash.
			challengeCash	*= dividNum;
			Tr2Label.text	=	challengeCash.ToString();
			if(Tr3Label)
			{
				int		dividNum2	= (hardCurrentEnterCount +1)	-	hardFreeEnterCount;
				hardChallengeCash	*= dividNum2;
				Tr3Label.text	=	hardChallengeCash.ToString();
			}
		}

		// With exactly one free entry, the free button stays visible whatever the used count.
		if(freeEnterCount == 1)	// 무료 input event
		{
			Trfree.gameObject.SetActive(true);
			Tr2.gameObject.SetActive(false);			
		}else
		{
			if(currentEnterCount < freeEnterCount)
			{
				Trfree.gameObject.SetActive(true);
				Tr2.gameObject.SetActive(false);
			}else
			{
				// On a raid with no free entries left, the hard track's counter label is hidden.
				if(raidType == true && TrHardEnterFreeCount)
				{
					TrHardEnterFreeCount.gameObject.SetActive(false);	
				}

				Trfree.gameObject.SetActive(false);
				Tr2.gameObject.SetActive(true);

			}		
		}

		if(freeHard)
		{
			// Mirrors the normal-track rule for the hard buttons. The free hard button shows while
			// hardCurrentEnterCount is below hardFreeEnterCount.
			if(hardFreeEnterCount == 1)	// 무료 input event
			{
				freeHard.gameObject.SetActive(true);
				btnHard.gameObject.SetActive(false);
			}else
			{
				if(hardCurrentEnterCount < hardFreeEnterCount)
				{
					freeHard.gameObject.SetActive(true);
					btnHard.gameObject.SetActive(false);
				}else
				{
					if(raidType == true)
					{
						TrEnterFreeCount.gameObject.SetActive(false);	
					}
					
					btnHard.gameObject.SetActive(true);
					freeHard.gameObject.SetActive(false);
				}		
			}
		}

	}


	/// <summary>
	/// Maps one of the five dungeon keys to its saint array path, from saintDungeon1 to
	/// saintDungeon5. An unknown key returns an empty string.
	/// </summary>
	public	string			getSaintTableName(string dunName)
	{
		string				returnStr	= string.Empty;

		switch(dunName)
		{
		case "animalDungeon":
			returnStr = "/DB/saintDungeon1/arraySaint";
			break;
		case "religiousBodyDungeon":
			returnStr = "/DB/saintDungeon2/arraySaint";
			break;
		case "indieDungeon":
			returnStr = "/DB/saintDungeon3/arraySaint";
			break;
		case "driftingDungeon":
			returnStr = "/DB/saintDungeon4/arraySaint";
			break;
		case "hsiYuChiDungeon":
			returnStr = "/DB/saintDungeon5/arraySaint";
			break;
		}

		return returnStr;
	}

	/// <summary>
	/// Maps a dungeon key to its normal package table path, numbered 1 to 5 in the same order as
	/// getSaintTableName. An unknown key returns an empty string.
	/// </summary>
	public	string			getNormalDungeonTableName(string dunName)
	{
		string				returnStr	= string.Empty;
		
		switch(dunName)
		{
		case "animalDungeon":
			returnStr = "/DB/packageDungeon1";
			break;
		case "religiousBodyDungeon":
			returnStr = "/DB/packageDungeon2";
			break;
		case "indieDungeon":
			returnStr = "/DB/packageDungeon3";
			break;
		case "driftingDungeon":
			returnStr = "/DB/packageDungeon4";
			break;
		case "hsiYuChiDungeon":
			returnStr = "/DB/packageDungeon5";
			break;
		}
		return returnStr;
	}


	/// <summary>
	/// Gives the hard package table path for a dungeon key, using the same numbering. An unknown
	/// key returns an empty string.
	/// </summary>
	public	string			getHardNormalDungeonTableName(string dunName)
	{
		string				returnStr	= string.Empty;
		
		switch(dunName)
		{
		case "animalDungeon":
			returnStr = "/DB/hardPackageDungeon1";
			break;
		case "religiousBodyDungeon":
			returnStr = "/DB/hardPackageDungeon2";
			break;
		case "indieDungeon":
			returnStr = "/DB/hardPackageDungeon3";
			break;
		case "driftingDungeon":
			returnStr = "/DB/hardPackageDungeon4";
			break;
		case "hsiYuChiDungeon":
			returnStr = "/DB/hardPackageDungeon5";
			break;
		}
		return returnStr;
	}




	/// <summary>
	/// Daily reset run by dungeonInitTime. It zeroes the general and stone-defence entry counters
	/// and stages, resets each normal and saint dungeon present, then saves once at the end.
	/// </summary>
	private	void	dungeonEnterDataInit()
	{
		string 						path					= "/DB/tables/user/dungeon";
		DMSimpleJSON.JSONNode 		jsonDungeonInfo			=	CDTables.instance.GetData(path.Substring(4));

		jsonDungeonInfo["currentEnterCount"]				=	0.ToString();
		jsonDungeonInfo["currentStage"]						=	0.ToString();
		

		// Year*10000 + Month*100 + Day packs the date into a single yyyymmdd integer, so a later
		// day always compares as larger.
		int 						currentTimeDay			= System.DateTime.Now.Year*10000 + System.DateTime.Now.Month*100 + System.DateTime.Now.Day;
		jsonDungeonInfo["lastInitTimeDay"]					=	currentTimeDay.ToString();

		//new stoneDefence
		path									= "/DB/tables/user/history/stoneDefence";
		DMSimpleJSON.JSONNode stoneDefenceJson			=	CDTables.instance.GetData(path.Substring(4));
		stoneDefenceJson["currentEnterCount"]			=	0.ToString();
		stoneDefenceJson["currentStage"]				=	0.ToString();
		currentTimeDay							= System.DateTime.Now.Year*10000 + System.DateTime.Now.Month*100 + System.DateTime.Now.Day;
		stoneDefenceJson["lastInitTimeDay"]				=	currentTimeDay.ToString();

		//normal dungeon time reset
		path							= "/DB/tables/user/cartoonNormalDungeon";
		DMSimpleJSON.JSONNode normalDungeons	=	CDTables.instance.GetData(path.Substring(4));

		// The dungeon keys are tested one by one, so dungeons missing from the save are skipped
		// rather than created.
		if(normalDungeons != null)
		{
			jsonDungeonInfo	=	normalDungeons["animalDungeon"];
			if(jsonDungeonInfo != null)
			{
				normalDungeonEnterInit(jsonDungeonInfo);
			}

			jsonDungeonInfo	=	normalDungeons["religiousBodyDungeon"];
			if(jsonDungeonInfo != null)
			{
				normalDungeonEnterInit(jsonDungeonInfo);
			}

			jsonDungeonInfo	=	normalDungeons["indieDungeon"];
			if(jsonDungeonInfo != null)
			{
				normalDungeonEnterInit(jsonDungeonInfo);
			}

			jsonDungeonInfo	=	normalDungeons["driftingDungeon"];
			if(jsonDungeonInfo != null)
			{
				normalDungeonEnterInit(jsonDungeonInfo);
			}

			jsonDungeonInfo	=	normalDungeons["hsiYuChiDungeon"];
			if(jsonDungeonInfo != null)
			{
				normalDungeonEnterInit(jsonDungeonInfo);
			}
		}

		//saint dungeon time reset
		path		= "/DB/tables/user/cartoonSaintDungeon";
		DMSimpleJSON.JSONNode saintDungeons	=	CDTables.instance.GetData(path.Substring(4));

		if(saintDungeons != null)
		{
			jsonDungeonInfo	=	saintDungeons["animalDungeon"];
			if(jsonDungeonInfo != null)
			{
				// The second argument must match the saint array name that getSaintTableName uses
				// for the same dungeon.
				saintDungeonEnterInit(jsonDungeonInfo,	"saintDungeon1");
			}

			jsonDungeonInfo	=	saintDungeons["religiousBodyDungeon"];
			if(jsonDungeonInfo != null)
			{
				saintDungeonEnterInit(jsonDungeonInfo,	"saintDungeon2");
			}

			jsonDungeonInfo	=	saintDungeons["indieDungeon"];
			if(jsonDungeonInfo != null)
			{
				saintDungeonEnterInit(jsonDungeonInfo,	"saintDungeon3");
			}

			jsonDungeonInfo	=	saintDungeons["driftingDungeon"];
			if(jsonDungeonInfo != null)
			{
				saintDungeonEnterInit(jsonDungeonInfo,	"saintDungeon4");
			}

			jsonDungeonInfo	=	saintDungeons["hsiYuChiDungeon"];
			if(jsonDungeonInfo != null)
			{
				saintDungeonEnterInit(jsonDungeonInfo,	"saintDungeon5");
			}
		}

		// Saving after every reset keeps the zeroed counters and the new lastInitTimeDay together
		// in one write.
		fileMgr.instance.fileSave();
	}


	/// <summary>
	/// Clears both the normal and hard entry counts and pages for one normal dungeon and stamps
	/// today's date.
	/// </summary>
	private	void	normalDungeonEnterInit(DMSimpleJSON.JSONNode jsonDungeonInfo)
	{
		if(jsonDungeonInfo != null)
		{
			jsonDungeonInfo["currentEnterCount"]			=	0.ToString();
			jsonDungeonInfo["currentPage"]					=	0.ToString();
			jsonDungeonInfo["hardCurrentEnterCount"]		=	0.ToString();
			jsonDungeonInfo["hardCurrentPage"]				=	0.ToString();

			int currentTimeDay					= System.DateTime.Now.Year*10000 + System.DateTime.Now.Month*100 + System.DateTime.Now.Day;
			jsonDungeonInfo["lastInitTimeDay"]	=	currentTimeDay.ToString();
		}
	}


	/// <summary>
	/// Resets one saint dungeon and refills its currentHp from the saint array. The dungeon's
	/// stored lv is the index, so lv 2 reads arraySaint[2]["hp"].
	/// </summary>
	private	void	saintDungeonEnterInit(DMSimpleJSON.JSONNode jsonDungeonInfo, string saintDunName)
	{
		int		lv					= jsonDungeonInfo["lv"].AsInt;
		
		string	saintJsonPath		=	"/DB/" + saintDunName	+	"/arraySaint";
		DMSimpleJSON.JSONNode	jsonSaintInfo		=	CDTables.instance.GetData(saintJsonPath.Substring(4));
		// saintDunName must name an existing array path, since the array is indexed at lv without
		// any check.
		DMSimpleJSON.JSONArray	jsonSaintArrayInfo	= jsonSaintInfo.AsArray;

		jsonDungeonInfo["currentEnterCount"] = 0.ToString();
		jsonDungeonInfo["currentHp"]	=	jsonSaintArrayInfo[lv]["hp"].Value;
		jsonDungeonInfo["enterInitCount"].AsInt	= 0;
		
		
		int currentTimeDay					= System.DateTime.Now.Year*10000 + System.DateTime.Now.Month*100 + System.DateTime.Now.Day;
		jsonDungeonInfo["lastInitTimeDay"]	=	currentTimeDay.ToString();
	}




	/// <summary>
	/// Refreshes the countdown label each second with the seconds left in the current 86400-second
	/// day. For example, second 90000 gives 90000 % 86400 = 3600, so 82800 remain. The daily reset
	/// runs once the clock is in a later day, also when it jumped past the boundary (a resync after
	/// a pause).
	/// </summary>
	IEnumerator dungeonInitTime()
	{
		int remainTime	=	0;
		// day is captured before the loop, so the reset doesn't fire on the first pass. It fires
		// only after the clock moves into a later day.
		int day			=	LOCAL_SECOND/86400;

		while(true)
		{
			int second = LOCAL_SECOND;

			// remainTime lies between 1 and 86400. At an exact day boundary it shows 86400, not 0.
			remainTime = 86400-(second%86400);

			dungeonTimeUpdateLabel.text	=	getStringTime3(remainTime);

			if(second/86400 > day)
			{
				day = second/86400;
				dungeonEnterDataInit();
			}

			yield return new WaitForSeconds(1.0f);
		}
	}

	/// <summary>
	/// Builds each costume row in the dungeon costume list. It iterates the keys of the playData
	/// cartoonNormalDungeon object, and each key must also name a row under cosScroll and an entry
	/// in the saint playData.
	/// </summary>
	public void	costumePanelInit()
	{
		string		jsonPath				= "/DB/tables/user/cartoonNormalDungeon";
		DMSimpleJSON.JSONNode		cartoonNormalDungeon	= CDTables.instance.GetData(jsonPath.Substring(4));
		DMSimpleJSON.JSONClass		normalDungeonClass		= cartoonNormalDungeon as DMSimpleJSON.JSONClass;

		jsonPath				= "/DB/playData/cartoonNormalDungeon";
		DMSimpleJSON.JSONNode		cartoonNormalDungeonPlayData	= CDTables.instance.GetData(jsonPath.Substring(4));
		DMSimpleJSON.JSONClass		cartoonNormalDungeonPlayClass	= cartoonNormalDungeonPlayData as DMSimpleJSON.JSONClass;

		jsonPath						= "/DB/playData/cartoonSaintDungeon";
		DMSimpleJSON.JSONNode		cartoonSaintDungeonPlayData		= CDTables.instance.GetData(jsonPath.Substring(4));

		jsonPath				= "/DB/tables/user/player/currentDungeonCos";
		DMSimpleJSON.JSONNode		currentDungeonCos		= CDTables.instance.GetData(jsonPath.Substring(4));
		// currentCos is read once here, before the loop, and decides below whether each row's
		// apply button reads clear or apply.
		int							currentCos				= currentDungeonCos.AsInt;

		GameObject		scrollViewRoot	 	= GameObject.Find("/root/UI Root/uiCamera/main/ui/dungeonPanel/cosPanel/cosScroll");

		string			cosName				= string.Empty;
		
		Transform		cosTitle			= null;
		Transform		cosTitleLabel		= null;
		Transform		cosText				= null;
		Transform		cosBuyBtnText		= null; 
		Transform		cosBuyBtn			= null;
		Transform		cosApplyingBtn		= null;
		Transform		cosApplyingText		= null;
		Transform		cosDisibleBar		= null;
		Transform		viewBtn				= null;

		UISprite		rowBg					= null;

		string			titleStr			= string.Empty;
		string			temp				= string.Empty;	
		string			cosBuyBtnTextStr	= string.Empty;
		
		bool			checkThisBuy		= false;
		bool			costumeDressUp		= false;

		int				currentDunCos		= 0;

		for(int count=0;count<cartoonNormalDungeonPlayClass.Count;count++)
		{
			checkThisBuy		= false;
			costumeDressUp		= false;

			cosName				= cartoonNormalDungeonPlayClass.GetKey(count);
			cosTitle			= scrollViewRoot.transform.FindChild(cosName);

			// Package and costume ownership come from the user table. When the dungeon has no user
			// entry, both stay false.
			if(cartoonNormalDungeon != null && cartoonNormalDungeon[cosName] != null)
			{
				checkThisBuy		= cartoonNormalDungeon[cosName]["thisPackageBuy"].AsBool;
				costumeDressUp		= cartoonNormalDungeon[cosName]["costumeBuy"].AsBool;
			}

			// During this event step every package is treated as bought.
			if(eventMgr.instance.currentEventStep == eventMgr.EEVENTSTEP.eventStep2 && eventMgr.instance.eventStep1Day == 1)
			{
				checkThisBuy		= true;
			}

			currentDunCos		= cartoonNormalDungeonPlayData[cosName]["currentDungeonCos"].AsInt;
			string costumeBuyCash	= cartoonNormalDungeonPlayData[cosName]["costumeBuyCash"].Value;
			
			temp				= cartoonSaintDungeonPlayData[cosName]["title"].Value;
			
			titleStr				= stringMgr.instance.getJsonToStringData(temp);	
			cosBuyBtnTextStr		= stringMgr.instance.getJsonToStringData("costumMenu");	
			temp					= titleStr + cosBuyBtnTextStr;
			
			cosTitleLabel		= cosTitle.FindChild("title");
			gameObjectSetMgr.instance.setGameObjectLabel(cosTitleLabel, temp);
			
			temp				= stringMgr.instance.getJsonToStringData("packageDungeonCostumHelpText");
			
			// Without the package, the comment names the dungeon plus a help text. With it, the
			// comment says to wear or to buy the costume.
			if(checkThisBuy == false)
			{
				cosBuyBtnTextStr	= titleStr + temp;
			}else
			{
				if(costumeDressUp == true)
				{
					cosBuyBtnTextStr		= stringMgr.instance.getJsonToStringData("takeCostum");
				}else
				{
					cosBuyBtnTextStr		= stringMgr.instance.getJsonToStringData("buyCostum");
				}
			}
			
			
			cosDisibleBar				= cosTitle.FindChild("disibleBar");
			// The disable bar is hidden only when both the package and the costume are owned.
			cosDisibleBar.gameObject.SetActive(!(costumeDressUp==true && checkThisBuy == true));

			viewBtn						= cosDisibleBar.FindChild("ViewBtn");

			rowBg							= cosTitle.FindChild("bg").GetComponent<UISprite>();
			rowBg.spriteName				= "UIbar_00";
			
			cosText						= cosTitle.FindChild("comment");
			gameObjectSetMgr.instance.setGameObjectLabel(cosText, cosBuyBtnTextStr);
			
			cosBuyBtnText				= cosTitle.FindChild("buyBtn/value");
			gameObjectSetMgr.instance.setGameObjectLabel(cosBuyBtnText, costumeBuyCash);
			
			cosBuyBtn					= cosTitle.FindChild("buyBtn");
			cosApplyingBtn				= cosTitle.FindChild("applyBtn");

			// The three flags give buy when only the package is owned, apply when both are owned
			// and view when neither is owned. When only the costume flag is set, none of the three
			// buttons shows.
			cosBuyBtn.gameObject.SetActive(costumeDressUp == false && checkThisBuy == true);
			cosApplyingBtn.gameObject.SetActive( costumeDressUp == true && checkThisBuy == true);

			viewBtn.gameObject.SetActive(costumeDressUp == false && checkThisBuy == false);

			if(eventMgr.instance.currentEventStep == eventMgr.EEVENTSTEP.eventStep2 && eventMgr.instance.eventStep1Day == 1)
			{
				cosBuyBtn.gameObject.SetActive(false);
				cosApplyingBtn.gameObject.SetActive(true);
			}else
			{
				jsonPath				= "/DB/tables/user/player/currentDungeonCos";
				DMSimpleJSON.JSONNode		currentDungeonCosTemp		= CDTables.instance.GetData(jsonPath.Substring(4));
				
				// When this row's costume is the one being worn but isn't fully owned, the stored
				// costume resets to 0 and both player models are updated.
				if(currentDunCos == currentDungeonCosTemp.AsInt)
				{
					
					if(checkThisBuy == false || costumeDressUp == false)
					{
						currentDungeonCosTemp.AsInt	= 0;
						
						playerCosUpdate(0);
						playerCosFreeViewUpdate(0);
					}
				}
			}

			UIButton applyBtn	= cosApplyingBtn.GetComponent<UIButton>();

			// Matching the worn costume turns the apply button into a clear button with the free
			// sprites. Otherwise it keeps the upgrade sprites.
			if(currentCos == currentDunCos)
			{
				temp		= "clear";
				applyBtn.normalSprite = "15_free_normal_01";
				applyBtn.pressedSprite = "15_free_select_02";
			}else
			{
				temp		= "apply";
				applyBtn.normalSprite = "13_upgrade_normal_01";
				applyBtn.pressedSprite = "13_upgrade_select_02";
			}
			
			cosBuyBtnTextStr	= stringMgr.instance.getJsonToStringData(temp);
			
			cosApplyingText	= cosTitle.FindChild("applyBtn/label");
			gameObjectSetMgr.instance.setGameObjectLabel(cosApplyingText, cosBuyBtnTextStr);
		}
	}


	/// <summary>
	/// Shows the chosen costume index on the preview model.
	/// </summary>
	public	void	playerCosFreeViewUpdate(int cosIndex=0)
	{
		playerFreeViewObj.playerCos(cosIndex);
	}	


	/// <summary>
	/// Applies the costume index to the in-game player model, skipping the call while no character
	/// object exists.
	/// </summary>
	public void	playerCosUpdate(int cosIndex=0)
	{
		if(playerCharacterObj != null)
		{
			playerCharacterObj.playerCos(cosIndex);
		}
	}


	/// <summary>
	/// Handles a tap on a costume row. It highlights the row whose name matches selectObj, shows
	/// that dungeon's skill help and previews its costume.
	/// </summary>
	public	void	costumeSelectFreeViewBtn(GameObject selectObj)
	{
		string			jsonPath				= "/DB/playData/cartoonNormalDungeon";
		DMSimpleJSON.JSONNode		cartoonNormalDungeonPlayData	= CDTables.instance.GetData(jsonPath.Substring(4));
		DMSimpleJSON.JSONClass		cartoonNormalDungeonPlayClass	= cartoonNormalDungeonPlayData as DMSimpleJSON.JSONClass;

		GameObject		cosPanel	=	GameObject.Find("/root/UI Root/uiCamera/main/ui/dungeonPanel/cosPanel");
		Transform		scrollViewRoot	=	cosPanel.transform.FindChild("cosScroll");
		Transform		comment			=	cosPanel.transform.FindChild("bg/comment");

		string			cosName			= string.Empty;
		int				currentDunCos	= 0;

		Transform		cosTitle		= null;
		UISprite		rowBg				= null;

		for(int count=0;count<cartoonNormalDungeonPlayClass.Count;count++)
		{
			cosName				= cartoonNormalDungeonPlayClass.GetKey(count);

			cosTitle			= scrollViewRoot.transform.FindChild(cosName);			
			rowBg					= cosTitle.FindChild("bg").GetComponent<UISprite>();	

			if(selectObj.name.Equals(cosName))
			{
				// If no key matches selectObj, currentDunCos stays 0 and the preview shows costume
				// 0.
				currentDunCos		= cartoonNormalDungeonPlayData[cosName]["currentDungeonCos"].AsInt;

				rowBg.spriteName		= "UIbar_01";
			}else
			{
				rowBg.spriteName		= "UIbar_00";
			}
		}

		string	comentVeiw	= string.Empty;

		// Several dungeons share help texts. An unknown name leaves only the general line that
		// follows the newline.
		switch(selectObj.name)
		{
		case "animalDungeon":
			comentVeiw = stringMgr.instance.getJsonToStringData("cosSkillHelp4");
			break;
		case "driftingDungeon":
			comentVeiw = stringMgr.instance.getJsonToStringData("cosSkillHelp2");
			break;
		case "religiousBodyDungeon":
			comentVeiw = stringMgr.instance.getJsonToStringData("cosSkillHelp3");
			break;
		case "indieDungeon":
			comentVeiw = stringMgr.instance.getJsonToStringData("cosSkillHelp1");
			break;
		case "hsiYuChiDungeon":
			comentVeiw = stringMgr.instance.getJsonToStringData("cosSkillHelp1");
			break;
		}
		
		comentVeiw = comentVeiw + "\n" + stringMgr.instance.getJsonToStringData("cosSkillHelp0");
		
		comment.gameObject.SetActive(true);
		gameObjectSetMgr.instance.setGameObjectLabel(comment, comentVeiw);
		
		playerCosFreeViewUpdate(currentDunCos);
	}



	public	void	cosSelectBtn()
	{
	}

	/// <summary>
	/// Shows the achievement "new" icon when any touch, level or page achievement is complete but
	/// not yet rewarded.
	/// </summary>
	public	void	achievementBtnNewImgCheck()
	{
		DMSimpleJSON.JSONNode 			jsonAchive	=	CDTables.rootJson["tables"]["user"]["achievement"];
		DMSimpleJSON.JSONArray			achiveTouch	=	jsonAchive["touch"].AsArray;
		DMSimpleJSON.JSONArray			achiveLevel	=	jsonAchive["level"].AsArray;
		DMSimpleJSON.JSONArray			achivePage	=	jsonAchive["page"].AsArray;

		bool hasUnclaimedReward = false;
		for(int count=0; count < achiveTouch.Count; count++)
		{
			if(achiveTouch[count]["complete"].AsBool	==	true	&&
			   achiveTouch[count]["reward"].AsBool		==	false)
			{
				hasUnclaimedReward	= true;
				break;
			}
		}

		// Each later list is scanned only while nothing has been found, and every scan stops at
		// its first match.
		if(hasUnclaimedReward	==	false)
		{
			for(int count=0; count < achiveLevel.Count; count++)
			{
				if(achiveLevel[count]["complete"].AsBool	==	true	&&
				   achiveLevel[count]["reward"].AsBool		==	false)
				{
					hasUnclaimedReward	= true;
					break;
				}
			}
		}

		if(hasUnclaimedReward	==	false)
		{
			for(int count=0; count < achivePage.Count; count++)
			{
				if(achivePage[count]["complete"].AsBool	==	true	&&
				   achivePage[count]["reward"].AsBool		==	false)
				{
					hasUnclaimedReward	= true;
					break;
				}
			}
		}

		achievemenNewIcon.SetActive(hasUnclaimedReward);
	}

}
