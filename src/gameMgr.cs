/*
 * A Unity MonoBehaviour singleton that holds the game's shared state flags, UI references and
 * object pools, and keeps the save tree reached through CDTables up to date. Awake publishes the
 * instance, gathers spawn point transforms, loads the stage and quest tables, fills some user
 * defaults and then starts the resource pool. The other methods shown change that same JSON tree
 * in place: dayInit resets daily counters keyed on the local date, and gameEventCheck picks the
 * active event from the local clock. Several one-time routines are each guarded by a flag under
 * user/history and pay rewards through payRise and loadNoticePopupPrefab. Most of these routines
 * set their flag before paying, so a given flag pays at most once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DMSimpleJSON;
using GooglePlayGames;

public partial class gameMgr : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake, so other scripts reach this manager through gameMgr.instance; if a second
	/// gameMgr wakes later, it replaces the first.
	/// </summary>
	public static gameMgr instance = null;
	/// <summary>
	/// Added to interval lengths to turn them into stored end times, for example for fellowInfo and
	/// smugglerShop shopUpdateEndTime.
	/// </summary>
	public int LOCAL_SECOND = 0;
	public bool isAutoGame = false;
	public bool isGamePause = false;
	public bool isGameOver = false;
	public bool isStageClear = false;
	public bool isDungeon = false;
	public bool isSkillStart = false;
	public bool isChe = false;
	public bool saveBtnLock = false;

	/// /////////// fever
	public GameObject nextStageBlackBg;
	public GameObject warningBg;
	public GameObject lockMenu;
	public GameObject warPanelLock;
	public GameObject dungeonPanelLock;
	public GameObject formerBtnLock;
	public GameObject dungeonExitLock1;
	public GameObject dungeonExitLock2;
	public GameObject questGetupPoision;
	public characterCtrl saintUpgradeCtrl;
	public UILabel buffLabel;
	public UILabel menuStatLabel;
	public UILabel cfBoostCountLabel;

	/// /////////// chapter
	public int currentStageStoneSkillStep = 0;
	public int currentMission = 0;
	public int currentStage = 0; // 현재 스테이지 번호
	public int bestStage = 0;
	/// /////////// chapter

	/// /////////// Slider - hp
	public UISlider playerSlider;
	public UILabel playerHpText;
	public UILabel playerDamageText;
	public UILabel playerCriticalText;
	public UILabel playerDeadlyText;
	/// /////////// Slider - hp

	/// /////////// camera size
	public Camera cameraSize;
	public UISlider cameraSlider;
	/// /////////// camera size

	/// /////////// dynimic width width
	public GameObject widthUi;
	public GameObject uiCamera;
	/// /////////// dynimic width

	/// /////////// Achievemen New
	public GameObject achievemenNewIcon;
	/// /////////// Achievemen New

	public GameObject eventNewIcon;
	Transform eventRemainTimeTr;

	/// /////////// skill UI
	public GameObject specialSkillBg;

	// VS Tab
	public GameObject feverBar;
	public UISlider feverSlider;
	public UILabel feverLabel;

	// Bottom Tab
	public GameObject skillSilinceLock;
	public GameObject skillSilinceLock_width;

	public GameObject doorObj;
	public GameObject brushObj;

	public UILabel autoTimeLabel;
	public UILabel gameSpeedLabel;
	public UILabel autoSkillLabel;
	public UISprite autoSkillSprite;

	// width tab
	public UILabel widthAutoSkillLabel;
	public UISprite widthAutoSkillSprite;

	/// <summary>
	/// Gets or sets the _auto skill on.
	/// </summary>
	/// <value><c>true</c> if _auto skill on; otherwise, <c>false</c>.</value>
	public bool _autoSkillOn = false;
	/// ////////////////////////////
	/// 
	/// //////////////////////////// 던전 정보
	public UILabel dungeonTimeUpdateLabel;
	/// ////////////////////////////

	/// ////////////////////////////
	/// 총 플레이어 hp
	public numUnitAlphabet playerCharacterTotalHp;

	/// 총 플레이어 데미지
	public numUnitAlphabet playerDamage;

	/// 주인공
	public playerCtrl playerCharacterObj;
	public playerCtrl playerFreeViewObj;

	/// 포탈
	public characterCtrl playerPotalObj;
	public characterCtrl enemyPotalObj;

	public Coroutine startWarningBgCoroutine;
	public Coroutine enemyGargoyleSkillStartCoroutine;
	public Coroutine skillStartCoroutine;
	public Coroutine openingCoroutine;

	public List<GameObject> monsterPool = new List<GameObject>();
	public List<GameObject> playerPool = new List<GameObject>();
	public List<GameObject> playerSkillColliderPool = new List<GameObject>();

	///////////////////////////////
	// fellow , monster zen 
	///////////////////////////////
	public int fellowZenCount = 0;
	float fellowZenTime = 0f;

	public int monsterZenCount = 0;
	///////////////////////////////
	// fellow , monster zen 
	///////////////////////////////
	// 스피드
	public float gameSpeed = 2;
	/// <summary>
	/// Filled in Awake with GetComponentsInChildren&lt;Transform&gt;, which also returns the
	/// parent's own Transform, so element 0 is the container and the spawn points follow.
	/// </summary>
	Transform[] enemyPoints;
	Transform[] playerPoints;
	Transform[] potalPoints;

	/// <summary>
	/// The stage table loaded in Awake; its entry count becomes maxStage.
	/// </summary>
	JSONArray jsStageArray = null;
	JSONNode jsUserQuestData = null;
	JSONArray fellowList;

	Coroutine _createBossMonsterCoroutine = null;
	Coroutine _createEnemyMonsterCoroutine = null;

	/// <summary>
	/// The node is kept next to achievementTotalTouchCount, which Awake copies from it as an int.
	/// </summary>
	JSONNode achievementTotalTouchCountJs;
	public int achievementTotalTouchCount = 0;

	/// <summary>
	/// 게임 데이미지 이펙트
	/// </summary>
	public bool isDamageEffectOn = true;
	/// <summary>
	/// 스피치 버블
	/// </summary>
	public bool isSpeechOn = true;

	/// <summary>
	/// 성인력 버프 상태 
	/// </summary>
	public ESAINTBUFF _saintBuff = ESAINTBUFF.none;

	// 기본 소환부적의 효과
	public int gameCfBuf = globalGameData.cfBufOriginValue;
	// 가든 돌에 사용될 돌 조각의 물체
	public int stoneSelectCompoment = -1;

	public bool resolutionelusPortrait;
	public bool resolutionelusSwitch;
	public float offsetY;
	public float gargoyleDamagePer;
	bool stoneCompmentLock;
	bool noConnectResultCheck;
	int fellowSortState;
	public int relicSortState;
	/// <summary>
	/// Set in Awake to the number of entries in the stage table.
	/// </summary>
	int maxStage;
	string relicIndex;
	Vector3 feverIconPos;
	public JSONArray devnoteArray;
	int utcTime;
	int loadingTimeout;
	string _runNotYetConsumeId;

	List<fellowSortInfo> fellowSortList = new List<fellowSortInfo>();
	public List<relicSortInfo> relicSortList = new List<relicSortInfo>();
	/// <summary>
	/// One entry per quest, in questArray order, holding that quest's "time" value.
	/// </summary>
	List<int> questCompleteTimeArray = new List<int>();

	/// <summary>
	/// Runs before Start, so LOCAL_SECOND still holds its field value here, and every table read
	/// below must already be loaded in CDTables.
	/// </summary>
	private void Awake(){
		instance = this;
		// The scene must contain these absolute hierarchy paths; if GameObject.Find returns null,
		// the GetComponentsInChildren call throws and the rest of Awake does not run.
		enemyPoints = GameObject.Find ("/root/game Root/gameMap/SpawnPoint").GetComponentsInChildren<Transform> ();
		playerPoints = GameObject.Find ("/root/game Root/gameMap/PlayerSpawnPoint").GetComponentsInChildren<Transform> ();
		potalPoints = GameObject.Find ("/root/game Root/gameMap/PotalSpawnPoint").GetComponentsInChildren<Transform> ();
		// The two extra buttons are switched on only when globalGameData.cheVer is set; otherwise
		// their scene state is left alone.
		if (globalGameData.cheVer) {
			GameObject cheBtnObj = GameObject.Find("/root/UI Root/uiCamera/main/topUi/cheBtn");
			cheBtnObj.SetActive(true);
			GameObject cheHiddnedBtnObj = GameObject.Find("/root/UI Root/uiCamera/hiddnedBtn");
			cheHiddnedBtnObj.SetActive(true);
		}
		string jsonFilePath = "/DB/stageDataArray/stageDataArray";
		// Substring(4) removes the four-character "/DB/" prefix, so GetData receives
		// "stageDataArray/stageDataArray"; every lookup in this class uses the same trimming.
		JSONNode data = CDTables.instance.GetData (jsonFilePath.Substring(4));
		jsStageArray = data.AsArray;
		// 총 스테이지 
		maxStage = jsStageArray.Count;

		jsonFilePath = "/DB/quest/questArray";
		JSONArray js;
		JSONNode data1 = CDTables.instance.GetData (jsonFilePath.Substring(4));
		js = data1.AsArray;
		// Only the "time" field of each quest is kept; a quest with no time adds 0.
		for (int i = 0; i < js.Count; i++) {
			questCompleteTimeArray.Add(js[i]["time"].AsInt);
		}

		jsonFilePath = "/DB/tables/user/quest";
		jsUserQuestData = CDTables.instance.GetData (jsonFilePath.Substring(4));

		string filePath = "/DB/tables/user/fellowInfo";
		JSONNode data2 = CDTables.instance.GetData (filePath.Substring (4));

		// A stored end time of 0 is filled from the interval plus LOCAL_SECOND. LOCAL_SECOND is
		// still at its field default when Awake runs, since Start sets it later.
		if (data2 ["shopUpdateEndTime"].AsInt == 0) {
			int endTime = data2 ["shopUpdateTime"].AsInt;
			// Example: a shopUpdateTime of 3600 with LOCAL_SECOND at 0 stores the string "3600";
			// the end time is written as a string, not as a number.
			data2 ["shopUpdateEndTime"] = (endTime + LOCAL_SECOND).ToString ();
		}

		jsonFilePath = "/DB/tables/user/achievementTotalTouchCount";
		achievementTotalTouchCountJs = CDTables.instance.GetData (jsonFilePath.Substring(4));
		achievementTotalTouchCount = achievementTotalTouchCountJs.AsInt;

		// Called last, after all the table reads above.
		resourceLoadMgr.instance.initPool ();
	}

	/// <summary>
	/// Pause unity.
	/// </summary>
	/// <param name="isGameShown">If set to <c>true</c> is game shown.</param>
	public void pauseUnity (bool isGameShown)
	{
		// Clears the IAP pause flag and hides the network loading indicator before time scaling
		// changes.
		IAPMgr.instance.iapPause = false;

		networkLoading (false);
		if (isGameShown) {
			// A timeScale of 0 freezes scaled time (Time.deltaTime becomes 0) while Update keeps
			// running; 1 restores normal speed.
			Time.timeScale = 0;
		} else {
			Time.timeScale = 1;
		}
	
	}

	/// 일단위로 초기화 해야 하는 것
	/// 
	/// 1. 던전 진입 회수 
	/// 2. 접속시 보석 획득
	/// 3. hot time
	/// 
	public void dayInit(bool che = false){
		// 던전 진입 회수 / 일
		string filePath = "/DB/tables/user/dungeon/lastInitTimeDay";
		JSONNode data = CDTables.instance.GetData (filePath.Substring (4));
		// A missing stamp is created as 0, so any real day compares greater and the reset below
		// runs.
		if (data == null) {
			CDTables.rootJson ["tables"] ["user"] ["dungeon"] ["lastInitTimeDay"].AsInt = 0;
			data = CDTables.instance.GetData (filePath.Substring (4));
		}
		/// ////////////////////////////////////////////////
		/// 실제 연도로 계산 
		/// ////////////////////////////////////////////////
		int tDayTime = DateTime.Now.Year * 10000 + DateTime.Now.Month * 100 + DateTime.Now.Day;
		// 실제 날자와 비교하여 초기화 한다. 
		if (che || data.AsInt < tDayTime) {
			dungeonEnterDataInit ();
		}

		filePath = "/DB/tables/user/dayConnectLastInitTimeDay";
		data = CDTables.instance.GetData (filePath.Substring (4));
		if (data == null) {
			CDTables.rootJson ["tables"] ["user"] ["dayConnectLastInitTimeDay"].AsInt = 0;
			data = CDTables.instance.GetData (filePath.Substring (4));
		}
		if (che || data.AsInt < tDayTime) {
			filePath = "/DB/tables/user/dayConnect";
			JSONNode data1 = CDTables.instance.GetData (filePath.Substring (4));

			/// 접속 보상 리셋
			data1.AsInt = 0;

			filePath = "/DB/tables/user/dayConnectCoolTime";
			JSONNode data2 = CDTables.instance.GetData (filePath.Substring (4));
			data2.AsInt = 0;

			// Storing today's stamp stops this reset from repeating later the same day unless che
			// is passed.
			data.Value = tDayTime.ToString ();
		}

		// 신 임시 핫타임
		filePath = "/DB/tables/user/hotTimeLastInitTimeDay";
		data = CDTables.instance.GetData (filePath.Substring (4));
		// With che the stamp is first zeroed, which guarantees the reset below runs.
		if (che || data == null) {
			CDTables.rootJson ["tables"] ["user"] ["hotTimeLastInitTimeDay"].AsInt = 0;
			data = CDTables.instance.GetData (filePath.Substring (4));
		}
		// Both hotTime counters go back to 0 and the stamp records today.
		if (che || data.AsInt < tDayTime) {
			// 임시 핫타임 초기화, 로컬시간 저장
			filePath = "/DB/tables/user";
			CDTables.rootJson ["tables"] ["user"] ["hotTime1"].AsInt = 0;
			CDTables.rootJson ["tables"] ["user"] ["hotTime2"].AsInt = 0;
			data.Value = tDayTime.ToString ();
		}
	}

	/// <summary>
	/// 이벤트 유지 체크 코드
	/// </summary>
	private void eventOneDayCheck(){
		string filePath = "/DB/tables/user/eventInfo";
		JSONNode data2 = CDTables.instance.GetData (filePath.Substring (4));
		int eventStep = data2 ["eventStep"].AsInt;

		filePath = "/DB/tables/user/eventInfo/eventStep1";
		JSONNode data1 = CDTables.instance.GetData (filePath.Substring (4));
		int eventStartDaySec = data1 ["eventStartDaySec"].AsInt;
		if (eventStartDaySec == 0 && eventStep > 2) {
			data1 ["start"].AsBool = false;
			data1 ["end"].AsBool = false;
			// Writes the same eventStep1 node as data1, reaching it through rootJson.
			CDTables.rootJson ["tables"] ["user"] ["eventInfo"] ["eventStep1"] ["cosRelease"].AsBool = false;
		}
	}

	/// <summary>
	/// 유물 특수처리
	/// 0 번 유물을 레벨을 강제로 1로 만들어본다.
	/// </summary>
	private void relicOneCheck() {
		bool isOver = false;
		if (CDTables.rootJson ["tables"] ["user"] ["history"] ["relicOneInit"].AsInt == 0) {
			CDTables.rootJson ["tables"] ["user"] ["history"] ["relicOneInit"].AsInt = 1;
			string filePath = "/DB/tables/user/relic";
			JSONNode data = CDTables.instance.GetData (filePath.Substring (4));
			int compensation = 0;
			int tLv = 1;
			// Collects the names of the relics that were reset, joined with ", ", for the notice
			// text.
			string resetNames = string.Empty;
			if (data ["0"] != null) {
				tLv = data ["0"] ["lv"].AsInt;
				if (tLv > 1) {
					data ["0"] ["lv"].AsInt = 1;
					// Compensation is computed from the old level before it is overwritten, so tLv
					// holds the pre-reset value.
					compensation += (tLv - 1) * 10;
					isOver = true;
					resetNames = "고대의 죽간";
				}
			}
			// resetNames builds a comma-separated list of the reset relic names for the notice text.
			if (data ["27"] != null) {
				tLv = data ["27"] ["lv"].AsInt;
				if (tLv > 1) {
					data ["27"] ["lv"].AsInt = 1;
					compensation += (tLv - 1) * 30;
					isOver = true;
					if (resetNames.Length > 0) {
						resetNames += ", ";
					}
					resetNames += "땅 의서";
				}
			}
			if (data ["28"] != null) {
				tLv = data ["28"] ["lv"].AsInt;
				if (tLv > 1) {
					data ["28"] ["lv"].AsInt = 1;
					compensation += (tLv - 1) * 30;
					isOver = true;
					if (resetNames.Length > 0) {
						resetNames += ", ";
					}
					resetNames += "독 의서";
				}
			}
			if (data ["29"] != null) {
				tLv = data ["29"] ["lv"].AsInt;
				if (tLv > 1) {
					data ["29"] ["lv"].AsInt = 1;
					compensation += (tLv - 1) * 30;
					isOver = true;
					if (resetNames.Length > 0) {
						resetNames += ", ";
					}
					resetNames += "물 의서";
				}
			}
			if (data ["30"] != null) {
				tLv = data ["30"] ["lv"].AsInt;
				if (tLv > 1) {
					data ["30"] ["lv"].AsInt = 1;
					compensation += (tLv - 1) * 30;
					isOver = true;
					if (resetNames.Length > 0) {
						resetNames += ", ";
					}
					resetNames += "불 의서";
				}
			}

			// The payment and popup run only when a relic was reset.
			resetNames += "\n\n";
			// The message is always formatted; resetNames is argument 0 and compensation argument
			// 1 of the format text taken from stringMgr.
			string tMent = string.Format (
				               stringMgr.instance.getJsonToStringData ("relicRewardComment"), resetNames, compensation);
			// 보상 지급
			if (isOver) {
				payRise (globalGameData.payType.cash, compensation, "" , false , 3);

				loadNoticePopupPrefab(tMent, null);
			}
		}
	}

	/// <summary>
	/// 동물 던전 특수처리
	/// 동물 던전 결과 에 따른 보상
	/// 
	/// </summary>
	private void animalDungeonOneCheck() {
		if (CDTables.rootJson ["tables"] ["user"] ["history"] ["oneAnimaldungeonResult"].AsInt == 0) {
			string filePath = "/DB/tables/user/cartoonNormalDungeon";
			JSONNode data = CDTables.instance.GetData (filePath.Substring (4));
			string tTitle = "animalDungeon";
			// Paid only when the animalDungeon entry exists and its thisPackageBuy flag is true.
			if (data [tTitle] != null && data [tTitle] ["thisPackageBuy"].AsBool) {
				// 보상 지급
				payRise (globalGameData.payType.cash, 300, "" , true , 5);
			}
			CDTables.rootJson ["tables"] ["user"] ["history"] ["oneAnimaldungeonResult"].AsInt = 1;
		}
	}


	/// <summary>
	/// 게임 구버전 유저 컨트롤
	/// 신규 버전 유저 컨트롤
	/// </summary>
	private void addNewJsonKey(){
		int i = 0;

		bool b = false;
		string s = string.Empty;
		i = CDTables.rootJson ["tables"] ["user"] ["history"] ["eventPay"].AsInt;
		// 높이 인장
		i = CDTables.rootJson ["tables"] ["user"] ["history"] ["highMapae"].AsInt;

		i = CDTables.rootJson ["tables"] ["user"] ["history"] ["freeFixedChargeDayTime"].AsInt;
		i = CDTables.rootJson ["tables"] ["user"] ["history"] ["iapFixedChargeDayTime"].AsInt;
		i = CDTables.rootJson ["tables"] ["user"] ["history"] ["freeFixedChargeReward"].AsInt;
		i = CDTables.rootJson ["tables"] ["user"] ["history"] ["iapFixedChargeReward"].AsInt;

		b = CDTables.rootJson ["tables"] ["user"] ["history"] ["startGameMent"].AsBool;

		i = CDTables.rootJson ["tables"] ["user"] ["history"] ["freeFellowShopRandom"].AsInt;
		b = CDTables.rootJson ["tables"] ["user"] ["history"] ["freeFellowShopRandomView"].AsBool;
		i = CDTables.rootJson ["tables"] ["user"] ["history"] ["freeRelic"].AsInt;
		b = CDTables.rootJson ["tables"] ["user"] ["history"] ["freeRelicView"].AsBool;

		i = CDTables.rootJson ["tables"] ["user"] ["player"] ["autoTimeLv"].AsInt;

		i = CDTables.rootJson ["tables"] ["user"] ["history"] ["storyStep"].AsInt;

		i = CDTables.rootJson ["tables"] ["user"] ["history"] ["oneAnimaldungeonResult"].AsInt;

		b = CDTables.rootJson ["tables"] ["user"] ["history"] ["bestStageCash"].AsBool;

		b = CDTables.rootJson ["tables"] ["user"] ["history"] ["faceBookLink"].AsBool;

		// bool 값이 없을 수도 있기 때문에 체크 , 신규 유저일 경우 없음
		b = CDTables.rootJson ["tables"] ["user"] ["history"] ["jpCashComplete"].AsBool;

		i = CDTables.rootJson ["tables"] ["user"] ["history"] ["heroDieCount"].AsInt;
		// OneStore builds only: this runs once, guarded by onstoreUtcTimeErrorCheck, and moves
		// three stored times back by 9*60*60 = 32400 seconds; for example, a stoneSummonTime of
		// 100000 becomes 67600.
		if (globalGameData.madIapStoreType == MadIAP.StoreType.ONESTORE) {
			// 원스토어 시간 차이 문제
			if (!CDTables.rootJson ["tables"] ["user"] ["history"] ["onstoreUtcTimeErrorCheck"].AsBool) {
				CDTables.rootJson ["tables"] ["user"] ["history"] ["onstoreUtcTimeErrorCheck"].AsBool = true;
				// 9 시간
				int intervalTime = (9 * 60 * 60);
				int tInt = CDTables.rootJson ["tables"] ["user"] ["history"] ["stoneDefence"] ["stoneSummonTime"].AsInt;
				tInt -= intervalTime;
				CDTables.rootJson ["tables"] ["user"] ["history"] ["stoneDefence"] ["stoneSummonTime"].AsInt = tInt;
				tInt = CDTables.rootJson ["tables"] ["user"] ["history"] ["smugglerShop"] ["shopUpdateEndTime"].AsInt;
				tInt -= intervalTime;
				CDTables.rootJson ["tables"] ["user"] ["history"] ["smugglerShop"] ["shopUpdateEndTime"].AsInt = tInt;
				tInt = CDTables.rootJson ["tables"] ["user"] ["fellowInfo"] ["shopUpdateEndTime"].AsInt;
				tInt -= intervalTime;
				CDTables.rootJson ["tables"] ["user"] ["fellowInfo"] ["shopUpdateEndTime"].AsInt = tInt;
			}
		}

		b = CDTables.rootJson ["tables"] ["user"] ["history"] ["fellowUpgradeErrorResult"].AsBool;

		// 클라이언트 버전을 체크한다.
		string tMyVer = globalGameData.clientType + "ver " + globalGameData.clientVer + "(" + globalGameData.clientVerNum + ")";
		CDTables.rootJson ["tables"] ["user"] ["history"] ["clientVer"] = tMyVer;

		// facebook 
		if (!CDTables.rootJson ["tables"] ["user"] ["history"] ["faceBookLink"].AsBool) {
			GameObject timeUi = GameObject.Find ("/root/UI Root/uiCamera/main/topUi/cashFaceBook");
			if (globalGameData.gameLanguageType == globalGameData.languageType.cn) {
				timeUi.SetActive (false);
			} else {
				timeUi.SetActive (true);
			}
		} else {
			GameObject timeUi = GameObject.Find ("/root/UI Root/uiCamera/main/topUi/cashFaceBook");
			timeUi.SetActive (false);
		}

		// Runs once. Each owned book (indieBook or driftingBook equal to 1) pays 300 cash and 300
		// mileage, so owning both pays 600 of each, and those totals appear in the popup.
		if (!CDTables.rootJson ["tables"] ["user"] ["history"] ["iapDungeonOpenResult"].AsBool) {

			{
				CDTables.rootJson ["tables"] ["user"] ["history"] ["iapDungeonOpenResult"].AsBool = true;
				int cash = 0;
				int mileage = 0;
				if (CDTables.rootJson ["tables"] ["user"] ["iapBuy"] ["indieBook"].AsInt == 1) {
					cash += 300;
					mileage += 300;
					payRise (globalGameData.payType.cash, 300, "", false , 3);
					payRise (globalGameData.payType.mileage, 300, "", false , 3);
				}
				if (CDTables.rootJson ["tables"] ["user"] ["iapBuy"] ["driftingBook"].AsInt == 1) {
					cash += 300;
					mileage += 300;
					payRise (globalGameData.payType.cash, 300, "", false , 3);
					payRise (globalGameData.payType.mileage, 300, "", false , 3);
				}
				// The popup appears only when at least one book was owned.
				if (cash > 0) {
					resolutionelusPortrait = false;
					string tMent = string.Format("단행본 던전 구입 보상으로 {0}보석, {1}물의결정을 받았습니다.", cash ,mileage);
					loadNoticePopupPrefab(tMent, null);
				}
			}
		}

		//패치 동안 기존 프레임워크에 문제가 생겨 데이터 구조를 우리가 알아서 초기화 한다.
		if (!CDTables.rootJson ["tables"] ["user"] ["history"] ["fellowUpgradeErrorResult"].AsBool) {
			CDTables.rootJson ["tables"] ["user"] ["history"] ["fellowUpgradeErrorResult"].AsBool = true;

			// 단행본 던전 프리팹 체크
			string filePath = "/DB/tables/user/fellowInfo/fellowList";
			JSONNode data = CDTables.instance.GetData (filePath.Substring(4));
			JSONArray js = data.AsArray;
			int upgradeValue = 0;

			for (int j = 0; j < data.Count; j++) {
				string prefab = js [j] ["prefab"].Value;
				upgradeValue = js [j] ["upgradeValue"].AsInt;
				if (upgradeValue >= 30) {
					if (prefab.Equals ("enemy7") ||
						prefab.Equals ("enemy8") ||
						prefab.Equals ("enemy9") ||
						prefab.Equals ("enemy10") ||
						prefab.Equals ("enemy11") ||
						prefab.Equals ("enemy12") ||
						prefab.Equals ("boss30") ||
						prefab.Equals ("boss31") ||
						prefab.Equals ("boss32") ||
						prefab.Equals ("boss33") ||
						prefab.Equals ("boss34") ||
						prefab.Equals ("boss35") ||
						prefab.Equals ("boss36") ||
						prefab.Equals ("boss37") ||
						prefab.Equals ("boss38") ||
						prefab.Equals ("boss39")) {
						payRise (globalGameData.payType.cash, 1000, "", false, 3);
						resolutionelusPortrait = false;
						loadNoticePopupPrefab("단행본 던전 보상으로 1000보석 받았습니다.", null);
						break;
					}
				}
			}	
		}

		// When history has no stoneDefence record, a default one is built: 3 free entries, 5
		// current and maximum stone slots, zeroed times, an empty stoneList and 20 component
		// counts.
		JSONNode temp = CDTables.rootJson ["tables"] ["user"] ["history"] ["stoneDefence"];
		if (temp == null) {
			string filePath = "/DB/tables/user/history";
			JSONNode data = CDTables.instance.GetData (filePath.Substring(4));
			JSONClass js = new JSONClass ();
			js ["bestStage"].AsInt = 0;
			js ["currentEnterCount"].AsInt = 0;
			js ["freeEnterCount"].AsInt = 3;
			js ["lastInitTimeDay"].AsInt = 0;

			js ["InitDungeon"].AsInt = 0;

			js ["currentStage"].AsInt = 0;
			js ["currentStoneSlot"].AsInt = 5;
			js ["maxStoneSlot"].AsInt = 5;
			js ["stoneSummonTime"].AsInt = 0;

			// 돌 조각 + 합성 결과물
			JSONArray tStoneListJson = new JSONArray ();
			JSONArray tStoneCompomentListJson = new JSONArray ();
			// Fills indices 0 through 19 with 0, matching the 20 slots read by the cap pass below.
			for (int j = 0; j < 20; j++) {
				tStoneCompomentListJson [j].AsInt = 0;
			}
			js.Add ("stoneList", tStoneListJson);
			js.Add ("stoneCompomentList", tStoneCompomentListJson);
			data.Add ("stoneDefence" , js);
		}
		//패치 동안 기존 프레임워크에 문제가 생겨 데이터 구조를 우리가 알아서 초기화 한다.
		if (!CDTables.rootJson ["tables"] ["user"] ["history"] ["stoneDefenceErrorResult"].AsBool) {
			CDTables.rootJson ["tables"] ["user"] ["history"] ["stoneDefenceErrorResult"].AsBool = true;

			JSONArray tStoneCompomentListJson = CDTables.rootJson ["tables"] ["user"] ["history"] ["stoneDefence"] ["stoneCompomentList"].AsArray;
			bool isUrgotMsg = false;
			for (int j = 0; j < 20; j++) {
				if(tStoneCompomentListJson[j].AsInt >= 8){
					if(!isUrgotMsg){
						isUrgotMsg = true;
						tStoneCompomentListJson[j].AsInt = 8;
					}else{
						tStoneCompomentListJson[j].AsInt = 0;
					}
				}
			}
		}



		// When history has no smugglerShop record, one is created with a 21600 refresh interval,
		// an end time of 21600 plus LOCAL_SECOND stored as a string, and six empty entries.
		temp = CDTables.rootJson ["tables"] ["user"] ["history"] ["smugglerShop"];
		if (temp == null) {
			string filePath = "/DB/tables/user/history";
			JSONNode data = CDTables.instance.GetData (filePath.Substring(4));
			JSONClass js = new JSONClass ();
			js ["shopUpdateTime"].AsInt = 21600;
			js ["shopUpdateEndTime"] = (21600 + LOCAL_SECOND).ToString ();
			JSONClass tTempJson = null;
			JSONArray tSmuggerShopJson = new JSONArray ();
			for (int j = 0; j < 6; j++) {
				tTempJson = new JSONClass ();
				tTempJson ["type"].AsInt = 0;
				tTempJson ["payType"].AsInt = 0;
				tTempJson ["payValue"].AsInt = 0;
				tTempJson ["relicIndex"].AsInt = 0;
				// The text fields start as a single space rather than an empty string.
				tTempJson ["relicIcon"] = " ";
				tTempJson ["relicName"] = " ";
				tTempJson ["prefab"] = " ";
				tTempJson ["buy"].AsBool = false;
				tTempJson ["buyValue"].AsInt = 0;
				tSmuggerShopJson.Add (tTempJson);
			}
			js.Add ("smugglerShopList", tSmuggerShopJson);
			data.Add ("smugglerShop" , js);
			// Called only after the new record is attached to history, so the
			// setSmugglerShopUpdate call runs with the record in place.
			setSmugglerShopUpdate (0);
		}
	}

	/// <summary>
	/// 지각 타이틀 체크
	/// </summary>
	private void saintDungeonKeyNameCheck() {
		string filePath = "/DB/tables/user/cartoonSaintDungeon";
		JSONNode data = CDTables.instance.GetData (filePath.Substring (4));

		JSONClass src = data.AsObject;
		for (int i = 0; i < src.Count; i++) {
			string tKey = src.GetKey (i);
			if (tKey == "temp") { continue; }
			src [tKey] ["name"] = tKey;
		}
	}
	
	/// <summary>
	/// 게임 이벤트 체크 
	/// </summary>
	private void gameEventCheck(){
		// 이벤트 체크 

		globalGameData.gameEventType = globalGameData.eventType.none;
		// Packs the local time as year*1000000 + month*10000 + day*100 + hour, so the digits read
		// year, month, day, hour and numeric order follows time order; the strict comparisons
		// leave out both boundary hours.
		int iTime = 
			System.DateTime.Now.Year * 1000000 + 
			System.DateTime.Now.Month * 10000 + 
			System.DateTime.Now.Day * 100 + 
			System.DateTime.Now.Hour;

		if (2017102514 < iTime && iTime < 2017111000) {
			globalGameData.gameEventType = globalGameData.eventType.halloween2017;
		}
		if (2017112314 < iTime && iTime < 2017121200) {
			globalGameData.gameEventType = globalGameData.eventType.firstSnow2017;
		}
		if (2017122114 < iTime && iTime < 2018011100) {
			globalGameData.gameEventType = globalGameData.eventType.christmas2017;
		}
		if(
			(2018010100 < iTime && iTime < 2018011100) ||
			(2018020100 < iTime && iTime < 2018021100) ||
			(2018030100 < iTime && iTime < 2018031100) ||
			(2018040100 < iTime && iTime < 2018041100) ||	
			(2018050100 < iTime && iTime < 2018051100) ||
			(2018060100 < iTime && iTime < 2018061100) ||
			(2018070100 < iTime && iTime < 2018071100) ||
			(2018080100 < iTime && iTime < 2018081100) ||
			(2018090100 < iTime && iTime < 2018091100) ||
			(2018100100 < iTime && iTime < 2018101100) ||
			(2018110100 < iTime && iTime < 2018111100) ||
			(2018120100 < iTime && iTime < 2018121100) 
		){
			globalGameData.gameEventType = globalGameData.eventType.event2018;
		}
		// With no active event, the relic panel's event icon is tinted gray; the Unity truthiness
		// check skips this when the object is not found.
		if (globalGameData.gameEventType == globalGameData.eventType.none) {
			GameObject relicPanelEventIcon = GameObject.Find ("/root/UI Root/uiCamera/main/ui/relicPanel/eventPay/icon");
			if (relicPanelEventIcon) {
				UISprite iconSprite = relicPanelEventIcon.GetComponent<UISprite> ();
				iconSprite.color = Color.gray;
			}
		}

		// The coroutine starts only when the time falls in this window, the language is jp and
		// history/jpCashComplete is not yet true.
		if(2018010100 < iTime && iTime < 2018021700 &&
			globalGameData.gameLanguageType == globalGameData.languageType.jp &&
			! CDTables.rootJson ["tables"] ["user"] ["history"] ["jpCashComplete"].AsBool){
			StartCoroutine (jpCashReward ());
		}
	}

}
