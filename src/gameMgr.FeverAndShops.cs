/*
 * Drives the fever gauge, touch counting and tap damage, costume ownership checks, and the stock
 * of two rotating shops. A tap calls feverValueAdd, which adds to the shared fever value in
 * globalGameData and, if the gauge was empty, starts the feverIng coroutine; that coroutine drains
 * the value and sets the fever step until it falls below zero. Each shop works in two stages: a
 * set...ShopUpdate method rolls random stock into the user tables in the CDTables JSON tree, sets
 * the next refresh time and saves. An ...InitStart method later reads that stored stock and fills
 * in the popup, if the popup is open. Table paths are written with a leading "/DB/" that
 * Substring(4) removes before lookup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;
using UnityEngine.SceneManagement;

public partial class gameMgr : MonoBehaviour {

    /// <summary>
    /// Counts one tap toward the touch achievement, capped at 200,000,000. It mirrors the count
    /// into achievementTotalTouchCountJs before the achievement check sees it.
    /// </summary>
    public void achievementTouchClick(){
		achievementTotalTouchCount++;
		if(achievementTotalTouchCount > 200000000){
			achievementTotalTouchCount = 200000000;
		}
		achievementTotalTouchCountJs.AsInt = achievementTotalTouchCount;
		achievementMgr.instance.touchAchievmentCheck(achievementTotalTouchCount);
	}

	/// <summary>
	/// Applies playerDamage to every pooled monster. Entries whose _cType is enemyPotal are
	/// skipped, so portals take no tap damage.
	/// </summary>
	public void attackAllMonster(){
        
		for(int i=0 ; i < monsterPool.Count ; i++){
			characterCtrl cObj = monsterPool[i].GetComponent<characterCtrl>();
			if(cObj._cType == characterCtrl.ECHARACTERTYPE.enemyPotal){
				continue;
			}
			cObj.userClieckUnderAttack(playerDamage);
		}
	}
	
	/// <summary>
	/// Adds one tap's worth of fever, capped at feverMax. The coroutine is restarted only when the
	/// gauge was at or below zero beforehand. That is the state in which feverIng has ended or
	/// never started, so repeated taps while it runs never start a second loop.
	/// </summary>
	public void feverValueAdd(){
		if(globalGameData.feverValue <= 0f){
			StopCoroutine("feverIng");
			StartCoroutine("feverIng");
		}
		globalGameData.feverValue += globalGameData.oneTouchValue;
		if(globalGameData.feverValue > globalGameData.feverMax){
			globalGameData.feverValue = globalGameData.feverMax;
		}
	}
	
	/// <summary>
	/// Every 0.05 s this loop redraws the slider and picks the fever step from the current value,
	/// testing the highest threshold first. It tells the player character when the step changes and
	/// then subtracts timeDropValue. It ends itself only when the value drops below zero; a value
	/// that lands on exactly 0 keeps the loop running.
	/// </summary>
	private IEnumerator feverIng(){
		Vector3 pos = new Vector3(0,0,0);
		// Both steps are reset so the first tick's comparison only reports a change if the gauge
		// has already reached step 1 or above.
		globalGameData.feverCurrentStep = 0;
		globalGameData.feverPrevStep = 0;
		while (true){
			yield return new WaitForSeconds(0.05f);
			feverSlider.value = globalGameData.feverValue / globalGameData.feverMax;
			pos = new Vector3(200 * feverSlider.value, 0, 0);
			// Thresholds are checked from four down to one, so a value above several thresholds
			// takes the highest step. Only step 4 shows the costume-boosted percentage from
			// getCostumFeverAddPer.
			if(globalGameData.feverValue >= globalGameData.fourStepValue){
				globalGameData.feverCurrentStep = 4;
				feverLabel.text = string.Format("{0}%", getCostumFeverAddPer());
				feverLabel.color = new Color(1.0f, 0f, 0f);
			}else if(globalGameData.feverValue >= globalGameData.threeStepValue){
				globalGameData.feverCurrentStep = 3;
				feverLabel.text = string.Format("{0}%", globalGameData.threeStepAttackPer);
				feverLabel.color = new Color(1.0f, 0.2f, 0.2f);
			}else if(globalGameData.feverValue >= globalGameData.twoStepValue){
				globalGameData.feverCurrentStep = 2;
				feverLabel.text = string.Format("{0}%", globalGameData.twoStepAttackPer);
				feverLabel.color = new Color(1.0f, 0.5f, 0.5f);
			}else if(globalGameData.feverValue >= globalGameData.oneStepValue){
				globalGameData.feverCurrentStep = 1;
				feverLabel.text = string.Format("{0}%", globalGameData.oneStepAttackPer);
				feverLabel.color = new Color(1.0f, 0.7f, 0.7f);
			}else{
				globalGameData.feverCurrentStep = 0;
				feverLabel.text = "0%";
				feverLabel.color = new Color(1.0f, 1.0f, 1.0f);
			}

			// Player animation and damage are refreshed only on a step change, not on every tick.
			// With no player object the value is zeroed instead, so the drain below pushes it
			// negative and the loop ends on this tick.
			if(globalGameData.feverPrevStep != globalGameData.feverCurrentStep){
				if(playerCharacterObj){
					playerCharacterObj.setFeverAni(globalGameData.feverCurrentStep);
					playerCharacterObj.damageUpdate();
				}else{
					globalGameData.feverValue = 0f;
				}
				globalGameData.feverPrevStep = globalGameData.feverCurrentStep;
			}

			// The drain happens after the step is set, so a step reached this tick is shown for at
			// least one tick even if the drain then ends the loop.
			globalGameData.feverValue -= globalGameData.timeDropValue;
			if(globalGameData.feverValue < 0f){
				globalGameData.feverValue = 0f;
				if(playerCharacterObj){
					playerCharacterObj.setFeverActive(false);
				}
				yield break;
			}
		}
	}
	
	/// <summary>
	/// Counts dungeon entries in the user cartoonNormalDungeon table whose costumeBuy flag is true
	/// and stores the total as player costumBuyCount. getCostumFeverAddPer reads that stored count.
	/// Entries without a costumeBuy field are skipped rather than counted as false.
	/// </summary>
	private void checkBouCostumCount(){
		string tablePath = "/DB/tables/user/cartoonNormalDungeon";
		
		DMSimpleJSON.JSONNode dungeonJsonObj = CDTables.instance.GetData(tablePath.Substring(4) );
		DMSimpleJSON.JSONClass jsonDataObj = dungeonJsonObj as DMSimpleJSON.JSONClass;
		
		int buyConstumCount = 0;
		
		for(int i = 0; i< jsonDataObj.Count;i++){
			string folderName= jsonDataObj.GetKey(i);
			if(jsonDataObj[folderName]["costumeBuy"] == null) continue;
			
			if(jsonDataObj[folderName]["costumeBuy"].AsBool == true){
				buyConstumCount++;
			}
		}
		
		CDTables.rootJson["tables"]["user"]["player"]["costumBuyCount"].AsInt = buyConstumCount;
		
	}

	/// <summary>
	/// Returns whether the costume numbered cosIndex is owned. It does this by mapping each bought
	/// dungeon key to a costume number from 100 to 104. A bought key not in the switch keeps
	/// cosType 0, so it can match only a cosIndex of 0. The loop stops at the first match.
	/// </summary>
	public bool checkBouCostum(int cosIndex){
		bool isHave = false;
		
		string tablePath = "/DB/tables/user/cartoonNormalDungeon";
		
		DMSimpleJSON.JSONNode dungeonJsonObj = CDTables.instance.GetData(tablePath.Substring(4) );
		DMSimpleJSON.JSONClass jsonDataObj = dungeonJsonObj as DMSimpleJSON.JSONClass;
		
		for(int i = 0; i< jsonDataObj.Count;i++){
			string folderName= jsonDataObj.GetKey(i);
			if(jsonDataObj[folderName]["costumeBuy"] == null) continue;
			
			if(jsonDataObj[folderName]["costumeBuy"].AsBool == true){
				int cosType = 0;
				switch(folderName){
					case "animalDungeon" : cosType = 100; break;
					case "religiousBodyDungeon" : cosType = 101; break;
					case "indieDungeon" : cosType = 102; break;
					case "driftingDungeon" : cosType = 103; break;
					case "hsiYuChiDungeon" : cosType = 104; break;
				}
				
				if(cosIndex == cosType){
					isHave = true;
					break;
				}
			}
		}
		return isHave;
	}

	/// <summary>
	/// Step-4 fever bonus plus a flat amount for each bought costume. For example, if
	/// fourStepAttackPer is 50, feverCostumAddPer is 10 and costumBuyCount is 3, the result is 50 +
	/// 10 × 3 = 80. The result is only as current as the last write of costumBuyCount.
	/// </summary>
	public float getCostumFeverAddPer(){
		float costumFeverPer = 0;
		
		int buyConstumCount = CDTables.rootJson["tables"]["user"]["player"]["costumBuyCount"].AsInt;
		
		costumFeverPer = globalGameData.fourStepAttackPer + (globalGameData.feverCostumAddPer * buyConstumCount);

		return costumFeverPer;
	}

	/// <summary>
	/// Rerolls the smuggler shop. Slots 0 and 1 get two distinct grade-4 fellows, slot 2 gets a
	/// random currency pack or relic, and every later slot gets a relic. Each slot is marked
	/// unbought, a new end time is stored and the user data is sent.
	/// </summary>
	public void setSmugglerShopUpdate(int remainTime = 0){
		List<string> codeListA = new List<string>();
		List<string> codeListB = new List<string>();
		List<int> rList = new List<int>();
		List<int> rCodeList = new List<int>();

		string tablePath = "/DB/baseStateFellowList/arrayFellow";
		DMSimpleJSON.JSONNode fellowTableJsonObj = CDTables.instance.GetData(tablePath.Substring(4));
		DMSimpleJSON.JSONClass fellowListJO = fellowTableJsonObj as DMSimpleJSON.JSONClass;
		
		tablePath = "/DB/relicInfo/relicArray";
		DMSimpleJSON.JSONNode jsonRelicInfoArR = CDTables.instance.GetData(tablePath.Substring(4));
		DMSimpleJSON.JSONArray arrRelicInfoJA = jsonRelicInfoArR.AsArray;
		
		tablePath = "/DB/playData/smugglerShop";
		DMSimpleJSON.JSONNode smugglerShopJsonObj = CDTables.instance.GetData(tablePath.Substring(4));

		int createPerGrade = 0;
        int indexNum = 0;
        string indexCode = string.Empty;
        string numString = string.Empty;
		for(int i = 0; i< fellowListJO.Count;i++){
            indexCode = fellowListJO.GetKey(i);
            // Strips letters, '|', '.' and spaces from the key, so "enemy12" becomes "12". If
            // nothing numeric is left, TryParse sets indexNum to 0, which passes the below-1000
            // test.
            numString = Regex.Replace(indexCode, "[a-z|A-Z|.| ]", string.Empty);
            int.TryParse(numString, out indexNum);

            // The JSONClass is indexed by position here, matching GetKey(i), so the grade and the
            // key come from the same entry.
            createPerGrade = fellowListJO[i]["grade"].AsInt;
            if (createPerGrade == 4 && indexNum < 1000)
            {
                codeListA.Add(fellowListJO.GetKey(i));
            }
		}

		//랜덤으로 동료 셔플
		int ranNumPer = 0;
		string ranCodeName = string.Empty;
		// Each pick is removed from codeListA, so the two fellows offered are always different.
		// Random.Range with ints excludes the upper bound, so the index stays within the list.
		for(int i = 0; i< 2; i++){
			ranNumPer = UnityEngine.Random.Range(0, codeListA.Count );
			ranCodeName = codeListA[ranNumPer];
			codeListA.Remove(ranCodeName);
			codeListB.Add(ranCodeName);
		}
		
		// Only relics with a positive smugglerValue are eligible. The index into relicArray, not
		// the relic itself, is what gets stored.
		for(int i = 0; i < arrRelicInfoJA.Count; i++){
			int relicValue = arrRelicInfoJA[i]["smugglerValue"].AsInt;
			if(relicValue > 0){
				rList.Add(i);
			}
		}
		
		int ranNum = 0;
		int code = 0;
		// Four distinct relic indices are drawn the same way. relicPick below consumes them in the
		// order they were drawn.
		for(int i = 0; i < 4; i++){
			ranNum = UnityEngine.Random.Range(0, rList.Count );
			code = rList[ranNum];
			rList.Remove(code);
			rCodeList.Add(code);
		}
		
		tablePath = "/DB/tables/user/history/smugglerShop/smugglerShopList";
		DMSimpleJSON.JSONNode smugglerShopArrJsonObj = CDTables.instance.GetData(tablePath.Substring(4));
		DMSimpleJSON.JSONArray smugglerShopArr = smugglerShopArrJsonObj.AsArray;
		
		// relicPick walks rCodeList in order. Every slot that shows a relic consumes the next code,
		// so the same relic never appears twice.
		int relicPick= 0;
		for(int i = 0; i < smugglerShopArr.Count; i++){
			
			// The prefab is cleared first. Only the fellow branch writes a real prefab name; the
			// other branches write " " again.
			smugglerShopArr[i]["prefab"].Value = " ";
			
			//동료
			if(i < 2){
				string smugglerCodeName= codeListB[i];
				// An empty fellow code falls back to "enemy1" so the slot never stores an empty
				// sprite name.
				if(smugglerCodeName == string.Empty || smugglerCodeName.Length == 0){
					smugglerCodeName = "enemy1";
				}
				smugglerShopArr[i]["type"].AsInt = 0;
				smugglerShopArr[i]["payType"].AsInt = 0;
				smugglerShopArr[i]["payValue"].AsInt = 0;
				smugglerShopArr[i]["relicIndex"].AsInt = 0;
				smugglerShopArr[i]["relicIcon"] = " ";
				
				smugglerShopArr[i]["prefab"] = smugglerCodeName;
				// Fellow slots take their price from the playData smugglerShop buyValue, not from
				// the fellow table.
				smugglerShopArr[i]["buyValue"].AsInt = smugglerShopJsonObj["buyValue"].AsInt;
				
			}
			else if(i < 3){
				int slotType = 0;
				int slotPayType = 0;
				int slotPayValue = 0;
				int slotRelicIndex= 0;
				int slotBuyValue= 0;
				string slotRelicIcon = string.Empty;
				string slotRelicName = string.Empty;
				// Random.Range(0,100) yields 0 to 99. That makes 0 to 30 mileage (31%), 31 to 60
				// jungsu (30%) and 61 to 99 a relic (39%). Only the relic outcome advances
				// relicPick, so later slots use the next relic in the list.
				int ran = UnityEngine.Random.Range(0,100);
				if(ran <= 30){
					slotType = 2;
					slotPayType = (int)globalGameData.payType.mileage;
					slotPayValue = smugglerShopJsonObj["mileageCount"].AsInt;
					slotRelicIndex = 0;
					// Both currency packs share payBuyValue as their price; they differ only in
					// pay type and in which count field sets the amount.
					slotBuyValue = smugglerShopJsonObj["payBuyValue"].AsInt;
				}else if(ran <= 60 ){
					slotType = 2;
					slotPayType = (int)globalGameData.payType.jungsu;
					slotPayValue = smugglerShopJsonObj["jungsuCount"].AsInt;
					slotRelicIndex = 0;
					slotBuyValue = smugglerShopJsonObj["payBuyValue"].AsInt;
				}else{
					slotType = 1;
					slotPayType = 0;
					slotPayValue = 0; 
					slotRelicIndex = rCodeList[relicPick];
					slotRelicIcon = arrRelicInfoJA[rCodeList[relicPick]]["icon"].Value;
					// The relic name node is written to relicName here. The common block below
					// writes slotRelicName to relicName again, so the last write is the one that
					// stays.
					DMSimpleJSON.JSONNode relicNameNode = arrRelicInfoJA[rCodeList[relicPick]]["name"].Value;
					smugglerShopArr[i]["relicName"] = relicNameNode;
					slotRelicName = relicNameNode;
					slotBuyValue = arrRelicInfoJA[rCodeList[relicPick]]["smugglerValue"].AsInt;
					relicPick ++;
				}
				
				smugglerShopArr[i]["type"].AsInt = slotType;
				smugglerShopArr[i]["payType"].AsInt = slotPayType;
				smugglerShopArr[i]["payValue"].AsInt = slotPayValue;
				smugglerShopArr[i]["relicIndex"].AsInt = slotRelicIndex;
				smugglerShopArr[i]["relicIcon"] = slotRelicIcon;
				smugglerShopArr[i]["relicName"] = slotRelicName;
				smugglerShopArr[i]["prefab"] = " ";
				smugglerShopArr[i]["buyValue"].AsInt = slotBuyValue;
			}
			else{
				// Fixed relic slots repeat the relic branch of slot 2 directly, with type 1 and
				// the relic's own smugglerValue as the price.
				smugglerShopArr[i]["type"].AsInt = 1;
				smugglerShopArr[i]["payType"].AsInt = 0;
				smugglerShopArr[i]["payValue"].AsInt = 0;
				smugglerShopArr[i]["relicIndex"].AsInt = rCodeList[relicPick];
				smugglerShopArr[i]["relicIcon"] = arrRelicInfoJA[rCodeList[relicPick]]["icon"].Value;
				smugglerShopArr[i]["relicName"] = arrRelicInfoJA[rCodeList[relicPick]]["name"].Value;
				smugglerShopArr[i]["prefab"] = " ";
				smugglerShopArr[i]["buyValue"].AsInt = arrRelicInfoJA[rCodeList[relicPick]]["smugglerValue"].AsInt;
				
				relicPick ++;
			}
			
			// Every rerolled slot becomes buyable again, whatever its type.
			smugglerShopArr[i]["buy"].AsBool = false;
		}
		
		
		tablePath = "/DB/tables/user/history/smugglerShop" ;
		DMSimpleJSON.JSONNode shopTime = CDTables.instance.GetData(tablePath.Substring(4) );
		// shopUpdateTime is the refresh interval. A negative remainTime shortens it by the
		// overshoot modulo the interval. With an interval of 3600 and remainTime of -4000, C#
		// gives -4000 % 3600 = -400, so the next refresh comes 3200 seconds from now. The
		// updateTime > 0 guard skips this when the interval is 0.
		int updateTime = shopTime["shopUpdateTime"].AsInt;
		
		if(remainTime < 0 && updateTime > 0 ){
			remainTime %= updateTime;
			
			updateTime += remainTime;
		}
		
		// The end time is stored as a string sum of the interval and LOCAL_SECOND. The save
		// request then sends the whole rerolled shop state.
		shopTime["shopUpdateEndTime"] = (updateTime+LOCAL_SECOND).ToString();
		CDnetworkMgr.instance.requsetSetUserData(false);
		
	}
	
	/// <summary>
	/// Fills the open smuggler popup from stored shop data. It returns at once if no object named
	/// smugglerShopPopup exists. Currency labels are refreshed first. Each stored slot i is then
	/// drawn into child "panel/i", and slots with no matching child are skipped.
	/// </summary>
	public void smugglerShopInitStart(){
		string tablePath = "/DB/tables/user/history/smugglerShop" ;
		DMSimpleJSON.JSONNode userShopInfoTime = CDTables.instance.GetData(tablePath.Substring(4) );
		
		
		tablePath = "/DB/tables/user/fellowInfo/fellowList";
		DMSimpleJSON.JSONNode userFellowInfoJsonObj = CDTables.instance.GetData(tablePath.Substring(4));
		
		tablePath = "/DB/tables/user/history/smugglerShop/smugglerShopList";
		DMSimpleJSON.JSONNode fellowShopListJsonObj = CDTables.instance.GetData(tablePath.Substring(4));
		
		tablePath = "/DB/baseStateFellowList/arrayFellow";
		DMSimpleJSON.JSONNode fellowTable = CDTables.instance.GetData(tablePath.Substring(4));
		DMSimpleJSON.JSONArray fellowShopListJA = fellowShopListJsonObj.AsArray;
		
		
		tablePath = "/DB/relicInfo/relicArray";
		DMSimpleJSON.JSONNode jsonRelic = CDTables.instance.GetData(tablePath.Substring(4));
		DMSimpleJSON.JSONArray arrRelic = jsonRelic.AsArray;
		
		
		string tName = string.Empty;
		Transform m_tr = null;
		
		GameObject shopGO = GameObject.Find("smugglerShopPopup");
		if(shopGO == null) return;
		
		smugglerShopPayUpdate();
		for(int i = 0; i < fellowShopListJA.Count; i++){
			tName = string.Format("panel/{0}", i);
			m_tr = shopGO.transform.FindChild(tName);
			if(m_tr == null) continue;
			
			smugglerShopInit(i, userFellowInfoJsonObj, fellowShopListJA[i] ,fellowTable, m_tr);
		}
	}
	
	/// <summary>
	/// Draws one smuggler slot. Type 0 shows a fellow icon with grade frame, owned marker and name.
	/// Type 1 shows a relic icon with its translated name. Type 2 shows a currency icon, an "X"
	/// count and the currency name. The completed marker replaces the buy button when isReset is
	/// true.
	/// </summary>
	private void smugglerShopInit(int index, DMSimpleJSON.JSONNode jsonUserFellowInfo ,DMSimpleJSON.JSONNode userSmugglerShopNode, DMSimpleJSON.JSONNode jsonFellowTable, Transform tr){

		int type = userSmugglerShopNode["type"].AsInt;
		int payType = userSmugglerShopNode["payType"].AsInt;
		int payValue = userSmugglerShopNode["payValue"].AsInt;
		int relicIndex = userSmugglerShopNode["relicIndex"].AsInt;
		string relicIcon = userSmugglerShopNode["relicIcon"].Value;
		string relicName = userSmugglerShopNode["relicName"].Value;
		string prefab = userSmugglerShopNode["prefab"].Value;
		int buyValue = userSmugglerShopNode["buyValue"].AsInt;
		bool isbuy = userSmugglerShopNode["buy"].AsBool;
		
		// isReset starts as the stored bought flag. For fellows it can also become true when the
		// owned copy is already at max upgrade, which hides the buy button even if the slot was
		// never bought.
		bool isReset = isbuy;
		
		Transform tr_name = tr.FindChild("name");
		UILabel label_name = tr_name.gameObject.GetComponent<UILabel>();
		
		Transform tr_completeIcon = tr.FindChild("completeIcon");
		Transform tr_complete = tr_completeIcon.FindChild("complete");
		
		Transform tr_buyBtn = tr.FindChild("buyBtn");
		
		Transform tr_icon = tr.FindChild("fellowIcon");
		Transform tr_relicIcon = tr.FindChild("relicIcon");
		Transform tr_payicon = tr.FindChild("payIcon");
		
		string buyComleteStr = stringMgr.instance.getJsonToStringData("fellowBuyComplete");
		
		if(type == 0){
			tr_icon.gameObject.SetActive(true);
			tr_relicIcon.gameObject.SetActive(false);
			tr_payicon.gameObject.SetActive(false);
			
			UISprite imgSprite = tr_icon.GetComponent<UISprite>();
			imgSprite.spriteName = prefab;
			
			Transform tr_BG = tr_icon.transform.FindChild("bg");
			UISprite imgsBG = tr_BG.GetComponent<UISprite>();
			
			Transform tr_Edge = tr_icon.transform.FindChild("edge");
			UISprite imgsEdge = tr_Edge.GetComponent<UISprite>();
			
			// The fellow table is looked up by prefab name. If the name is not found, the slot
			// keeps the sprite but skips grade, name and owned-state handling.
			DMSimpleJSON.JSONNode jsonFellowInfo = jsonFellowTable[prefab];
			
			if(jsonFellowInfo != null){
				Transform tr_upgradeStatus = tr_icon.FindChild("upgradeIcon");
				
				DMSimpleJSON.JSONArray jsonUserFellowInfoArr = jsonUserFellowInfo.AsArray;
				
				int uLevel = 0;
				int upgradeValue = 0;
				
				int gradeValue = jsonFellowInfo["grade"].AsInt;
				
				int gradeValue_fellow = jsonFellowInfo["grade"].AsInt;
				
				bool isUpLevel = false;
				// The user's fellow list is scanned for a copy with the same prefab. The first
				// match supplies level, upgrade value and grade. Its grade replaces the table
				// grade for the frame and the name prefix.
				for(int i = 0; i< jsonUserFellowInfoArr.Count;i++){
					string fellowPrefab = jsonUserFellowInfoArr[i]["prefab"].Value;
					
					if(fellowPrefab.Equals(prefab) ){
						isUpLevel = true;
						uLevel = jsonUserFellowInfoArr[i]["level"].AsInt;
						upgradeValue = jsonUserFellowInfoArr[i]["upgradeValue"].AsInt;
						gradeValue = jsonUserFellowInfoArr[i]["grade"].AsInt;
						break;
					}
				}
				
				tr_upgradeStatus.gameObject.SetActive(isUpLevel);
				setCharacterGradeFrameImg(gradeValue, imgsBG, imgsEdge);
				int maxUpgradeValue = jsonFellowInfo["maxUpgrade"].AsInt;
				
				// With no owned copy, upgradeValue stays 0. If the table's maxUpgrade is also 0,
				// the slot is still treated as fully upgraded.
				if(upgradeValue == maxUpgradeValue){
					buyComleteStr = stringMgr.instance.getJsonToStringData("fellowUpgradeComplete");
				}
				
				gameObjectSetMgr.instance.setGameObjectLabel(tr_complete, buyComleteStr);
				
				if(upgradeValue == maxUpgradeValue || isbuy == true){
					isReset = true;
				}
				
				string slevelStr = setCharacterGradeText(null, gradeValue);
				
				// The visible name is the grade text, followed by a colour tag and then the
				// fellow's charName translated for the current language.
				label_name.text = slevelStr+"[00C0FFFF]"+CDTables.rootJson["language"]["arrayTranslation"][jsonFellowInfo["charName"].Value][globalGameData.getLanguage()].Value;
			}
		}else if(type == 1){
			gameObjectSetMgr.instance.setGameObjectLabel(tr_complete, buyComleteStr);
			
			tr_icon.gameObject.SetActive(false);
			tr_relicIcon.gameObject.SetActive(true);
			tr_payicon.gameObject.SetActive(false);
			
			gameObjectSetMgr.instance.setGameObjectSprite(tr_relicIcon, relicIcon);
			
			buyComleteStr = stringMgr.instance.getJsonToStringData("jungsu");
			
			// relicName holds a translation key here, saved by the reroll, and is replaced by its
			// text in the current language.
			relicName = CDTables.rootJson["language"]["arrayTranslation"][relicName][globalGameData.getLanguage()].Value;
			
			label_name.text = "[00C0FFFF]"+relicName;
			
		}else if(type == 2){
			gameObjectSetMgr.instance.setGameObjectLabel(tr_complete, buyComleteStr);
			
			tr_icon.gameObject.SetActive(false);
			tr_relicIcon.gameObject.SetActive(false);
			tr_payicon.gameObject.SetActive(true);
			
			// The currency name shown depends on payType. An unknown payType keeps the
			// buy-complete text as the label.
			if(payType == (int)globalGameData.payType.jungsu){
				buyComleteStr = stringMgr.instance.getJsonToStringData("jungsu");
			}else if(payType == (int)globalGameData.payType.mileage){
				buyComleteStr = stringMgr.instance.getJsonToStringData("mileage");
				
			}
			
			Transform tr_payValue = tr_payicon.FindChild("count");
			
			gameObjectSetMgr.instance.setGameObjectSprite(tr_payicon, getPayIcon(payType) );
			gameObjectSetMgr.instance.setGameObjectLabel(tr_payValue, "X"+payValue.ToString() );
			label_name.text = "[00C0FFFF]"+buyComleteStr;
			
		}
		
		if(isReset == true){
			tr_completeIcon.gameObject.SetActive(true);
			
			tr_buyBtn.gameObject.SetActive(false);
		}else{
			tr_completeIcon.gameObject.SetActive(false);
			
			tr_buyBtn.gameObject.SetActive(true);
		}
		
		// Every slot shows its stored buyValue on the buy button, whatever its type.
		Transform tr_buyvalue = tr.FindChild("buyBtn/value");
		UILabel label_buyvalue = tr_buyvalue.gameObject.GetComponent<UILabel>();
		label_buyvalue.text = buyValue.ToString();
	}
	
	/// <summary>
	/// Copies the user's cash and mapae values into the smuggler popup's labels. It does nothing
	/// when the popup is not in the scene.
	/// </summary>
	public void smugglerShopPayUpdate(){
		
		GameObject sShopPopup = GameObject.Find("smugglerShopPopup");
		if(sShopPopup == null) return;
		
		string tablePath = "/DB/tables/user/cash";
		DMSimpleJSON.JSONNode cashJsonObj = CDTables.instance.GetData(tablePath.Substring(4));
		
		tablePath = "/DB/tables/user/mapae";
		DMSimpleJSON.JSONNode mapaeJsonObj = CDTables.instance.GetData(tablePath.Substring(4));
		
		Transform tr_cash = sShopPopup.transform.FindChild("cash/label");
		Transform tr_mapae = sShopPopup.transform.FindChild("mapae/label");
		
		gameObjectSetMgr.instance.setGameObjectLabel(tr_cash, cashJsonObj.Value);
		gameObjectSetMgr.instance.setGameObjectLabel(tr_mapae, mapaeJsonObj.Value);
	}
	
	/// <summary>
	/// Rerolls the five fellow-shop slots from fellows whose shop value is positive, grouped by
	/// grade from 1 (C) to 4 (S). Other grades are ignored. Each slot is marked unbought, a new end
	/// time is stored and the user data is sent.
	/// </summary>
	public void setFellowShopUpdate(int remainTime = 0){

		List<string> charC = new List<string>();
		List<string> charB = new List<string>();
		List<string> charA = new List<string>();
		List<string> charS = new List<string>();
		List<string> codeList = new List<string>();
		
		string tablePath = "/DB/baseStateFellowList/arrayFellow";
		DMSimpleJSON.JSONNode fellowTableJsonObj = CDTables.instance.GetData(tablePath.Substring(4));
		DMSimpleJSON.JSONClass jsonDataObj = fellowTableJsonObj as DMSimpleJSON.JSONClass;
		
		int createPerGrade = 0;
		for(int i = 0; i< jsonDataObj.Count;i++){
			
			createPerGrade = jsonDataObj[i]["grade"].AsInt;
			
			if(jsonDataObj[i]["shop"].AsInt > 0 ){
				switch(createPerGrade){
					
					case 1:
						charC.Add(jsonDataObj.GetKey(i)); 
						break;
					case 2:
						charB.Add(jsonDataObj.GetKey(i)); 
						break;
					case 3:
						charA.Add(jsonDataObj.GetKey(i)); 
						break;
					case 4:
						charS.Add(jsonDataObj.GetKey(i)); 
						break;
				}
			}
		}
		
		int ranNum = 0;
		string ranCodeName = string.Empty;
		// During event step 2, when eventStep1Day is 0, the lineup is fixed at one S, two A and
		// two B fellows. Each pick is removed from its list, so no fellow appears twice.
		if(eventMgr.instance.currentEventStep == eventMgr.EEVENTSTEP.eventStep2 && eventMgr.instance.eventStep1Day == 0){
			for(int i = 0; i< 5; i++){
				if(i < 1){
					ranNum = UnityEngine.Random.Range(0, charS.Count );
					ranCodeName = charS[ranNum];
					charS.Remove(ranCodeName);
				}else if(i < 3){
					ranNum = UnityEngine.Random.Range(0, charA.Count );
					ranCodeName = charA[ranNum];
					charA.Remove(ranCodeName);
				}else{
					ranNum = UnityEngine.Random.Range(0, charB.Count );
					ranCodeName = charB[ranNum];
					charB.Remove(ranCodeName);
				}
				codeList.Add(ranCodeName);
			}
		}else{
			for(int i = 0; i< 5; i++){
				if(i < 1){
					// Otherwise slot 0 is an S fellow with 1-in-10 odds (Range(0,10) gives 0 to 9
					// and only 0 passes), else an A fellow. Slots 1 and 2 are B fellows and slots
					// 3 and 4 are C fellows.
					if(UnityEngine.Random.Range(0, 10) < 1){
						ranNum = UnityEngine.Random.Range(0, charS.Count );
						ranCodeName = charS[ranNum];
						charS.Remove(ranCodeName);
					}else{
						ranNum = UnityEngine.Random.Range(0, charA.Count );
						ranCodeName = charA[ranNum];
						charA.Remove(ranCodeName);
					}
					
				}else if(i < 3){
					ranNum = UnityEngine.Random.Range(0, charB.Count );
					ranCodeName = charB[ranNum];
					charB.Remove(ranCodeName);
				}else{
					ranNum = UnityEngine.Random.Range(0, charC.Count );
					ranCodeName = charC[ranNum];
					charC.Remove(ranCodeName);
				}
				
				codeList.Add(ranCodeName);
			}
		}
		
		
		
		tablePath = "/DB/tables/user/fellowInfo/fellowShopList";
		DMSimpleJSON.JSONNode fellowShopListJsonObj = CDTables.instance.GetData(tablePath.Substring(4));
		
		DMSimpleJSON.JSONArray fellowShopListJA = fellowShopListJsonObj.AsArray;
		
		string shopValueStr = string.Empty;
		// Exactly five entries are written, so the stored fellowShopList must hold at least five
		// elements.
		for(int i = 0; i < 5; i++){
			shopValueStr = codeList[i];
			if(shopValueStr == string.Empty || shopValueStr.Length == 0){
				shopValueStr = "enemy1";
			}
			
			fellowShopListJA[i]["prefab"] = shopValueStr;
			fellowShopListJA[i]["buy"].AsBool = false;
		}
		
		tablePath = "/DB/tables/user/fellowInfo" ;
		DMSimpleJSON.JSONNode updateTimeJsonObj = CDTables.instance.GetData(tablePath.Substring(4) );
		int updateTime = updateTimeJsonObj["shopUpdateTime"].AsInt;
		
		// Same overshoot adjustment as the smuggler shop, but this one has no check for a zero
		// interval.
		if(remainTime < 0 ){
			remainTime %= updateTime;
			
			updateTime += remainTime;
		}
		
		updateTimeJsonObj["shopUpdateEndTime"] = (updateTime+LOCAL_SECOND).ToString();
		CDnetworkMgr.instance.requsetSetUserData(false);
		
	}
	
	/// <summary>
	/// Copies the user's cash and mapae values into the fellow popup's labels. It does nothing when
	/// the popup is not open.
	/// </summary>
	public void fellowShopPayUpdate(){
		
		GameObject fellowShopPopup = GameObject.Find("fellowShopPopup");
		if(fellowShopPopup == null) return;
		
		string tablePath = "/DB/tables/user/cash";
		DMSimpleJSON.JSONNode cashJsonObj = CDTables.instance.GetData(tablePath.Substring(4));
		
		tablePath = "/DB/tables/user/mapae";
		DMSimpleJSON.JSONNode mapaeJsonObj = CDTables.instance.GetData(tablePath.Substring(4));
		
		Transform tr_cash = fellowShopPopup.transform.FindChild("cash/label");
		Transform tr_mapae = fellowShopPopup.transform.FindChild("mapae/label");
		
		gameObjectSetMgr.instance.setGameObjectLabel(tr_cash, cashJsonObj.Value);
		gameObjectSetMgr.instance.setGameObjectLabel(tr_mapae, mapaeJsonObj.Value);
	}
	
	/// <summary>
	/// Fills the open fellow-shop popup. It picks between the free random shop and the normal one,
	/// sets the shopkeeper's speech and refreshes currency. It then passes the whole stored list to
	/// fellowShopInit once for each panel child that exists.
	/// </summary>
	public void fellowShopInitStart(){
		string tablePath = "/DB/tables/user/fellowInfo/fellowList";
		DMSimpleJSON.JSONNode userFellowInfoJsonObj = CDTables.instance.GetData(tablePath.Substring(4));
		
		tablePath = "/DB/tables/user/fellowInfo/fellowShopList";
		DMSimpleJSON.JSONNode fellowShopListJsonObj = CDTables.instance.GetData(tablePath.Substring(4));
		
		tablePath = "/DB/baseStateFellowList/arrayFellow";
		DMSimpleJSON.JSONNode fellowTable = CDTables.instance.GetData(tablePath.Substring(4));
		
		string tName = string.Empty;
		Transform m_tr = null;
		
		GameObject shopGO = GameObject.Find("fellowShopPopup");
		if(shopGO == null) return;
		
		DMSimpleJSON.JSONArray fellowShopListJA = fellowShopListJsonObj.AsArray;
		
		
		tablePath = "/DB/tables/user/history" ;
		DMSimpleJSON.JSONNode userHistoryTime = CDTables.instance.GetData(tablePath.Substring(4) );
		
		tablePath = "/DB/playData/freeItem";
		DMSimpleJSON.JSONNode freeItemJsonObj = CDTables.instance.GetData(tablePath.Substring(4));
		
		Transform tr_speech = shopGO.transform.FindChild("backGround/bg6/speech");
		Transform tr_freeShop = shopGO.transform.FindChild("panel/freeRandomShop");
		
		Transform tr_buyBtn = tr_freeShop.transform.FindChild("buyBtn/text");
		Transform tr_freeText = tr_freeShop.transform.FindChild("label");
		Transform tr_freeText2 = tr_freeShop.transform.FindChild("label2");
		
		Transform tr_normalShop = shopGO.transform.FindChild("panel/randomShop");
		
		
		// Opening the popup sets freeFellowShopRandomView to true. Here it is only changed in
		// memory; nothing in this method sends it.
		bool isView = userHistoryTime["freeFellowShopRandomView"].AsBool;
		if(!isView){
			userHistoryTime["freeFellowShopRandomView"].AsBool = true;
		}
		int limitDay = freeItemJsonObj["freeFellowShopRandom"].AsInt;
		int addDay = userHistoryTime["freeFellowShopRandom"].AsInt;
		
		bool isFree = true;
		
		string speechStr = string.Empty;
		
		// The free random shop is shown only while uses so far are below the limit. With a limit
		// of 3 and 1 use, the button reads the "free" text and then "2/3".
		if(limitDay <= addDay){
			speechStr = "fellowShopSpeech";
			isFree = false;
		}else{
			string btnTestStr = string.Format("{0}\n{1}/{2}", stringMgr.instance.getJsonToStringData("free"), limitDay - addDay, limitDay);
			gameObjectSetMgr.instance.setGameObjectLabel(tr_buyBtn, btnTestStr);
			gameObjectSetMgr.instance.setGameObjectLabel(tr_freeText, stringMgr.instance.getJsonToStringData("freeText") );
			gameObjectSetMgr.instance.setGameObjectLabel(tr_freeText2,  stringMgr.instance.getJsonToStringData("freeFellowShopRandom"));
			
			speechStr = "fellowShopSpeech1";
		}
		
		// Exactly one of the free and normal random-shop panels is active at a time.
		tr_freeShop.gameObject.SetActive(isFree);
		tr_normalShop.gameObject.SetActive(!isFree);
		
		
		gameObjectSetMgr.instance.setGameObjectLabel(tr_speech, stringMgr.instance.getJsonToStringData(speechStr));
		
		fellowShopPayUpdate();
		
		for(int i = 0; i < fellowShopListJA.Count; i++){
			tName = string.Format("panel/{0}", i);
			m_tr = shopGO.transform.FindChild(tName);
			if(m_tr == null) continue;
			
			fellowShopInit(i, userFellowInfoJsonObj, fellowShopListJA ,fellowTable, m_tr);
		}
	}
}
