/*
 * Re-runs achievement checks from saved user data, formats durations, sizes characters, maps
 * grades to colored text and frame sprites, and fills the first event popup, all as helpers on the
 * partial gameMgr component. Data is read from CDTables with keys whose leading "/DB/" is cut off
 * by Substring(4). Three coroutines keep running state: startSkill counts a skill cooldown down in
 * the player node, questIng ticks quest timers and pays gold, and localCurrentTime advances the
 * stored connect time each second and drives event, battery and hot-time checks. Floating "+value"
 * labels are taken from resourceLoadMgr and handed back after 0.6 seconds by getUpAnidEnd.
 */
using UnityEngine;
using DMSimpleJSON;
using System.Collections;
using System.Collections.Generic;
using System;



public partial class gameMgr : MonoBehaviour {
       
    //
    public void completeCheck() {
		// 
		int level = 0;
		string path = "/DB/tables/user/player/lv";
		// "/DB/" is four characters, so the key passed on is "tables/user/player/lv".
		System.String tKeys = path.Substring(4);
		JSONNode jsUserLevelInfo = CDTables.instance.GetData(tKeys);
		level = jsUserLevelInfo.AsInt;
		// The bound is inclusive, so a stored level of 5 makes six calls, for levels 0 through 5.
		for(int i=0; i<level+1; i++) {
			achievementMgr.instance.levelAchievmentCheck(i);
		}
		//
		path = "/DB/tables/user/bestStage";
		System.String sKeys = path.Substring(4);
		JSONNode jsUserStageInfo = CDTables.instance.GetData(sKeys);
		// The loop below runs i from 0 to bestStage and tests stage number i+1, so a bestStage of
		// 49 tests stages 1 to 50 and reaches the milestones 10, 20, 30 and 50.
		int stageArrayCount = jsUserStageInfo.AsInt+1;
		// This value is set at a milestone stage and reset after its check, so only milestone
		// stages are checked.
		int stageCheckInt = -1;
		for(int i=0; i<stageArrayCount; i++) {
			// Fourteen milestone stage numbers, from 10 to 500; any stage between them, such as 11
			// to 19, leaves the flag at -1 and makes no call.
			switch(i+1) {
			case 10: 
				stageCheckInt = 0;
				break;
			case 20: 
				stageCheckInt = 1;
				break;
			case 30: 
				stageCheckInt = 2;
				break;
			case 50: 
				stageCheckInt = 3;
				break;
			case 80: 
				stageCheckInt = 4;
				break;
			case 100: 
				stageCheckInt = 5;
				break;
			case 130: 
				stageCheckInt = 6;
				break;
			case 160: 
				stageCheckInt = 7;
				break;
			case 200: 
				stageCheckInt = 8;
				break;
			case 250: 
				stageCheckInt = 9;
				break;
			case 300: 
				stageCheckInt = 10;
				break;
			case 350: 
				stageCheckInt = 11;
				break;
			case 400: 
				stageCheckInt = 12;
				break;
			case 500: 
				stageCheckInt = 13;
				break;
			}
			// A milestone (stage 10 sets 0) checks the page achievements with its stage number.
			if(stageCheckInt >= 0) {
				achievementMgr.instance.pageAchievmentCheck(i+1);
				stageCheckInt = -1;
			}
		}
		// 업적 - 터치횟수
		path = "/DB/tables/user/achievementTotalTouchCount";
		System.String tuKeys = path.Substring(4);
		JSONNode jsUserTouchCount = CDTables.instance.GetData(tuKeys);
		int touchCount = jsUserTouchCount.AsInt;
		// The loop runs achievementMgr.instance.touchCount times, and the local touchCount does
		// not change inside it, so every pass makes the same call.
		for(int i=0; i<achievementMgr.instance.touchCount; i++) {
			// Only the highest threshold reached is passed: a stored count of 4200 falls in [3000,
			// 5000) and calls touchAchievmentCheck(3000), and a count under 100 matches no band
			// and calls nothing.
			if(100 <= touchCount && 500 > touchCount) {
				achievementMgr.instance.touchAchievmentCheck(100);
			} else if(500 <= touchCount && 1000 > touchCount) {
				achievementMgr.instance.touchAchievmentCheck(500);
			} else if(1000 <= touchCount && 3000 > touchCount) {
				achievementMgr.instance.touchAchievmentCheck(1000);
			} else if(3000 <= touchCount && 5000 > touchCount) {
				achievementMgr.instance.touchAchievmentCheck(3000);
			} else if(5000 <= touchCount && 7000 > touchCount) {
				achievementMgr.instance.touchAchievmentCheck(5000);
			} else if(7000 <= touchCount && 10000 > touchCount) {
				achievementMgr.instance.touchAchievmentCheck(7000);
			} else if(10000 <= touchCount && 15000 > touchCount) {
				achievementMgr.instance.touchAchievmentCheck(10000);
			} else if(15000 <= touchCount && 20000 > touchCount) {
				achievementMgr.instance.touchAchievmentCheck(15000);
			} else if(20000 <= touchCount && 30000 > touchCount) {
				achievementMgr.instance.touchAchievmentCheck(20000);
			} else if(30000 <= touchCount && 50000 > touchCount) {
				achievementMgr.instance.touchAchievmentCheck(30000);
			} else if(50000 <= touchCount) {
				achievementMgr.instance.touchAchievmentCheck(50000);
			}
		}
	}
	public string getSpeechBubbleString(bool playerType)
	{
		string returnText = string.Empty;
		// 언어용 키값
		string path = "/DB/speechBubble";
		// The key becomes "speechBubble", which holds separate key lists for the player and for
		// enemies.
		System.String keys = path.Substring(4);
		JSONNode jsSpeechBubble = CDTables.instance.GetData(keys);
		JSONArray list;
		if(playerType) {
			list = jsSpeechBubble["playerText"].AsArray;
		} else {
			list = jsSpeechBubble["enemyText"].AsArray;
		}
		// The integer form of Random.Range excludes its upper bound, so the index lies between 0
		// and Count-1.
		int index = UnityEngine.Random.Range(0, list.Count);
		// The chosen entry is a translation key and is not shown directly: its text comes from
		// language/arrayTranslation under that key and then under the current language code.
		returnText = CDTables.rootJson["language"]["arrayTranslation"][list[index].Value][globalGameData.getLanguage()].Value;
		// 
		return returnText;
	}
	//
	private IEnumerator startSkill(string skillName, JSONNode jsonUserPlayerInfo)
	{
		// Counts down a cooldown stored as a string under "<skillName>EndCollTime" in the player
		// node, one unit per tick, until it reaches zero.
		int remainTime = 0;
		while(true) { 
			string coolTimeStr = string.Format("{0}EndCollTime", skillName);
            // The value is read from the node again on each pass, so a change made to it elsewhere
            // while this runs is picked up on the next tick.
            remainTime = jsonUserPlayerInfo[coolTimeStr].AsInt;
            // The first decrement happens before any wait: a stored 3 shows 2 at once, then 1 and
            // 0 after the next two waits.
            remainTime--;	
			skillBtnUpdate(skillName, remainTime);
			// The node stores the count as a string, so it is written back with ToString and
			// parsed again by AsInt on the next pass.
			jsonUserPlayerInfo[coolTimeStr] = remainTime.ToString();
			// The file is saved only once, when the count reaches zero, and the coroutine then
			// ends.
			if(remainTime <= 0) {
				fileMgr.instance.fileSave();
				break;
			}
			// The wait is divided by gameSpeed, so at gameSpeed 2 a cooldown of 10 takes about 5
			// seconds.
			yield return new WaitForSeconds(1.0f/gameSpeed);
		}
	}
	//
	public void getUpAni(int payType, string value, Vector3 position)
	{				
		// 해당 prefab를 가져온다.
		GameObject getUpTextItem = resourceLoadMgr.instance.getgetUpTextItem();
		// 
		if(getUpTextItem) {
			// 2배의 보상 조건 체크 & 처리
			int intValue = 0;
			// Doubling needs all four checks: the soul stone pay type, event step 2, eventStep1Day at 2,
			// and a value that parses as an int. A non-numeric value is shown unchanged.
			if(payType == (int)globalGameData.payType.soulStone && eventMgr.instance.currentEventStep == eventMgr.EEVENTSTEP.eventStep2 &&
				eventMgr.instance.eventStep1Day == 2 && int.TryParse(value, out intValue)) {
				// A value of "150" becomes "300"; the label shows the doubled text.
				intValue *= 2;
				value = intValue.ToString();
			}
			//
			getUpTextItem.transform.position = position;
			// GetComponentInChildren also searches the item itself, so the label and sprite may
			// sit on the root or on any child.
			UILabel getUpLabel = getUpTextItem.GetComponentInChildren<UILabel>();
			UISprite getUpSprite = getUpTextItem.GetComponentInChildren<UISprite>();
			// 재화 종류에 따른 값과 에니메이션 설정
			getUpLabel.text = "+"+value;
			// The icon follows the pay type, so the same popup serves every currency.
			getUpSprite.spriteName = getPayIcon(payType);
			//
			StartCoroutine(getUpAnidEnd(getUpTextItem));
		}
	}
	/// <summary>
	/// Hands the label back to the pool once its animation time has passed, so it can be reused by
	/// the next getUpAni call.
	/// </summary>
	IEnumerator getUpAnidEnd(GameObject getUpText)
	{
		yield return new WaitForSeconds(0.6f); // ani 시간 + 0.2f;
		// 
		resourceLoadMgr.instance.setgetUpTextItem(getUpText);
	}

