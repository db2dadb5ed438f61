/*
 * Resets the user's save data for a "former life" restart, toggles the revive popup, builds and
 * sorts the fellow list and relic rows, reads the Android battery level, and fills the stone
 * defence slot popup. For a restart, formerLife starts the formerLifeDelay coroutine, which waits,
 * rewrites fields of the user table in CDTables, and adds the mapae reward from getFormerMapage.
 * It then refreshes the UI, sends the user data through CDnetworkMgr and loads the "formerTitle"
 * scene. For fellows, fellowListInitialize clears the shared fellowSortList and lays out every
 * slot. fellowInfoUpdate then appends each owned fellow to that list, and fellowSort orders and
 * repositions those rows and saves fellowSortState to PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

using UnityEngine.SceneManagement;
using DMSimpleJSON;



public partial class gameMgr : MonoBehaviour {
	#region Init
	/// <summary>
	/// Runs as a coroutine so the reset happens after a delay; it is only started through
	/// formerLife.
	/// </summary>
	IEnumerator formerLifeDelay(int formerLifeType) {
		// The menu is locked before the wait; nothing here turns it back off, and the coroutine
		// ends by loading another scene.
		lockMenu.SetActive(true);
		// The 2.4 second delay is divided by gameSpeed, so at gameSpeed 2 the wait is 1.2 seconds.
		yield return new WaitForSeconds(2.4f / gameSpeed);

		// jsonOpen
		string path = "/DB/playData/formerLife";
		// Substring(4) drops the leading "/DB/", so the key passed to GetData is
		// "playData/formerLife"; the same trimming is used for every path in this file.
		JSONNode jsFormerLife = CDTables.instance.GetData(path.Substring(4));

		path = "/DB/tables/user";
		JSONNode jsUserInfo = CDTables.instance.GetData(path.Substring(4));

		// mission/stage/weapon/amorLv init
		jsUserInfo["currentMission"] = 0.ToString();
		// Every value is stored as a string in the JSON, which is why the numbers are converted
		// with ToString.
		jsUserInfo["currentStage"] = 0.ToString();
		jsUserInfo["player"]["weaponLv"] = 1.ToString();
		jsUserInfo["player"]["armorLv"] = 1.ToString();

		// former LifeShort
		if(formerLifeType == 3) {
			// Type 3 overrides the defaults just written: it starts at mission 9 with weapon and
			// armor level 90 instead of 1.
			jsUserInfo["currentMission"] = 9.ToString();
			jsUserInfo["currentStage"] = 0.ToString();
			jsUserInfo["player"]["weaponLv"] = 90.ToString();
			jsUserInfo["player"]["armorLv"] = 90.ToString();
		}

		// goldInit
		jsUserInfo["gold"] = 0.ToString();

		// skillTimeInit
		string fireStr = "skillFireEndCollTime";
		string iceStr = "skillIceEndCollTime";
		string posionStr = "skillPoisonEndCollTime";
		string stunStr = "skillStunEndCollTime";
		string summonStr = "skillSummonEndCollTime";
		string gargoyleStr = "skillGargoyleEndCollTime";

		// The end time of each of the six skill cooldowns is cleared to 0, matching the
		// skillBtnUpdate calls further down.
		jsUserInfo["player"][fireStr] = 0.ToString();
		jsUserInfo["player"][iceStr] = 0.ToString();
		jsUserInfo["player"][posionStr] = 0.ToString();
		jsUserInfo["player"][stunStr] = 0.ToString();
		jsUserInfo["player"][summonStr] = 0.ToString();
		jsUserInfo["player"][gargoyleStr] = 0.ToString();

		// gameTimeInit
		jsUserInfo["resultTime"].AsInt = 0;

		// quest
		JSONArray jsQuest = jsUserInfo["quest"].AsArray;
		// Quests are reset only for types below 3; type 3 leaves the quest array as it was.
		if(formerLifeType < 3) {
			for(int i=0; i<jsQuest.Count; i++) {
				// Quest i counts as open when questOpenStep is at least i + 1. For example,
				// questOpenStep 2 resets quests 0 and 1 to level 1 with freshly computed gold and
				// time, and zeroes all the others.
				if(relicManager.instance.questOpenStep >= i + 1) {
					jsQuest[i]["lv"] = 1.ToString();

					string lvUpStr;
					string rewardStr;
					string timeStr;
					relicQuestGetData(i, out lvUpStr, out rewardStr, out timeStr);

					jsQuest[i]["rewardGold"] = rewardStr;
					jsQuest[i]["upgradeGold"] = lvUpStr;
					jsQuest[i]["remainTime"] = timeStr;
				}
				else {
					jsQuest[i]["lv"] = 0.ToString();
					jsQuest[i]["rewardGold"] = 0.ToString();
					jsQuest[i]["upgradeGold"] = 0.ToString();
					jsQuest[i]["remainTime"] = 0.ToString();
				}
			}
		}

		// highMapaeInit
		long mapae = jsUserInfo["mapae"].AsLong;
		// Both totals are read before the reward is added, so the new values are the old balance
		// plus the reward.
		long highMapae = jsUserInfo["history"]["highMapae"].AsLong;

		// stage
		int stage = getCurrentStageStep();
		bool eventOff = false;
		long plusMapae = 0;
		long plusHighMapae = 0;

		// arrayFormerlifeType
		getFormerMapage(formerLifeType, out plusMapae, out plusHighMapae, out eventOff);

		long totalMapae = mapae + plusMapae;
		jsUserInfo["mapae"] = totalMapae.ToString();

		// totalMapae is reused here to hold the new high-mapae value.
		totalMapae = highMapae + plusHighMapae;
		jsUserInfo["history"]["highMapae"] = totalMapae.ToString();

		// event
		eventPopStep2Reward();

		// Each skill button is refreshed with 0, to match the cooldown times cleared above.
		skillBtnUpdate("skillFire", 0);
		skillBtnUpdate("skillIce", 0);
		skillBtnUpdate("skillPoison", 0);
		skillBtnUpdate("skillStun", 0);
		skillBtnUpdate("skillSummon", 0);
		skillBtnUpdate("skillGargoyle", 0);

		// These UI updates run after the JSON has been edited, so they show the reset values.
		userMapaeUpdate();
		userHighMapaeUpdate();
		userLevelUpdate();
		userEventPayUpdate();
		userGoldUpdate(0.ToString());

		stopCoroutineZen();

		// The user data is sent only after every field above has been rewritten.
		CDnetworkMgr.instance.requsetSetUserData(false);

		// The startGame flag is cleared directly on rootJson, after the network request.
		CDTables.rootJson["tables"]["user"]["startGame"].AsBool = false;

		// fever
		globalGameData.feverValue = 0;
		feverBar.SetActive(false);

		// Loading the scene is the last step of the reset.
		SceneManager.LoadScene("formerTitle");
	}

	/// <summary>
	/// Computes the level 1 upgrade cost, reward and time for quest index from the quest table, as
	/// strings. questLv is fixed at 1. So with valueGold 100 and addValuePercent 10, the upgrade
	/// cost is 100 + 100 * (1 * 0.1) = 110.
	/// </summary>
	public void relicQuestGetData(int index, out string lvUpStr, out string rewardStr, out string timeStr) {
		string questPath = string.Format("/DB/quest/questArray/{0}", index);

		// json data Open
		JSONNode jsQuest = CDTables.instance.GetData(questPath.Substring(4));
		int questLv = 1;

		string setGoldStr = jsQuest["setGold"].Value;
		string valueGoldStr = jsQuest["valueGold"].Value;
		float addValueGoldPer = jsQuest["addValuePercent"].AsFloat;

		numUnitAlphabet setGoldNum = new numUnitAlphabet(setGoldStr);
		numUnitAlphabet valueGoldNum = new numUnitAlphabet(valueGoldStr);

		numUnitAlphabet valueUpGold = valueGoldNum + valueGoldNum * (questLv * (addValueGoldPer / 100));
		lvUpStr = valueUpGold.getNumToString();

		// The time is copied unchanged from the table.
		timeStr = jsQuest["time"].Value;


		numUnitAlphabet rewardValueNum = valueGoldNum * questLv;
		// The reward is (setGold + valueGold * 1) times the relic bonus, so setGold 50, valueGold
		// 100 and questGoldPlusPer 1.5 give 225.
		valueUpGold = (setGoldNum + rewardValueNum) * relicManager.instance.questGoldPlusPer;
		rewardStr = valueUpGold.getNumToString();
	}

	/// <summary>
	/// Returns the mapae and high-mapae reward for a restart of the given type, scaled by the relic
	/// bonus. eventOff reports whether the event doubling applied.
	/// </summary>
	public void getFormerMapage(int formerLifeType, out long mapae, out long highMapae, out bool eventOff) {
		long mapaeLocal = 0;
		long highMapaeLocal = 0;

		long stage = getCurrentStageStep();
		long mission = 0;

		// The multiplier stays 1 unless the event check below sets it to 2.
		long eventCount = 1;

		eventOff = false;

		// 이벤트 단계가 보상 지급 전일 때 확인
		if(eventMgr.instance.currentEventStep == eventMgr.EEVENTSTEP.eventStep3) {
			bool popupCheck = eventPopupCompleteCheck2();
			if(popupCheck ) {
				eventCount = 2;
				eventOff = true;
			}
		}

		// highMapae check
		if(stage > 899) {
			mission = stage - 899;
			stage = 899;
		}

		// former
		if(formerLifeType == 1) {
			// Integer division runs before the event multiplier. Stage 899 gives 900^3 * 4 / 5000
			// = 583200, while stage 9 gives 4000 / 5000 = 0. Mission 101 gives 4121204 / 5000 =
			// 824 high mapae.
			mapaeLocal = ((stage + 1) * (stage + 1) * (stage + 1) * 4) / 5000 * eventCount;
			highMapaeLocal = (mission * mission * mission * 4) / 5000 * eventCount;
		} else if(formerLifeType == 2) {
			// Type 2 doubles the numerator before dividing, which gives twice the type 1 reward
			// except for rounding.
			mapaeLocal = ((stage + 1) * (stage + 1) * (stage + 1) * 4 * 2) / 5000 * eventCount;
			highMapaeLocal = (mission * mission * mission * 4 * 2) / 5000 * eventCount;
		} else if(formerLifeType == 3) {
			// Type 3 earns no mapae, only high mapae; any other type value leaves both at 0.
			mapaeLocal = 0;
			highMapaeLocal = (mission * mission * mission * 4 * 2) / 5000 * eventCount;
		}

		double mapaePlus = mapaeLocal * relicManager.instance.mapaePlusPer;
		// Casting to long drops the fraction, so 583200 * 1.25 = 729000 exactly, while 5 * 1.5
		// becomes 7.
		mapaeLocal = (long)mapaePlus;

		mapae = mapaeLocal;

		double highMapaePlus = highMapaeLocal * relicManager.instance.mapaePlusPer;
		highMapaeLocal = (long)highMapaePlus;

		highMapae = highMapaeLocal;
	}

	/// <summary>
	/// This is the entry point for a restart; the actual work is delayed in formerLifeDelay.
	/// </summary>
	public void formerLife(int formerLifeType) {
		StartCoroutine(formerLifeDelay(formerLifeType));
	}

	/// <summary>
	/// Removes the former-life popup and plays a one-off character animation under the UI root. The
	/// popup is destroyed even when the prefab is missing and the method returns early.
	/// </summary>
	public void formerLifeAni() {
		GameObject popup = GameObject.Find("formerLifePopup");
		Destroy(popup);

		// load prefab
		GameObject playerCharNode = resourceLoadMgr.instance.playerPastLife;
		if(playerCharNode == null) {
			return;
		}

		GameObject pastLifeObj = Instantiate(playerCharNode, Vector3.zero, Quaternion.identity);
		// The object is parented to "/root/UI Root" before its scale and position are set, so both
		// values are local to that root.
		pastLifeObj.transform.parent = GameObject.Find("/root/UI Root").transform;

		pastLifeObj.transform.localScale = new Vector3(130,130,130);
		pastLifeObj.transform.localPosition = Vector3.zero;

		// local
		characterCtrl cc = pastLifeObj.GetComponent<characterCtrl>();
		cc._playerStartAni = true;

		playerCtrl pc = pastLifeObj.GetComponent<playerCtrl>();
		pc.playerCos(0);

		animationMgr am = pastLifeObj.GetComponent<animationMgr>();
		// setformerLifeAni returns the animation length, and the object is destroyed after that
		// many seconds.
		float second = am.setformerLifeAni();

		Destroy(pastLifeObj, second);
	}
	#endregion

	#region Revive
	/// <summary>
	/// Shows or hides the revive popup. Both copies, under "UI Root" and "UI Root_width", are
	/// switched together so either layout stays consistent.
	/// </summary>
	public void playerRevivePopupView(bool view) {
		if(view) {
			// fever init
			globalGameData.feverValue = 0;
			feverBar.SetActive(false);
		}

		GameObject popup = GameObject.Find("/root/UI Root/uiCamera/main/playerRevive");
		GameObject popupElusPortrait = GameObject.Find("/root/UI Root_width/uiCamera/main/playerRevive");

		popup.SetActive(view);
		popupElusPortrait.SetActive(view);

		// The dungeon panel lock follows the popup, except inside a dungeon, where it is forced on
		// even when the popup is hidden.
		dungeonPanelLock.SetActive(view);
		if(isDungeon) {
			dungeonPanelLock.SetActive(true);
		}
	}

	/// <summary>
	/// Reads visibility from the copy that matches the current layout: the "UI Root_width" copy
	/// when resolutionelusPortrait is set, otherwise the "UI Root" copy.
	/// </summary>
	public bool isPlayerRevivePopupView() {
		GameObject popup = GameObject.Find("/root/UI Root/uiCamera/main/playerRevive");
		GameObject popupElusPortrait = GameObject.Find("/root/UI Root_width/uiCamera/main/playerRevive");

		if(resolutionelusPortrait) {
			return popupElusPortrait.activeSelf;
		}
		else {
			return popup.activeSelf;
		}
	}
	#endregion

	#region fellow
	/// <summary>
	/// Lays out the relic rows 120 units apart, downward from the dummy row. relicIndexAscending
	/// orders by descending index, so state 0 walks the list from its end and puts the smallest
	/// index at the top. For example, indices 1, 2 and 3 sort to 3, 2, 1, and state 0 places index
	/// 1 at the dummy, 2 at -120 and 3 at -240.
	/// </summary>
	public void relicSort() {
		relicSortList.Sort(relicIndexAscending);

		GameObject relicDummy = GameObject.Find("relicUserListPopup/panel/relicScorll/relicDummy");
		Vector3 dummyPos = relicDummy.transform.localPosition;
		Vector3 movePosY = new Vector3(0, -120, 0);

		if (relicSortState == 0) {
			int sortMaxCount = 0;
			for(int i = relicSortList.Count - 1; i >= 0; i--) {
				relicSortList[i].tr.localPosition = dummyPos + (movePosY * sortMaxCount);

				sortMaxCount += 1;
			}
		} else {
			int sortMaxCount = 0;

			for(int i = 0; i < relicSortList.Count; i++) {
				relicSortList[i].tr.localPosition = dummyPos + (movePosY * sortMaxCount);

				sortMaxCount++;
			}
		}
	}

	public int relicIndexAscending(relicSortInfo a, relicSortInfo b) {
		// Comparing b with a reverses the usual order, so larger indices sort first.
		int result = b.index.CompareTo(a.index);

		return result;
	}

	public int relicMaxAscending(relicSortInfo a, relicSortInfo b) {
		// Also reversed: larger max values sort first.
		int result = b.max.CompareTo(a.max);

		return result;
	}

	public void fellowSortListClear() {
		fellowSortList.Clear();
	}

	/// <summary>
	/// Flips the sort direction and reapplies it; any state other than 0 becomes 0.
	/// </summary>
	public void fellowSortBtn() {
		if(fellowSortState == 0) {
			fellowSortState = 1;
		} else {
			fellowSortState = 0;
		}
		fellowSort();
	}

	/// <summary>
	/// Sorts fellowSortList by grade, places the rows from the dummy row downward, updates the
	/// button sprite and label, and saves the state. State 0 iterates from the end, so the highest
	/// grade is at the top; any other state puts the lowest grade first.
	/// </summary>
	void fellowSort() {
		// List.Sort is not stable, so fellows of equal grade may swap places between calls.
		fellowSortList.Sort(ascending);

		GameObject fellowDummy = GameObject.Find("/root/UI Root/uiCamera/main/ui/fellowPanel/fellowList/fellowScroll/fellowDummy");
		GameObject fellowSortBtn = GameObject.Find("/root/UI Root/uiCamera/main/ui/fellowPanel/fellowList/sortBtn");
		UIButton uibtn = fellowSortBtn.GetComponent<UIButton>();
		UILabel uiText = uibtn.transform.FindChild("text").GetComponent<UILabel>();
		Vector3 dummyPos = fellowDummy.transform.localPosition;
		Vector3 movePosY = new Vector3(0, -120, 0);

		if(fellowSortState == 0) {
			int sortMaxCount = 0;
			for(int i = fellowSortList.Count - 1; i >= 0; i--) {
				fellowSortList[i].tr.localPosition = dummyPos + (movePosY * sortMaxCount);

				sortMaxCount += 1;
			}

			uibtn.normalSprite = "26_fall_bt";

			uiText.text = stringMgr.instance.getJsonToStringData("descending");

		} else {
			int sortMaxCount = 0;
			for(int i = 0; i < fellowSortList.Count; i++) {
				fellowSortList[i].tr.localPosition = dummyPos + (movePosY * sortMaxCount);

				sortMaxCount++;
			}

			uibtn.normalSprite = "26_rise_bt";

			uiText.text = stringMgr.instance.getJsonToStringData("ascending");
		}
		// Saving the state here keeps the chosen direction across sessions.
		PlayerPrefs.SetInt(globalGameData.fellowSort, fellowSortState);
		PlayerPrefs.Save();
	}

	int ascending(fellowSortInfo a, fellowSortInfo b) {
		return (a.grade.CompareTo(b.grade));
	}
	/// <summary>
	/// Rebuilds the fellow panel: the count label, one row per slot up to openMaxSlot, then
	/// sorting. The sort list is cleared first because fellowInfoUpdate appends to it.
	/// </summary>
	public void fellowListInitialize() {
		fellowSortListClear();
		string userPath = "/DB/tables/user/fellowInfo";
		string fellowListPath = "/DB/baseStateFellowList/arrayFellow";
		string cashPath = "/DB/playData/fellowInfo";

		JSONNode jsUserFellowData = CDTables.instance.GetData(userPath.Substring(4));
		JSONNode jsFellowTableInfo = CDTables.instance.GetData(fellowListPath.Substring(4));
		JSONNode jsCashTableInfo = CDTables.instance.GetData(cashPath.Substring(4));

		int openMaxSlotCount = jsUserFellowData["openMaxSlot"].AsInt;
		int openSlotCount = jsUserFellowData["openSlot"].AsInt;
		int openSlotCashCount = jsCashTableInfo["openSlotCash"].AsInt;
		JSONNode jsUserFellowList = jsUserFellowData["fellowList"];
		JSONArray jsArrayUserFellowList = jsUserFellowList.AsArray;

		// fellowInfoInit
		GameObject fellowCount = GameObject.Find("/root/UI Root/uiCamera/main/ui/fellowPanel/fellowList");
		Transform fellowCountUi = fellowCount.transform.FindChild("fellowCount");
		UILabel label = fellowCountUi.GetComponent<UILabel>();

		// The label shows the number of owned fellows over the number of open slots, for example
		// "3/5".
		label.text = String.Format("{0}/{1}", jsArrayUserFellowList.Count, openSlotCount);

		// ScrollView create
		string scrollStr = "/root/UI Root/uiCamera/main/ui/fellowPanel/fellowList/fellowScroll";
		GameObject fellowGroup = GameObject.Find(scrollStr);

		// dummy infomation
		Transform dummyTr = fellowGroup.transform.FindChild("fellowDummy");
		Vector3 dummyPos = dummyTr.localPosition;
		Vector3 movePosY = new Vector3(0, -120, 0);

		Transform tr;

		// Slot children are named by index. Owned fellows fill the first rows, buy buttons fill
		// the rows up to openSlot, and the rest are locked. For example, 3 owned, openSlot 5 and
		// openMaxSlot 8 give fellows in rows 0-2, buy buttons in 3-4 and locks in 5-7.
		for(int i = 0; i < openMaxSlotCount; i++) {
			tr = fellowGroup.transform.FindChild(i.ToString());
			tr.localPosition = dummyPos + (movePosY * i);

			// 소지 동료가 인벤보다 높다면 있는 정보로 set
			if(jsUserFellowList.Count > i) {
				uiFellowInit(i, jsArrayUserFellowList, jsFellowTableInfo, tr);
				fellowInfoUpdate(i, jsArrayUserFellowList, jsFellowTableInfo, tr);

				// 스롯이 있다면 구매버튼을 set
			} else if(openSlotCount > i) {
				uiFellowBuyBtn(tr);

				// 스롯 구매 버튼 셋
			} else {
				uiFellowSlotLock(openSlotCashCount, tr);
			}
		}
		// The sort then moves only the fellow rows, reusing the first positions from the dummy
		// down, while the buy and lock rows keep the positions set above.
		fellowSort();
	}
	#endregion
	#region Power saver
	/// <summary>
	/// Returns the battery charge as a percentage. Android reads it from the sticky battery-changed
	/// intent, which registerReceiver returns when called with a null receiver. Other platforms, or
	/// any exception, return 100.
	/// </summary>
	public static float GetBatteryLevel() {
		if (Application.platform == RuntimePlatform.Android) {
			try {
				using (AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
					if (activityClass != null) {
						using (AndroidJavaObject activityObject = activityClass.GetStatic<AndroidJavaObject>("currentActivity")) {
							if (activityObject != null) {
								using (AndroidJavaObject intentFilter = new AndroidJavaObject("android.content.IntentFilter", new object[] { "android.intent.action.BATTERY_CHANGED" })) {
									using (AndroidJavaObject intent = activityObject.Call<AndroidJavaObject>("registerReceiver", null, intentFilter)) {
										int level = intent.Call<int>("getIntExtra", "level", -1);
										int scale = intent.Call<int>("getIntExtra", "scale", -1);

										// If either extra is missing, 50 is returned.
										if (level == -1 || scale == -1) {
											return 50.0f;
										}

										// Level is scaled by scale, so level 45 with scale 100
										// gives 45.
										return ((float)level / (float)scale) * 100.0f;
									}
								}
							}
						}
					}
				}
			} catch (Exception) {
			}
		}

		return 100.0f;
	}
	#endregion

	#region fellowListUiInit
	/// <summary>
	/// Shows only the buy button in this row, with its title text.
	/// </summary>
	void uiFellowBuyBtn(Transform tr) {
		Transform buyBtn = tr.FindChild("fellowBuyBtn");
		Transform buyLockBtn = tr.FindChild("disableFellowBuyBtn");
		Transform fellowInfo = tr.FindChild("fellowInfo");

		Transform btnText = buyBtn.FindChild("text");
		gameObjectSetMgr.instance.setGameObjectLabel(btnText, stringMgr.instance.getJsonToStringData("fellowShopPopupTitle"));

		buyBtn.gameObject.SetActive(true);
		buyLockBtn.gameObject.SetActive(false);
		fellowInfo.gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows only the locked button, labelled with the cash cost of opening the slot.
	/// </summary>
	void uiFellowSlotLock(int openSlotCash, Transform tr) {
		Transform buyBtn = tr.FindChild("fellowBuyBtn");
		Transform buyLockBtn = tr.FindChild("disableFellowBuyBtn");
		Transform fellowInfo = tr.FindChild("fellowInfo");

		buyBtn.gameObject.SetActive(false);
		buyLockBtn.gameObject.SetActive(true);
		fellowInfo.gameObject.SetActive(false);

		Transform btnText = buyLockBtn.transform.FindChild("text");
		UILabel lockLabel = btnText.GetComponent<UILabel>();
		lockLabel.text = openSlotCash.ToString();
	}

	/// <summary>
	/// Fills the static parts of an owned fellow row: the icon named by the prefab, the grade
	/// frame, the attribute icon and the power caption. The attribute icon is set only when the
	/// fellow table has an entry for that prefab.
	/// </summary>
	void uiFellowInit(int index, JSONArray userFellowNode, JSONNode jsonFellowTable, Transform tr) {
		Transform buyBtn = tr.FindChild("fellowBuyBtn");
		Transform buyLockBtn = tr.FindChild("disableFellowBuyBtn");
		Transform fellowInfo = tr.FindChild("fellowInfo");

		buyBtn.gameObject.SetActive(false);
		buyLockBtn.gameObject.SetActive(false);
		fellowInfo.gameObject.SetActive(true);

		string charName = userFellowNode[index]["prefab"].Value;

		// info
		// attribute
		// charName
		// gradeFrame
		Transform fellowIcon = fellowInfo.transform.FindChild("fellowIcon");

		UISprite spriteIcon = fellowIcon.GetComponent<UISprite>();
		spriteIcon.spriteName = charName;

		Transform gradeBg = fellowIcon.transform.FindChild("bg");
		UISprite gradeBgSprite = gradeBg.GetComponent<UISprite>();

		Transform gradeEdge = fellowIcon.transform.FindChild("edge");
		UISprite gradeEdgeSprite = gradeEdge.GetComponent<UISprite>();

		int grade = userFellowNode[index]["grade"].AsInt;
		setCharacterGradeFrameImg(grade, gradeBgSprite, gradeEdgeSprite);


		JSONNode jsFellowDetailInfo = jsonFellowTable[charName];
		if(jsFellowDetailInfo != null) {
			Transform tribe = fellowInfo.transform.FindChild("attrIcon");
			UISprite spriteTribe = tribe.GetComponent<UISprite>();
			spriteTribe.spriteName = jsFellowDetailInfo["attribute"].Value;
		}

		// state
		// combatPower
		// 전투력

		Transform combatDesc = fellowInfo.transform.FindChild("powerText");
		gameObjectSetMgr.instance.setGameObjectLabel(combatDesc, stringMgr.instance.getJsonToStringData("warMenu"));
	}

	/// <summary>
	/// Fills the changing parts of an owned fellow row and adds the row to fellowSortList. An empty
	/// prefab name returns before anything is set, so that row is left out of sorting.
	/// </summary>
	public void fellowInfoUpdate(int index, JSONArray userFellowNode, JSONNode jsonFellowTable, Transform tr) {
		Transform fellowInfo = tr.transform.FindChild("fellowInfo");
		string charName = userFellowNode[index]["prefab"].Value;
		if(charName == string.Empty) {
			return;
		}
		JSONNode jsFellowDetailInfo = jsonFellowTable[charName];

		// info
		// attribute
		// name
		// grade
		Transform fellowName = fellowInfo.transform.FindChild("name");
		UILabel nameLabel = fellowName.GetComponent<UILabel>();
		int upValue = userFellowNode[index]["upgradeValue"].AsInt;

		int grade = userFellowNode[index]["grade"].AsInt;
		Transform fellowGrade = fellowInfo.transform.FindChild("grade");
		UILabel gradeLabel = fellowGrade.GetComponent<UILabel>();

		setCharacterGradeText(gradeLabel, grade);

		// char-string set
		string transName = CDTables.rootJson["language"]["arrayTranslation"][jsFellowDetailInfo["charName"].Value][globalGameData.getLanguage()].Value;

		// A positive upgrade value is appended to the name, for example "Name +2".
		if(upValue > 0) {
			nameLabel.text = string.Format("{0} +{1}", transName, upValue);
		} else {
			nameLabel.text = transName;
		}


		// sortList add
		fellowSortInfo sortNode = new fellowSortInfo();
		sortNode.grade = grade;
		sortNode.tr = tr;

		fellowSortList.Add(sortNode);

		// level
		int level = userFellowNode[index]["level"].AsInt;
		Transform fellowLevel = fellowInfo.transform.FindChild("lv");
		UILabel levelLabel = fellowLevel.GetComponent<UILabel>();
		// The stored level is shown one higher, so a stored 0 displays as "Lv 1".
		levelLabel.text = String.Format("Lv {0}",level+1);

		// state
		// combatPower
		// 전투력
		string stateStr = string.Empty;
		string assignStr = string.Empty;
		bool combat = false;
		// Any combat value above 0 means the fellow is in combat; the button then offers rest,
		// otherwise it offers combat.
		combat = userFellowNode[index]["combat"].AsInt > 0;

		Transform combatDesc = fellowInfo.transform.FindChild("text");
		UILabel combatLabel = combatDesc.GetComponent<UILabel>();
		Transform assignDesc = fellowInfo.transform.FindChild("assignText");
		UILabel assignLabel = assignDesc.GetComponent<UILabel>();

		Transform assignBtn = fellowInfo.transform.FindChild("runbtn");
		UIButton assignButton = assignBtn.GetComponent<UIButton>();

		if(combat) {
			stateStr = stringMgr.instance.getJsonToStringData("combat");
			assignStr = stringMgr.instance.getJsonToStringData("restBtn");

			assignButton.normalSprite = "13_upgrade_normal_05";
			assignButton.pressedSprite = "13_upgrade_select_06";
			assignButton.disabledSprite = "13_upgrade_disable_04";
		} else {
			stateStr = stringMgr.instance.getJsonToStringData("rest");
			assignStr = stringMgr.instance.getJsonToStringData("combatBtn");

			assignButton.normalSprite = "13_upgrade_normal_04";
			assignButton.pressedSprite = "13_upgrade_select_05";
			assignButton.disabledSprite = "13_upgrade_disable_03";
		}

		combatLabel.text = stateStr;
		assignLabel.text = assignStr;

		// damage
		Transform combatPower = fellowInfo.transform.FindChild("damage");
		UILabel powerLabel = combatPower.GetComponent<UILabel>();

		numUnitAlphabet upDamageValue = getTotalState(charName);
		powerLabel.text = upDamageValue.getAlphabetStr();

		// lvup
		Transform levelupBtnTr = fellowInfo.transform.FindChild("btn");
		UIButton levelUpBtn = levelupBtnTr.GetComponent<UIButton>();
		levelUpBtn.isEnabled = true;

		// level lock
		int maxLevel = jsFellowDetailInfo["maxLevel"].AsInt;

		Transform mapaeLabelTr = fellowInfo.transform.FindChild("btn/mapae");
		UILabel mapaeLabel = mapaeLabelTr.GetComponent<UILabel>();
		mapaeLabel.gameObject.SetActive(true);

		int needMapae = 0;
		int needMapaeValue = 0;
		int needMapaeValueH = 0;
		// The base cost per grade is used twice, as the flat part and as the per-level step;
		// grades outside 1-6 cost 0.
		switch(grade) {
			case 1:
				needMapaeValue = 10;
				needMapaeValueH = 10;
				break;
			case 2:
				needMapaeValue = 50;
				needMapaeValueH = 50;
				break;
			case 3:
				needMapaeValue = 100;
				needMapaeValueH = 100;
				break;
			case 4:
				needMapaeValue = 300;
				needMapaeValueH = 300;
				break;
			case 5:
				needMapaeValue = 900;
				needMapaeValueH = 900;
				break;
			case 6:
				needMapaeValue = 3000;
				needMapaeValueH = 3000;
				break;
			default:
				break;
		}

		// The pre-increment also changes level, so the cost and the max check below both use the
		// stored level plus 1. For example, grade 3 with stored level 4 gives 100 + 5 * 100 = 600.
		needMapae = needMapaeValue + (++level * needMapaeValueH);

		mapaeLabel.text = needMapae.ToString();

		Transform mapaeButtonTr = fellowInfo.transform.FindChild("btn/mapaeIcon");
		UISprite mapaeButtonSprite = mapaeButtonTr.GetComponent<UISprite>();
		mapaeButtonSprite.gameObject.SetActive(true);

		Transform maxLabel = fellowInfo.transform.FindChild("btn/maxLabel");
		maxLabel.gameObject.SetActive(false);

		// With stored level 4 and maxLevel 5, the incremented level is 5, so the button is
		// disabled and the max label replaces the cost.
		if(level >= maxLevel) {
			levelUpBtn.isEnabled = false;
			mapaeLabel.gameObject.SetActive(false);
			mapaeButtonSprite.gameObject.SetActive(false);
			maxLabel.gameObject.SetActive(true);
		}
	}
	#endregion

	#region stoneDefencemanager
	/// <summary>
	/// Fills the stone defence popup: the summon button shows "current/max" slots, and a fixed 20
	/// slot children are filled from the first 20 list entries.
	/// </summary>
	public void stoneManagerInit() {
		string path = "/DB/tables/user/history/stoneDefence";
		JSONNode jsStoneDefence = CDTables.instance.GetData(path.Substring(4));
		JSONArray jsStoneCompomentList = jsStoneDefence["stoneCompomentList"].AsArray;

		GameObject stoneDefenceManagerPopup = GameObject.Find("stoneDefenceManagerPopup/panel/stoneComponet");
		Transform slotInfoBtn = stoneDefenceManagerPopup.transform.FindChild("summonBtn/value");

		string summonBtnStr = string.Format("{0}/{1}", jsStoneDefence["currentStoneSlot"].AsInt, jsStoneDefence["maxStoneSlot"].AsInt);
		gameObjectSetMgr.instance.setGameObjectLabel(slotInfoBtn, summonBtnStr);


		int value = 0;
		for(int i = 0; i < 20; i++) {
			value = jsStoneCompomentList[i].AsInt;
			Transform stoneSlot = stoneDefenceManagerPopup.transform.FindChild(i.ToString());
			stoneManagerComp(i, value, stoneSlot);
		}
	}

	/// <summary>
	/// Draws one stone slot from its step, where 0 means empty. The slot number is shown only for
	/// the first 8 slots and only while they are empty.
	/// </summary>
	public void stoneManagerComp(int index, int step, Transform tr) {
		Transform stepLabel = tr.FindChild("stepLabel");
		Transform numLabel = tr.FindChild("numLabel");
		Transform stoneImg = tr.FindChild("icon");
		Transform selectImg = tr.FindChild("selectIcon");

		numLabel.gameObject.SetActive(index < 8 && step == 0);
		gameObjectSetMgr.instance.setGameObjectLabel(numLabel, (index+1).ToString());

		string labelDesc;
		if(step == 0) {
			// The bracketed hex codes are NGUI label colour tags: grey for an empty slot, blue for
			// a filled one.
			labelDesc = string.Format("[9D9D9DFF]{0}", stringMgr.instance.getJsonToStringData("emptySlot"));
		} else {
			labelDesc = string.Format("[00C0FFFF]{0}{1}", step, stringMgr.instance.getJsonToStringData("stoneStep"));
		}

		gameObjectSetMgr.instance.setGameObjectLabel(stepLabel, labelDesc);

		// The step is padded to two digits, so step 3 uses "07_GargoyleUI_03" for both images, and
		// the select image is then hidden.
		string spriteName = string.Format("07_GargoyleUI_{0:00}", step);
		gameObjectSetMgr.instance.setGameObjectSprite(stoneImg, spriteName);
		gameObjectSetMgr.instance.setGameObjectSprite(selectImg, spriteName);

		selectImg.gameObject.SetActive(false);
	}
	#endregion
}