	// 퀘스트 진행
	private IEnumerator questIng()
	{
		// 진행중인 퀘스트만
		int questLv = 0;
		// Filled from questCompleteTimeArray, which is indexed in step with the quest array.
		float completeTime = 0.0f; // 퀘스트 완료 목표 시간
		float remainTime = 0.0f; // 퀘스트 완료까지 남은 시간
		//
		JSONArray questDataArray = jsUserQuestData.AsArray;
		string path = string.Empty;
		// 반복 시작
		while(true) {
			// The loop waits before each tick, and at higher gameSpeed the waits are shorter, but
			// each tick always takes 0.4 off the timers, so quests finish sooner in real time.
			yield return new WaitForSeconds(0.4f/gameSpeed);
			//
			for(int i=0; i<questDataArray.Count; i++) {
				questLv = questDataArray[i]["lv"].AsInt;
				// Quests at level 0 are skipped, so their timers never move.
				if(questLv > 0) {
					// Timers are stored as strings and parsed with AsFloat on every tick.
					remainTime = questDataArray[i]["remainTime"].AsFloat;
					completeTime = questCompleteTimeArray[i];
					//
					remainTime -= 0.4f;
					// 
					if(remainTime <= 0.0f) {
						// 레벨업 가능 상태를 완료해야 한다.
						questDataArray[i]["remainTime"].Value = completeTime.ToString();
						// 
						numUnitAlphabet clearGold = new numUnitAlphabet(questDataArray[i]["rewardGold"].Value);
						// payRise receives the plain number string, while the floating label below
						// gets the alphabet-unit form.
						payRise(globalGameData.payType.gold, 0, clearGold.getNumToString(), false, 3);
						// The reward label appears at the quest pickup point and goes through
						// getUpAni, so the soul stone doubling rule there does not apply to gold.
						getUpAni((int)globalGameData.payType.gold, clearGold.getAlphabetStr(), questGetupPoision.transform.position);
						// 완료 시각을 잔여 시각으로 변경한다.
						remainTime = completeTime;
					}					
					// UI수정
					userQuestUpdate(i, remainTime, completeTime, questLv); 
					// 시간 변경
					questDataArray[i]["remainTime"].Value = remainTime.ToString();			
				}
			}
			//
			path = "/DB/tables/user/quest"; 
			// The whole quest array is written back on every tick, even when no quest is active.
			CDTables.instance.SetData(path.Substring(4), jsUserQuestData);
		}		
	}	

	/// <summary>
	/// Keeps only the two largest units: 90061 gives 1 day and 3661 seconds left, which gives 1
	/// hour, so the result is "1d1h"; 3725 gives "1h2m", 59 gives "59s", and a negative input
	/// becomes "0s".
	/// </summary>
	public string getStringTime5(int second)
	{
		if(second < 0) second = 0;

		int day = 60*60*24;
		string strResult;

		int dayValue = second/(day);
		second -= (dayValue*(day));
		int hour = second/3600;
		second -= hour*3600;
		int minute = second/60;
		second -= minute*60;
		if(dayValue > 0) {
			strResult = string.Format("{0}d{1}h", dayValue, hour);
		} else if(hour > 0) {
			strResult = string.Format("{0}h{1}m", hour, minute);
		} else if(minute > 0) {	
			strResult =  string.Format("{0}m{1}s", minute, second);
		} else {
			strResult = string.Format("{0}s", second);
		}

		return strResult;
	}
	/// <summary>
	/// Uses the same breakdown as getStringTime5, but the unit words come from the "day", "hour",
	/// "min" and "sec" string keys, with no separators between the numbers and the words.
	/// </summary>
	public string getStringTime4(int second)
	{		
		if(second < 0) second = 0;

		int day = 60*60*24;
		string strResult;

		int dayValue = second/(day);
		second -= (dayValue*(day));
		int hour = second/3600;
		second -= hour*3600;
		int minute = second/60;
		second -= minute*60;
		if(dayValue > 0) {
			strResult = string.Format("{0}{1}{2}{3}", dayValue, stringMgr.instance.getJsonToStringData("day"), hour, 
			                          stringMgr.instance.getJsonToStringData("hour"));
		} else if(hour > 0) {
			strResult = string.Format("{0}{1}{2}{3}", hour, stringMgr.instance.getJsonToStringData("hour"), minute,
			                          stringMgr.instance.getJsonToStringData("min"));
		} else if(minute > 0) {	
			strResult =  string.Format("{0}{1}{2}{3}", minute, stringMgr.instance.getJsonToStringData("min"), second,
			                           stringMgr.instance.getJsonToStringData("sec"));
		} else {
			strResult = string.Format("{0}{1}", second, stringMgr.instance.getJsonToStringData("sec"));
		}

		return strResult;
	}    

	/// <summary>
	/// Hours are not rolled into days, so 90061 gives "25:01:01", and 360000 gives "100:00:00"
	/// because the two-digit format is only a minimum.
	/// </summary>
	public string getStringTime3(int second)
	{
      	if(second < 0) second = 0;

		int hour = second/3600;
		second -= hour*3600;
		int minute = second/60;
		second -= minute*60;

		return string.Format("{0:00}:{1:00}:{2:00}", hour, minute, second);
	}	
	/// <summary>
	/// Any full hour switches to total minutes, so 3725 gives "62m"; under an hour it gives minutes
	/// and seconds, so 125 gives "02:05".
	/// </summary>
	public string getStringTime2(int second)
	{
		if(second < 0) second = 0;

		int hour = second/3600;
		second -= hour*3600;
		int minute = second/60;
		second -= minute*60;

		string str = string.Empty;
		if(minute > 999 || hour > 0) {
			str = string.Format("{0}m", hour*60+minute);
		} else {
			str = string.Format("{0:00}:{1:00}", minute, second);
		}

		return str;
	}	

	private IEnumerator localCurrentTime()
	{		
		// The node is kept across ticks and changed in place, so the stored lastConnectTime grows
		// by one each second.
		string path = "/DB/tables/user/lastConnectTime";
		JSONNode jsonLastConnectTime = CDTables.instance.GetData(path.Substring(4));
		int timeValue = 0;
		while(true) {
			// WaitForSeconds uses scaled time, and unlike the other loops here it is not divided
			// by gameSpeed.
			yield return new WaitForSeconds(1);
			//
			timeValue = jsonLastConnectTime.AsInt;
			jsonLastConnectTime.AsInt = timeValue+1;
			//
			LOCAL_SECOND = timeValue + 60*60*utcTime;
			
			// 이벤트 체크
			if(eventMgr.instance.currentEventStep == eventMgr.EEVENTSTEP.eventStep2) {
				// Each event step runs its own check every second; the steps are separate tests,
				// so only the current step's check runs.
				eventPopupCompleteCheck1();
			}
			if(eventMgr.instance.currentEventStep == eventMgr.EEVENTSTEP.eventStep3) {
				eventPopupCompleteCheck2();
			}
			if(eventMgr.instance.currentEventStep == eventMgr.EEVENTSTEP.eventStep4) {
				eventStep3Time();
			}
			//
			if(timeValue%180 == 0) { // 3분 마다 체크
				// Runs when the value before the increment is a multiple of 180, so once every 180
				// ticks, and also on the first tick if the stored value already is one.
				float battery = GetBatteryLevel();
				// A reading under 10 starts a 60-tick shutdown countdown; play is not paused while
				// it runs.
				if(battery < 10) {
					// 강제 종료 (코루틴으로 60초 뒤 종료)
					StartCoroutine(gameQuitStart(60));
				}
				// Hot time and all events are checked on the same 180-tick schedule as the
				// battery.
				hotTimeCheck();
				checkAllEvent();
			}
		}
	}
	public void gameQuit()
	{
		Application.Quit();
	}
	private IEnumerator gameQuitStart(int sec)
	{
		// Counts down once per second: with sec 60 the messages show 59 down to 0, the game saves
		// when 2 is reached, and it quits when the count reaches 0.
		int end = sec;
		// This first string is replaced before it is shown, because the first message is built
		// only after the first wait.
		string msg = string.Format(stringMgr.instance.getJsonToStringData("batteryFail"), sec);
		while(true) {
			yield return new WaitForSeconds(1.0f);
			end--;
			msg = string.Format(stringMgr.instance.getJsonToStringData("batteryFail"), end);
			systemMessage(msg, 1.0f);
			// The save comes two ticks before the quit, so progress is written before
			// Application.Quit.
			if(end == 2) fileMgr.instance.fileSave();
			if(end <= 0) {
				gameQuit();
			}
		}
	}
	//
	public JSONNode findMyFellowInfo(string fellowName)
	{
		// Stays null when no entry matches, so callers must handle a null result.
		JSONNode returnNode = null;
		//
		string path = "/DB/tables/user/fellowInfo/fellowList";
		System.String skeys = path.Substring(4);
		JSONNode jsufellowlist = CDTables.instance.GetData(skeys);
		JSONArray jaFellowList = jsufellowlist.AsArray;
		for(int i=0; i<jaFellowList.Count; i++) {
			// The comparison is case-sensitive, and the first matching entry wins; a null
			// fellowName throws here.
			if(fellowName.Equals(jaFellowList[i]["prefab"].Value)) {
				returnNode = jaFellowList[i];
				break;
			}
		}
		return returnNode;
	}
	public string setCharacterGradeText(UILabel text, int grade)
	{
		// Grades 1 to 6 map to the letters C, B, A, S, R and U, each wrapped in an NGUI color tag
		// and followed by [ffffff], which turns the color back to white for any text after it. Any
		// other grade gives an empty string.
		string gradeStr;
		switch(grade) {
		case 1:
			gradeStr = "[ebebeb]"+"C"+"[ffffff]";
			break;
		case 2:
			gradeStr = "[ff6464]"+"B"+"[ffffff]";
			break;
		case 3:
			gradeStr = "[668eff]"+"A"+"[ffffff]";
			break;
		case 4:
			gradeStr = "[ff57c2]"+"S"+"[ffffff]";
			break;
		case 5:
			gradeStr = "[ff7d2e]"+"R"+"[ffffff]";
			break;
		case 6:
			gradeStr = "[ffde00]"+"U"+"[ffffff]";
			break;
		default:
			gradeStr = string.Empty;
			break;
		}
		// A null label is allowed, so the method can also be used only to build the string, as
		// updateEventPopStep0 does.
		if(text != null)
			text.text = gradeStr;
		//
		return gradeStr;
	}
	public void setCharacterGradeFrameImg(int grade, UISprite iconBgName, UISprite iconEdgeName)
	{
		// Uses the same grade range as setCharacterGradeText; for any other grade both sprites
		// keep their current images.
		switch(grade) {
		case 1:
			iconBgName.spriteName = "Photo-Frame00_c";
			iconEdgeName.spriteName = "Photo-Frame01_c";
			break;
		case 2:
			iconBgName.spriteName = "Photo-Frame00_b";
			iconEdgeName.spriteName = "Photo-Frame01_b";
			break;
		case 3:
			iconBgName.spriteName = "Photo-Frame00_a";
			iconEdgeName.spriteName = "Photo-Frame01_a";
			break;
		case 4:
			iconBgName.spriteName = "Photo-Frame00_s";
			iconEdgeName.spriteName = "Photo-Frame01_s";
			break;
		case 5:
			iconBgName.spriteName = "Photo-Frame00_r";
			iconEdgeName.spriteName = "Photo-Frame01_r";
			break;
		case 6:
			iconBgName.spriteName = "Photo-Frame00_u";
			iconEdgeName.spriteName = "Photo-Frame01_u";
			break;
		default:
			break;
		}
	}
	//
	public Vector3 getCharacterSize(string name)
	{
		// Six listed bosses get 40, the player gets 60 and every other name gets 50.
		Vector3 returnScale = new Vector3();
		if(name.Equals("boss8") || name.Equals("boss23") || name.Equals("boss28")|| name.Equals("boss29")|| name.Equals("boss1001")|| name.Equals("boss1002")) {
			returnScale.Set(40, 40, 40);
		} else if(name.Equals("player")) {
			returnScale.Set(60, 60, 60);
		} else {
			returnScale.Set(50, 50, 50);
		}
		// In the saint dungeon every name gets 25, overriding the choice above.
		if(dungeonManager.instance._isSaintDungeon) {
			returnScale.Set(25, 25, 25);
		}
		return returnScale;
	}
	public Vector3 getCharacterSize_SaintInfo(string name)
	{
		// Sizes used on the saint info screen, and separate from the battle sizes in
		// getCharacterSize_Saint.
		Vector3 returnScale = new Vector3();
		if(name.Equals("boss1000")) {
			returnScale.Set(70, 70, 70);
		} else if(name.Equals("boss1001")) {
			returnScale.Set(50, 50, 50);
		} else {
			returnScale.Set(60, 60, 60);
		}
		return returnScale;
	}
	public Vector3 getCharacterSize_Saint(string name)
	{
		Vector3 returnScale = new Vector3();
		if(name.Equals("boss1000")) {
			returnScale.Set(80, 80, 80);
		} else {
			returnScale.Set(60, 60, 60);
		}
		return returnScale;
	}

	//
	public void loadEventPopup()
	{
		// Event steps 1 to 4 open popups 0 to 3; 5 is only a marker for "no popup".
		eventMgr.EEVENTSTEP step = eventMgr.instance.currentEventStep;
		int popupNumber = 0;
		switch(step) {
		case eventMgr.EEVENTSTEP.eventStep1:
			popupNumber = 0;
			break;
		case eventMgr.EEVENTSTEP.eventStep2:
			popupNumber = 1;
			break;
		case eventMgr.EEVENTSTEP.eventStep3:
			popupNumber = 2;
			break;
		case eventMgr.EEVENTSTEP.eventStep4:
			popupNumber = 3;
			break;
		default:
			// step == noEvent, 
			popupNumber = 5;
			break;
		}
		//		
		if(popupNumber == 5) {
			// With no active step, a help message is shown for 3 seconds instead of a popup.
			systemMessage(stringMgr.instance.getJsonToStringData("eventHelp2"), 3.0f);
			return;
		}
		string path = string.Format("eventPopup{0}", popupNumber);
		// When the prefab is missing the method returns quietly, and the new-event icon stays on.
		GameObject popUp = Resources.Load("prefab/popup/"+path) as GameObject;
		if(popUp == null) {
			return;
		}
		// The anchor is found by its full hierarchy path, and GameObject.Find only finds active
		// objects; if it is missing, .transform throws.
		Vector3 position = GameObject.Find("/root/UI Root/doorPoision").transform.position;
		GameObject inst = Instantiate(popUp, position, Quaternion.identity);
		inst.transform.parent = GameObject.Find("/root").transform;
		// The clone is named "eventPopupN", so that updateEventPopStep0 can find popup 0 by name
		// with GameObject.Find.
		inst.transform.name = path;
		// 팝업 연결은 뉴터치도 끄고 
		eventNewIcon.SetActive(false);
	}
	public void updateEventPopStep0()
	{
		// Expects popup 0 to be open already, which loadEventPopup creates for eventStep1; if it
		// is missing, the later FindChild call throws.
		GameObject popStep0 = GameObject.Find("eventPopup0");
		string path;
		// json 파일 로드
		path = "/DB/eventInfo/eventStepInfo0";
		System.String keys = path.Substring(4);
		JSONNode jsuEventStepInfo0 = CDTables.instance.GetData(keys);
		//
		path = "/DB/tables/user/eventInfo/eventStep0";
		keys = path.Substring(4);
		JSONNode jsuEventStep0 = CDTables.instance.GetData(keys);
		// 
		JSONNode jsStage = jsuEventStepInfo0["stage"];
		JSONNode jsLevel = jsuEventStepInfo0["level"];
		JSONNode jsStone = jsuEventStepInfo0["stoneDungeon"];
		JSONNode jsFormer = jsuEventStepInfo0["former"];
		JSONNode jsFellowUpgrade = jsuEventStepInfo0["fellowUpgrade"];
		JSONNode jsSaintLevel = jsuEventStepInfo0["saintLevel"];
		JSONNode jsFellowTake = jsuEventStepInfo0["fellowTakeGrade"];
		JSONNode jsRelic = jsuEventStepInfo0["relic"];
		JSONNode jsCfView = jsuEventStepInfo0["cfView"];
		//
		JSONArray jaStep = jsStage.AsArray;
        JSONArray jaLevel = jsLevel.AsArray;
        JSONArray jaStone = jsStone.AsArray;
        JSONArray jaFormer = jsFormer.AsArray;
        JSONArray jaFellowUpgrade = jsFellowUpgrade.AsArray;
        JSONArray jaSaint = jsSaintLevel.AsArray;
        JSONArray jaFellowTake = jsFellowTake.AsArray;
        JSONArray jaRelic = jsRelic.AsArray;
        JSONArray jaCfView = jsCfView.AsArray;
        //
        int count0 = jsStage.Count;
        int count1 = jsLevel.Count;
        int count2 = jsStone.Count;
        int count3 = jsFormer.Count;
        int count4 = jsFellowUpgrade.Count;
        int count5 = jsSaintLevel.Count;
        int count6 = jsFellowTake.Count;
        int count7 = jsRelic.Count;
        int count8 = jsCfView.Count;
        //
		Transform btn0s = null;
		btn0s = popStep0.transform.FindChild("btnPanel/btnScroll");
		//
		int value, payType, payValue;
		bool clearable, comp, cumulative;
		Transform btn_0, BG_0, label_0, icon_0, value_0;
		//
		int step = jsuEventStep0["stage"]["step"].AsInt;
		JSONArray states = jsuEventStep0["stage"]["state"].AsArray;
		// A step past the end is clamped to the last entry, so a finished category keeps showing
		// its final reward; with 3 entries, a step of 3 becomes 2.
		if(count0 <= step) step = count0-1;
		int state = states[step].AsInt;
		value = jaStep[step]["value"].AsInt;
		payType = jaStep[step]["payType"].AsInt;
		payValue = jaStep[step]["payValue"].AsInt;
		//
		clearable = (state == 0 ? true : false);
		comp = (state == 1 ? true : false);
		cumulative = (state == 2 ? true : false);
		//
		btn_0 = btn0s.FindChild("0");
		BG_0 = btn_0.FindChild("bg");
		label_0 = BG_0.FindChild("label");		
		icon_0 = BG_0.FindChild("icon");
		value_0 = BG_0.FindChild("value");
		//
		eventRewardBtnInit(btn_0, clearable, comp, cumulative);
		gameObjectSetMgr.instance.setGameObjectSprite(icon_0, getPayIcon(payType));
		gameObjectSetMgr.instance.setGameObjectLabel(value_0, payValue.ToString());
		//
		string strit;
		int pageEx, stageEx;
		//
		pageEx = (value-1)/globalGameData.maxStageCount+1;
		stageEx = (value-1)%globalGameData.maxStageCount+1;
		//
		strit = stringMgr.instance.getJsonToStringData("eventHelp40");
		string labelText0 = string.Format(strit, pageEx, stageEx);
		gameObjectSetMgr.instance.setGameObjectLabel(label_0, labelText0);
		//
		step = jsuEventStep0["level"]["step"].AsInt;
		states = jsuEventStep0["level"]["state"].AsArray;
		if(count1 <= step) step = count1-1;
		state = states[step].AsInt;
		value = jaLevel[step]["value"].AsInt;
		payType = jaLevel[step]["payType"].AsInt;
		payValue = jaLevel[step]["payValue"].AsInt;
		//
		clearable = (state == 0 ? true : false);
		comp = (state == 1 ? true : false);
		cumulative = (state == 2 ? true : false);
		//
		btn_0 = btn0s.FindChild("1");
		BG_0 = btn_0.FindChild("bg");
		label_0 = BG_0.FindChild("label");		
		icon_0 = BG_0.FindChild("icon");
		value_0 = BG_0.FindChild("value");
		//
		eventRewardBtnInit(btn_0, clearable, comp, cumulative);
		gameObjectSetMgr.instance.setGameObjectSprite(icon_0, getPayIcon(payType));
		gameObjectSetMgr.instance.setGameObjectLabel(value_0, payValue.ToString());
		//
		strit = stringMgr.instance.getJsonToStringData("eventHelp41");
		string labelText1 = string.Format(strit, value);
		gameObjectSetMgr.instance.setGameObjectLabel(label_0, labelText1);
		//
		step = jsuEventStep0["stoneDungeon"]["step"].AsInt;
		states = jsuEventStep0["stoneDungeon"]["state"].AsArray;
		if(count2 <= step) step = count2-1;
		state = states[step].AsInt;
		value = jaStone[step]["value"].AsInt;
		payType = jaStone[step]["payType"].AsInt;
		payValue = jaStone[step]["payValue"].AsInt;
		//
		clearable = (state == 0 ? true : false);
		comp = (state == 1 ? true : false);
		cumulative = (state == 2 ? true : false);
		//
		btn_0 = btn0s.FindChild("2");
		BG_0 = btn_0.FindChild("bg");
		label_0 = BG_0.FindChild("label");		
		icon_0 = BG_0.FindChild("icon");
		value_0 = BG_0.FindChild("value");
		//
		eventRewardBtnInit(btn_0, clearable, comp, cumulative);
		gameObjectSetMgr.instance.setGameObjectSprite(icon_0, getPayIcon(payType));
		gameObjectSetMgr.instance.setGameObjectLabel(value_0, payValue.ToString());
		//
		strit = stringMgr.instance.getJsonToStringData("eventHelp42");
		string labelText2 = string.Format(strit, value);
		gameObjectSetMgr.instance.setGameObjectLabel(label_0, labelText2);
		//
		step = jsuEventStep0["former"]["step"].AsInt;
		states = jsuEventStep0["former"]["state"].AsArray;
		if(count3 <= step) step = count3-1;
		state = states[step].AsInt;
		value = jaFormer[step]["value"].AsInt;
		payType = jaFormer[step]["payType"].AsInt;
		payValue = jaFormer[step]["payValue"].AsInt;
		//
		clearable = (state == 0 ? true : false);
		comp = (state == 1 ? true : false);
		cumulative = (state == 2 ? true : false);
		//
		btn_0 = btn0s.FindChild("3");
		BG_0 = btn_0.FindChild("bg");
		label_0 = BG_0.FindChild("label");		
		icon_0 = BG_0.FindChild("icon");
		value_0 = BG_0.FindChild("value");
		//
		eventRewardBtnInit(btn_0, clearable, comp, cumulative);
		gameObjectSetMgr.instance.setGameObjectSprite(icon_0, getPayIcon(payType));
		gameObjectSetMgr.instance.setGameObjectLabel(value_0, payValue.ToString());
		//
		strit = stringMgr.instance.getJsonToStringData("eventHelp43");
		string labelText3 = string.Format(strit, value);
		gameObjectSetMgr.instance.setGameObjectLabel(label_0, labelText3);
		// 
		step = jsuEventStep0["fellowUpgrade"]["step"].AsInt;
		states = jsuEventStep0["fellowUpgrade"]["state"].AsArray;
		if(count4 <= step) step = count4-1;
		state = states[step].AsInt;
		value = jaFellowUpgrade[step]["value"].AsInt;
		payType = jaFellowUpgrade[step]["payType"].AsInt;
		payValue = jaFellowUpgrade[step]["payValue"].AsInt;
		//
		clearable = (state == 0 ? true : false);
		comp = (state == 1 ? true : false);
		cumulative = (state == 2 ? true : false);
		//
		btn_0 = btn0s.FindChild("4");
		BG_0 = btn_0.FindChild("bg");
		label_0 = BG_0.FindChild("label");		
		icon_0 = BG_0.FindChild("icon");
		value_0 = BG_0.FindChild("value");
		//
		eventRewardBtnInit(btn_0, clearable, comp, cumulative);
		gameObjectSetMgr.instance.setGameObjectSprite(icon_0, getPayIcon(payType));
		gameObjectSetMgr.instance.setGameObjectLabel(value_0, payValue.ToString());
		//
		string labelText4 = labelText3;
		// Steps 0 to 2 each have their own text; any other step keeps labelText3, the label of the
		// previous button.
		switch(step) {
		case 0:
			labelText4 = stringMgr.instance.getJsonToStringData("eventHelp44");
			break;
		case 1:
			labelText4 = stringMgr.instance.getJsonToStringData("eventHelp45");
			break;
		case 2:
			labelText4 = stringMgr.instance.getJsonToStringData("eventHelp46");
			break;
		}
		gameObjectSetMgr.instance.setGameObjectLabel(label_0, labelText4);
		//
		step = jsuEventStep0["saintLevel"]["step"].AsInt;
		states = jsuEventStep0["saintLevel"]["state"].AsArray;
		if(count5 <= step) step = count5-1;
		state = states[step].AsInt;
		value = jaSaint[step]["value"].AsInt;
		payType = jaSaint[step]["payType"].AsInt;
		payValue = jaSaint[step]["payValue"].AsInt;
		//
		clearable = (state == 0 ? true : false);
		comp = (state == 1 ? true : false);
		cumulative = (state == 2 ? true : false);
		//
		btn_0 = btn0s.FindChild("5");
		BG_0 = btn_0.FindChild("bg");
		label_0 = BG_0.FindChild("label");		
		icon_0 = BG_0.FindChild("icon");
		value_0 = BG_0.FindChild("value");
		//
		eventRewardBtnInit(btn_0, clearable, comp, cumulative);
		gameObjectSetMgr.instance.setGameObjectSprite(icon_0, getPayIcon(payType));
		gameObjectSetMgr.instance.setGameObjectLabel(value_0, payValue.ToString());
		//
		strit = stringMgr.instance.getJsonToStringData("eventHelp47");
		string labelText5 = string.Format(strit, value);
		gameObjectSetMgr.instance.setGameObjectLabel(label_0, labelText5);
		//
		step = jsuEventStep0["fellowTakeGrade"]["step"].AsInt;
		states = jsuEventStep0["fellowTakeGrade"]["state"].AsArray;
		if(count6 <= step) step = count6-1;
		state = states[step].AsInt;
		value = jaFellowTake[step]["value"].AsInt;
		payType = jaFellowTake[step]["payType"].AsInt;
		payValue = jaFellowTake[step]["payValue"].AsInt;
		//
		clearable = (state == 0 ? true : false);
		comp = (state == 1 ? true : false);
		cumulative = (state == 2 ? true : false);
		//
		btn_0 = btn0s.FindChild("6");
		BG_0 = btn_0.FindChild("bg");
		label_0 = BG_0.FindChild("label");		
		icon_0 = BG_0.FindChild("icon");
		value_0 = BG_0.FindChild("value");
		//
		eventRewardBtnInit(btn_0, clearable, comp, cumulative);
		gameObjectSetMgr.instance.setGameObjectSprite(icon_0, getPayIcon(payType));
		gameObjectSetMgr.instance.setGameObjectLabel(value_0, payValue.ToString());
		//
		string fellowType = string.Empty;
		strit = stringMgr.instance.getJsonToStringData("eventHelp48");
		// Here the value is a grade, so 4 becomes "[ff57c2]S[ffffff]" in the label.
		fellowType = setCharacterGradeText(null, value);
		string labelText6 = string.Format(strit, fellowType);
		gameObjectSetMgr.instance.setGameObjectLabel(label_0, labelText6);
		//
		step = jsuEventStep0["relic"]["step"].AsInt;
		states = jsuEventStep0["relic"]["state"].AsArray;
		if(count7 <= step) step = count7-1;
		state = states[step].AsInt;
		value = jaRelic[step]["value"].AsInt;
		payType = jaRelic[step]["payType"].AsInt;
		payValue = jaRelic[step]["payValue"].AsInt;
		//
		clearable = (state == 0 ? true : false);
		comp = (state == 1 ? true : false);
		cumulative = (state == 2 ? true : false);
		//
		btn_0 = btn0s.FindChild("7");
		BG_0 = btn_0.FindChild("bg");
		label_0 = BG_0.FindChild("label");		
		icon_0 = BG_0.FindChild("icon");
		value_0 = BG_0.FindChild("value");
		//
		eventRewardBtnInit(btn_0, clearable, comp, cumulative);
		gameObjectSetMgr.instance.setGameObjectSprite(icon_0, getPayIcon(payType));
		gameObjectSetMgr.instance.setGameObjectLabel(value_0, payValue.ToString());
		//
		strit = stringMgr.instance.getJsonToStringData("eventHelp49");
		string labelText7 = string.Format(strit, value);
		gameObjectSetMgr.instance.setGameObjectLabel(label_0, labelText7);
		//
		step = jsuEventStep0["cfView"]["step"].AsInt;
		states = jsuEventStep0["cfView"]["state"].AsArray;
		if(count8 <= step) step = count8-1;
		state = states[step].AsInt;
		value = jaCfView[step]["value"].AsInt;
		payType = jaCfView[step]["payType"].AsInt;
		payValue = jaCfView[step]["payValue"].AsInt;
		//
		clearable = (state == 0 ? true : false);
		comp = (state == 1 ? true : false);
		cumulative = (state == 2 ? true : false);
		//
		btn_0 = btn0s.FindChild("8");
		BG_0 = btn_0.FindChild("bg");
		label_0 = BG_0.FindChild("label");		
		icon_0 = BG_0.FindChild("icon");
		value_0 = BG_0.FindChild("value");
		//
		eventRewardBtnInit(btn_0, clearable, comp, cumulative);
		gameObjectSetMgr.instance.setGameObjectSprite(icon_0, getPayIcon(payType));
		gameObjectSetMgr.instance.setGameObjectLabel(value_0, payValue.ToString());
		//
		strit = stringMgr.instance.getJsonToStringData("eventHelp50");
		string labelText8 = string.Format(strit, value);
		gameObjectSetMgr.instance.setGameObjectLabel(label_0, labelText8);
		// 이벤트 종료체크
		eventPopupCompleteCheck0();
		// 종료 처리
		// 종료인경우

		string endText;
		Transform endEventText = popStep0.transform.FindChild("btnPanel/endEventText");
		// The end flag switches the footer between the eventHelp2 text and the eventComment1 text.
		if(jsuEventStep0["end"].AsBool) {			
			endText = stringMgr.instance.getJsonToStringData("eventHelp2");
		} else {			
			endText = stringMgr.instance.getJsonToStringData("eventComment1");
		}
		gameObjectSetMgr.instance.setGameObjectLabel(endEventText, endText);


	}
}
