/*
 * Pays out in-game event rewards, runs store purchases, and retries purchases that were paid for
 * but not yet consumed, all by reading and writing the shared JSON tree held by CDTables. Purchase
 * buttons turn on the loading state and pass a product id and a callback to IAPMgr.clickBuyIAP.
 * Each callback turns loading off and unpauses; on success it grants currency, fellows, relics or
 * dungeons, then adds to a running purchase total and sends user data. Pending unconsumed ids are
 * handled one at a time: a coroutine sets _runNotYetConsumeId and asks MadIAP to consume it, and
 * onNotYetConsumeResult clears it so the next one can start. A small singleton, gameObjectSetMgr,
 * sets label text and sprite names on transforms that may be null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DMSimpleJSON;

using System.Security.Cryptography;
using System.Linq;


using UnityEngine.Purchasing;


public partial class gameMgr : MonoBehaviour
{
	/// <summary>
	/// none is -1 and animal starts at 1, so the later members take 2 through 5 and no member has
	/// the value 0.
	/// </summary>
	public enum ESAINTBUFF
	{
		none = -1,		
	    animal = 1,		// 동물/곡물
        religiousBody,	// 종교, 신체
		indie,          // 인디
		drifting,       // 부유물
		hsiYuChi, 		// 희유지
    }

	public delegate void resultDelegate( bool check );

	private struct fellowSortInfo
	{
		public int grade;
		public Transform tr;
	}

	public struct relicSortInfo
	{
		public int max;
		public int index;
		public Transform tr;
	}

	/// <summary>
	/// Pays at most one reward per call for the chosen category. It finds the first slot in the
	/// user state array whose value is 1, pays the payType and payValue at the same index of the
	/// config table, sets that slot to 2 so it is never matched again, and raises the category's
	/// step counter. Example: state [2,1,1,0] pays index 1, becomes [2,2,1,0], and step goes from 1
	/// to 2.
	/// </summary>
	public void eventPopStep0Reward( eventMgr.EEVENTSTEP1_TYPE type )
	{
		// Substring(4) strips the leading "/DB/", so the key passed to GetData is
		// "eventInfo/eventStepInfo0"; every path in this class is built the same way.
		string path = "/DB/eventInfo/eventStepInfo0";
		JSONNode eventStepInfo0Node = CDTables.instance.GetData( path.Substring(4) );

		path = "/DB/tables/user/eventInfo/eventStep0";
		JSONNode eventStep0Node = CDTables.instance.GetData( path.Substring(4) );

		JSONNode stageNode = eventStepInfo0Node["stage"];
		JSONNode levelNode = eventStepInfo0Node["level"];
		JSONNode stoneDungeonNode = eventStepInfo0Node["stoneDungeon"];
		JSONNode formerNode = eventStepInfo0Node["former"];
		JSONNode fellowUpgradeNode = eventStepInfo0Node["fellowUpgrade"];
		JSONNode saintLevelNode = eventStepInfo0Node["saintLevel"];
		JSONNode fellowTakeGradeNode = eventStepInfo0Node["fellowTakeGrade"];
		JSONNode relicNode = eventStepInfo0Node["relic"];
		JSONNode cfViewNode = eventStepInfo0Node["cfView"];

		JSONArray stageArray = stageNode.AsArray;
		JSONArray levelArray = levelNode.AsArray;
		JSONArray stoneDungeonArray = stoneDungeonNode.AsArray;
		JSONArray formerArray = formerNode.AsArray;
		JSONArray fellowUpgradeArray = fellowUpgradeNode.AsArray;
		JSONArray saintLevelArray = saintLevelNode.AsArray;
		JSONArray fellowTakeGradeArray = fellowTakeGradeNode.AsArray;
		JSONArray relicArray = relicNode.AsArray;
		JSONArray cfViewArray = cfViewNode.AsArray;

		// These config counts bound each loop below, and the user state array is read with the
		// same index i, so the two tables must line up by position.
		int stageMaxCount = stageNode.Count;
		int levelMaxCount = levelNode.Count;
		int stoneDungeonMaxCount = stoneDungeonNode.Count;
		int formerMaxCount = formerNode.Count;
		int fellowUpgradeMaxCount = fellowUpgradeNode.Count;
		int saintLevelMaxCount = saintLevelNode.Count;
		int fellowTakeGradeMaxCount = fellowTakeGradeNode.Count;
		int relicMaxCount = relicNode.Count;
		int cfViewMaxCount = cfViewNode.Count;

		JSONArray array = null;

		int currentStep = 0;

		// The sound plays on every call, even when no slot holds a 1 and nothing is paid.
		soundMgr.instance.PlaySound( "levelup", globalGameData.soundVolume );

		switch( type )
		{
		case eventMgr.EEVENTSTEP1_TYPE.stage:
			currentStep = eventStep0Node["stage"]["step"].AsInt;
			array = eventStep0Node["stage"]["state"].AsArray;
			for( int i=0; i < stageMaxCount; i++ )
			{
				// Only state 1 is payable; slots at 0 or 2 are skipped.
				if( array[i].AsInt == 1 )
				{
					payRise( (globalGameData.payType)stageArray[i]["payType"].AsInt, stageArray[i]["payValue"].AsInt, string.Empty, true );
					array[i].AsInt = 2;
					currentStep++;
					eventStep0Node["stage"]["step"].AsInt = currentStep;
					// Leaving the loop after the first payout means a second slot that is also at
					// 1 needs another call.
					break;
				}
			}
			break;
		case eventMgr.EEVENTSTEP1_TYPE.level:
			currentStep = eventStep0Node["level"]["step"].AsInt;
			array = eventStep0Node["level"]["state"].AsArray;
			for( int i=0; i < levelMaxCount; i++ )
			{
				if( array[i].AsInt == 1 )
				{
					payRise( (globalGameData.payType)levelArray[i]["payType"].AsInt, levelArray[i]["payValue"].AsInt, string.Empty, true );
					array[i].AsInt = 2;
					currentStep++;
					eventStep0Node["level"]["step"].AsInt = currentStep;
					break;
				}
			}
			break;
		case eventMgr.EEVENTSTEP1_TYPE.stoneDungeon:
			currentStep = eventStep0Node["stoneDungeon"]["step"].AsInt;
			array = eventStep0Node["stoneDungeon"]["state"].AsArray;
			for( int i=0; i < stoneDungeonMaxCount; i++ )
			{
				if( array[i].AsInt == 1 )
				{
					payRise( (globalGameData.payType)stoneDungeonArray[i]["payType"].AsInt, stoneDungeonArray[i]["payValue"].AsInt, string.Empty, true );
					array[i].AsInt = 2;
					currentStep++;
					eventStep0Node["stoneDungeon"]["step"].AsInt = currentStep;
					break;
				}
			}
			break;
		case eventMgr.EEVENTSTEP1_TYPE.former:
			currentStep = eventStep0Node["former"]["step"].AsInt;
			array = eventStep0Node["former"]["state"].AsArray;
			for( int i=0; i < formerMaxCount; i++ )
			{
				if( array[i].AsInt == 1 )
				{
					payRise( (globalGameData.payType)formerArray[i]["payType"].AsInt, formerArray[i]["payValue"].AsInt, string.Empty, true );
					array[i].AsInt = 2;
					currentStep++;
					eventStep0Node["former"]["step"].AsInt = currentStep;
					break;
				}
			}
			break;
		case eventMgr.EEVENTSTEP1_TYPE.fellowUpgrade:
			currentStep = eventStep0Node["fellowUpgrade"]["step"].AsInt;
			array = eventStep0Node["fellowUpgrade"]["state"].AsArray;
			for( int i=0; i < fellowUpgradeMaxCount; i++ )
			{
				if( array[i].AsInt == 1 )
				{
					payRise( (globalGameData.payType)fellowUpgradeArray[i]["payType"].AsInt, fellowUpgradeArray[i]["payValue"].AsInt, string.Empty, true );
					array[i].AsInt = 2;
					currentStep++;
					eventStep0Node["fellowUpgrade"]["step"].AsInt = currentStep;
					break;
				}
			}
			break;
		case eventMgr.EEVENTSTEP1_TYPE.saintLevel:
			currentStep = eventStep0Node["saintLevel"]["step"].AsInt;
			array = eventStep0Node["saintLevel"]["state"].AsArray;
			for( int i=0; i < saintLevelMaxCount; i++ )
			{
				if( array[i].AsInt == 1 )
				{
					payRise( (globalGameData.payType)saintLevelArray[i]["payType"].AsInt, saintLevelArray[i]["payValue"].AsInt, string.Empty, true );
					array[i].AsInt = 2;
					currentStep++;
					eventStep0Node["saintLevel"]["step"].AsInt = currentStep;
					break;
				}
			}

			break;
		case eventMgr.EEVENTSTEP1_TYPE.fellowTakeGrade:
			currentStep = eventStep0Node["fellowTakeGrade"]["step"].AsInt;
			array = eventStep0Node["fellowTakeGrade"]["state"].AsArray;
			for( int i=0; i < fellowTakeGradeMaxCount; i++ )
			{
				if( array[i].AsInt == 1 )
				{
					payRise( (globalGameData.payType)fellowTakeGradeArray[i]["payType"].AsInt, fellowTakeGradeArray[i]["payValue"].AsInt, string.Empty, true );
					array[i].AsInt = 2;
					currentStep++;
					eventStep0Node["fellowTakeGrade"]["step"].AsInt = currentStep;
					break;
				}
			}
			break;
		case eventMgr.EEVENTSTEP1_TYPE.relic:
			currentStep = eventStep0Node["relic"]["step"].AsInt;
			array = eventStep0Node["relic"]["state"].AsArray;
			for( int i=0; i < relicMaxCount; i++ )
			{
				if( array[i].AsInt == 1 )
				{
					payRise( (globalGameData.payType)relicArray[i]["payType"].AsInt, relicArray[i]["payValue"].AsInt, string.Empty, true );
					array[i].AsInt = 2;
					currentStep++;
					eventStep0Node["relic"]["step"].AsInt = currentStep;
					break;
				}
			}
			break;
		case eventMgr.EEVENTSTEP1_TYPE.cfView:
			currentStep = eventStep0Node["cfView"]["step"].AsInt;
			array = eventStep0Node["cfView"]["state"].AsArray;
			for( int i=0; i < cfViewMaxCount; i++ )
			{
				if( array[i].AsInt == 1 )
				{
					payRise( (globalGameData.payType)cfViewArray[i]["payType"].AsInt, cfViewArray[i]["payValue"].AsInt, string.Empty, true );
					array[i].AsInt = 2;
					currentStep++;
					eventStep0Node["cfView"]["step"].AsInt = currentStep;
					break;
				}
			}
			break;
		}		
		// The popup refresh and the save run after the switch in every case, including when
		// nothing was paid or the type matched no case.
		updateEventPopStep0();
		fileMgr.instance.fileSave();
	}

	public void eventPopStep1Reward( int type )
	{
	}

	public void eventPopStep2Reward()
	{
		// No fileSave is made here, so the counter changes are kept only in memory until something
		// else saves.
		string path = "/DB/tables/user/eventInfo/eventStep2";
		JSONNode eventStep2Node = CDTables.instance.GetData( path.Substring(4) );

		// Three day windows, each with a day counter and an end time in seconds that is compared
		// with LOCAL_SECOND.
		int cfBuf1 = eventStep2Node["dayCount1"].AsInt;
		int cfBuf1EndSec = eventStep2Node["eventEndDay1Sec"].AsInt;
		int cfBuf2 = eventStep2Node["dayCount2"].AsInt;
		int cfBuf2EndSec = eventStep2Node["eventEndDay2Sec"].AsInt;
		int cfBuf3 = eventStep2Node["dayCount3"].AsInt;
		int cfBuf3EndSec = eventStep2Node["eventEndDay3Sec"].AsInt;

		int temp = 0;

		int currentSec = LOCAL_SECOND;

		int cfReward = 0;

		// Remaining time for window 1; it matches only when it is between 0 and eventTimeDay
		// inclusive. Later windows that also match overwrite cfReward, so the highest matching
		// window wins.
		temp = cfBuf1EndSec - currentSec;
		if( temp <= globalGameData.eventTimeDay && temp >= 0 )
		{
			cfReward = 1;
		}

		temp = cfBuf2EndSec - currentSec;
		if( temp <= globalGameData.eventTimeDay && temp >= 0 )
		{
			cfReward = 2;
		}

		temp = cfBuf3EndSec - currentSec;
		if( temp <= globalGameData.eventTimeDay && temp >= 0 )
		{
			cfReward = 3;
		}

		// temp still holds window 3's remaining time. An end time that is set but already past
		// gives 4, which matches no branch below, so no counter moves.
		if( cfBuf3EndSec > 0 && temp < 0 )
		{
			cfReward = 4;
		}
		
		// Example: window 2 ends 500 seconds from now and eventTimeDay is at least 500, so
		// cfReward is 2. A dayCount2 of 2 becomes 3; at 3 it stays 3.
		if( cfReward == 1 )
		{
			if( cfBuf1 < 3 )
			{
				// The pre-increment stores the new value, which is capped at 3 by the check above.
				eventStep2Node["dayCount1"].AsInt = ++cfBuf1;
			}
		}
		else if( cfReward == 2 )
		{
			if( cfBuf2 < 3 )
			{
				eventStep2Node["dayCount2"].AsInt = ++cfBuf2;
			}
		}
		else if( cfReward == 3 )
		{
			if( cfBuf3 < 3 )
			{
				eventStep2Node["dayCount3"].AsInt = ++cfBuf3;
			}
		}
	}

	/// <summary>
	/// Pays out only when both the start and end flags are true. type 0 pays mileage and type 1
	/// pays cash, and each sets its own state to 2. Any other type pays nothing but still refreshes
	/// the popup. No save is made here.
	/// </summary>
	public void eventPopStep3Reward( int type )
	{
		string path = "/DB/tables/user/eventInfo/eventStep3";
		JSONNode eventStep3Node = CDTables.instance.GetData( path.Substring(4) );

		if( eventStep3Node["start"].AsBool && eventStep3Node["end"].AsBool )
		{
			int cash = 0;
			long mileage = 0;

			if( type == 0 )
			{
				// Mileage is read as a long and narrowed to int, because payRise takes an int.
				mileage = eventStep3Node["mileage"].AsLong;
				payRise( globalGameData.payType.mileage, (int)mileage, string.Empty, true );
				CDTables.rootJson["tables"]["user"]["eventInfo"]["eventStep3"]["mileageState"].AsInt = 2;
			}
			else if( type == 1 )
			{
				cash = eventStep3Node["cash"].AsInt;
				payRise( globalGameData.payType.cash, cash, string.Empty, true );
				CDTables.rootJson["tables"]["user"]["eventInfo"]["eventStep3"]["cashState"].AsInt = 2;
			}
			updateEventPopStep3();
		}
	}

	/// <summary>
	/// Grants a fellow from a purchase package. The name is looked up in the base fellow list,
	/// which is cast to JSONClass so it can be indexed by name. If the player already owns the
	/// fellow at or above its maxUpgrade, 300 cash is paid instead. Example: maxUpgrade 5 and owned
	/// upgradeValue 5 gives 300 cash. An unowned fellow keeps upgradeValue 0 and is added unless
	/// maxUpgrade is 0 or less.
	/// </summary>
	private void iapTakeFellow( string fellowName )
	{
		string path = "/DB/baseStateFellowList/arrayFellow";
		JSONNode fellowArray = CDTables.instance.GetData( path.Substring(4) );
		JSONClass fellowInfo = fellowArray as JSONClass;

		string charName = fellowInfo[fellowName]["charName"].Value;
		int maxUpgrade = fellowInfo[fellowName]["maxUpgrade"].AsInt;
		int grade = fellowInfo[fellowName]["grade"].AsInt;
		int upgradeValue = 0;

		JSONNode myFellowInfo = findMyFellowInfo( fellowName );
		if( myFellowInfo != null )
		{
			upgradeValue = myFellowInfo["upgradeValue"].AsInt;
		}

		if( maxUpgrade <= upgradeValue )
		{
			payRise( globalGameData.payType.cash, 300, string.Empty, false );
		}
		else
		{
			addTakeFellow( fellowName );
		}
	}

	/// <summary>
	/// The coroutine is started by its string name so that StopCoroutine with the same name in
	/// onNotYetConsumeResult can stop it.
	/// </summary>
	public void startRunNotYetConsum()
	{
		StartCoroutine("runNotYetConsum");
	}
	
	/// <summary>
	/// Callback from MadIAP for one pending id. It hides the loading object under /root and grants
	/// the item only on success. The id is removed from the pending list whether or not it
	/// succeeded, so a failed id is not retried by this loop.
	/// </summary>
	private void onNotYetConsumeResult( bool success, string completeConsumeId )
	{
		GameObject gameRoot = GameObject.Find("/root");
		if( gameRoot )
		{
			gameRoot.transform.FindChild("loading").gameObject.SetActive( false );
		}

		if( success )
		{
			notYetConsumeItem( completeConsumeId );
		}

		if( IAPMgr.instance._notYetConsumeIdList.Contains(completeConsumeId) )
		{
			IAPMgr.instance._notYetConsumeIdList.Remove( completeConsumeId );
		}
		// Clearing the in-flight id lets runNotYetConsum take the next list head on its next pass.
		_runNotYetConsumeId = null;


		// Stops the loop once the list is empty; a later startRunNotYetConsum call starts it
		// again.
		if( IAPMgr.instance._notYetConsumeIdList.Count <= 0 )
		{
			StopCoroutine("runNotYetConsum");
		}
	}

	/// <summary>
	/// Polling loop. It waits 0.05s while the list is empty and 0.5s while an id is in flight.
	/// Otherwise it takes the head of the list, asks MadIAP to consume it, and waits 3s. Only one
	/// id is processed at a time, because _runNotYetConsumeId stays set until the callback clears
	/// it.
	/// </summary>
	private IEnumerator runNotYetConsum()
	{
		while( true )
		{
			if( IAPMgr.instance._notYetConsumeIdList.Count <= 0 )
			{
				yield return new WaitForSeconds( 0.05f );
				continue;
			}

			if( _runNotYetConsumeId != null )
			{
				yield return new WaitForSeconds( 0.5f );
				continue;
			}

			_runNotYetConsumeId = IAPMgr.instance._notYetConsumeIdList[0];
			MadIAP.instance.notYetConsumeProduct( _runNotYetConsumeId, onNotYetConsumeResult );

			yield return new WaitForSeconds(3.0f);
		}
	}

	/// <summary>
	/// Shows the notice popup, then sends the product id to the same grant callback a live purchase
	/// uses, passing true. An id with no case here, such as fixedCharge, shows only the notice.
	/// </summary>
	private void notYetConsumeItem( string id )
	{
		loadNoticePopupPrefab( stringMgr.instance.getJsonToStringData("notYetConsume"), null );
		switch( id )
		{
		case "gameSpeedUp":
			iapGamespeedUp(true);
			break;
		case "gameSUpExtend":
			iapGamespeedUpExtend(true);
			break;
		case "cfRewardUp":
			iapCfBuf(true);
			break;
		case "cash1":
			iapCashReward1(true);
			break;
		case "cash2":
			iapCashReward2(true);
			break;
		case "cash3":
			iapCashReward3(true);
			break;
		case "cash4":
			iapCashReward4(true);
			break;
		case "characterPackage1":
			iapCharacterPackage1(true);
			break;
		case "characterPackage2":
			iapCharacterPackage2(true);
			break;
		case "characterPackage3":
			iapCharacterPackage3(true);
			break;
		case "indieBook":
			iapIndieBook(true);
			break;
		case "driftingBook":
			iapDriftingBook(true);
			break;
		}
	}

	/// <summary>
	/// Adds count to the saved cfBoostCount, then sets the buff value, resets the connect reward
	/// and refreshes the count text.
	/// </summary>
	private void cfBoostCountUp( int count )
	{
		int boostCount = CDTables.rootJson["tables"]["user"]["cfBoostCount"].AsInt;
		boostCount += count;
		CDTables.rootJson["tables"]["user"]["cfBoostCount"].AsInt = boostCount;
		gameCfBuf = globalGameData.cfBufValue;
		connectRewardInit();
		cfBoostCountTextUpdate();
	}

	/// <summary>
	/// Buys one auto-time level with cash. payment returns whether the charge went through, and
	/// nothing changes when it did not. On success the level goes up by 1 and the shop3 labels are
	/// rewritten: the title shows level + 1, and the comment shows autoTime + autoTimeToTimeSec ×
	/// level seconds. Example: autoTime 60, step 30, new level 2 gives a title of 3 and a comment
	/// of 120.
	/// </summary>
	public void autoGameTimeUp()
	{
		string path = "/DB/playData/time";

		JSONNode timeNode = CDTables.instance.GetData( path.Substring(4) );

		int price = timeNode["autoTimeUpCash"].AsInt;

		bool pay = payment( globalGameData.payType.cash, price, string.Empty );

		if( pay )
		{
			path = "/DB/tables/user/player/autoTimeLv";
			JSONNode autoTimeLvNode = CDTables.instance.GetData( path.Substring(4) );

			int idx = autoTimeLvNode.AsInt + 1;
			autoTimeLvNode.AsInt = idx;

			// The absolute path must match the scene hierarchy, because the result is used without
			// a null check.
			GameObject autoGameTimeTemp = GameObject.Find( "/root/UI Root/uiCamera/main/ui/shopPanel/shopScroll/shop3" );

			int upTemp = timeNode["autoTimeToTimeSec"].AsInt;
			int firstTemp = timeNode["autoTime"].AsInt;
			Transform title = autoGameTimeTemp.transform.FindChild("title");
			UILabel titleLabel = title.GetComponent<UILabel>();
			Transform comment = autoGameTimeTemp.transform.FindChild("comment");
			UILabel commentLabel = comment.GetComponent<UILabel>();
			titleLabel.text = string.Format( stringMgr.instance.getJsonToStringData("autoGameTitle"), autoTimeLvNode.AsInt + 1, upTemp );
			
			string balTemp = ( firstTemp + ( upTemp * autoTimeLvNode.AsInt ) ).ToString();
			
			commentLabel.text = stringMgr.instance.getJsonToStringData("autoGameComment") + balTemp + stringMgr.instance.getJsonToStringData("sec");

			fileMgr.instance.fileSave();
		}
	}

	/// <summary>
	/// Starts the free fixed-charge period. It stores the end time as now + day × dayTime24Hour,
	/// stores a reward code, pays nowCash at once, closes the popup and saves.
	/// </summary>
	public void freeFixedChargeBtn()
	{
		string path = "/DB/playData/fixedCharge/free";

		JSONNode fixedChargeFreeInfo = CDTables.instance.GetData( path.Substring(4) );

		int time = LOCAL_SECOND + ( globalGameData.dayTime24Hour * fixedChargeFreeInfo["day"].AsInt );
		
		CDTables.rootJson["tables"]["user"]["history"]["freeFixedChargeDayTime"].AsInt = time;

		// Example: day 7 gives a time difference of 7 × dayTime24Hour, so (7 × dayTime24Hour − 1)
		// / dayTime24Hour is 6, and the stored code is 6 × 10 + 1 = 61. day 0 gives −1 /
		// dayTime24Hour, which truncates to 0, so the code is 1.
		int value = ( ( time - LOCAL_SECOND - 1 ) / globalGameData.dayTime24Hour );

		CDTables.rootJson["tables"]["user"]["history"]["freeFixedChargeReward"].AsInt = ( value * 10 ) + 1;

		int cash = fixedChargeFreeInfo["nowCash"].AsInt;
		
		payRise( globalGameData.payType.cash, cash, string.Empty, true );

		string popupName = "fixedChargePopup";

		GameObject successModal = GameObject.Find( popupName );
		
		Destroy( successModal );
		
		fileMgr.instance.fileSave();
	}

	public void cashIAPBtn1()
	{
		// Each purchase button follows the same order: loading is shown first, then the product id
		// and its grant callback go to IAPMgr. The matching callback turns loading off.
		networkLoading( true );
		IAPMgr.instance.clickBuyIAP( "cash1", iapCashReward1 );
	}
	public void cashIAPBtn2()
	{
		networkLoading( true );
		IAPMgr.instance.clickBuyIAP( "cash2", iapCashReward2 );
	}
	public void cashIAPBtn3()
	{
		networkLoading( true );
		IAPMgr.instance.clickBuyIAP( "cash3", iapCashReward3 );
	}
	public void cashIAPBtn4()
	{
		networkLoading( true );
		IAPMgr.instance.clickBuyIAP( "cash4", iapCashReward4 );
	}

	public void IAPgameSpeedBtn()
	{
		networkLoading( true );
		IAPMgr.instance.clickBuyIAP( "gameSpeedUp", iapGamespeedUp );
	}

	public void IAPgameSpeedExtendBtn()
	{
		networkLoading( true );
		IAPMgr.instance.clickBuyIAP( "gameSUpExtend", iapGamespeedUpExtend );
	}

	public void IAPcfRewardBtn()
	{
		networkLoading( true );
		IAPMgr.instance.clickBuyIAP( "cfRewardUp", iapCfBuf );
	}

	public void IAPcharacterPackage1Btn()
	{
		networkLoading( true );
		IAPMgr.instance.clickBuyIAP( "characterPackage1", iapCharacterPackage1 );
	}
    public void IAPcharacterPackage2Btn()
    {
		networkLoading( true );
		IAPMgr.instance.clickBuyIAP( "characterPackage2", iapCharacterPackage2 );
    }
    public void IAPcharacterPackage3Btn()
    {
		networkLoading( true );
		IAPMgr.instance.clickBuyIAP( "characterPackage3", iapCharacterPackage3 );
    }
    public void IAPindieBookBtn()
    {
		networkLoading( true );
		IAPMgr.instance.clickBuyIAP( "indieBook", iapIndieBook );
    }
    public void IAPdriftingBookBtn()
    {
		networkLoading( true );
		IAPMgr.instance.clickBuyIAP( "driftingBook", iapDriftingBook );
    }
    public void IAPfixedChargeBtn()
    {
		networkLoading( true );
		IAPMgr.instance.clickBuyIAP( "fixedCharge", iapFixedCharge );
    }

	// 구매 결과 처리부.
	// cash 금액 상점 지급
	public void iapCashReward1( bool success )
	{
		// Every purchase callback first undoes the networkLoading(true) set by its button and
		// unpauses, whatever the outcome, and only then checks success.
		networkLoading( false );
		pauseUnity(false);
		if( !success )
		{
			systemMessage( stringMgr.instance.getJsonToStringData("iapFail"), 1f );
			return;
		}

		payRise( globalGameData.payType.cash, 60, string.Empty, false );

		// The enum member's integer value is added to the running purchase total.
		iapTotalPrice( globalGameData.iapKrPrice.gameSpeedUp );
	}

	// cash 금액 상점 지급
	public void iapCashReward2( bool success )
	{
		networkLoading( false );
		pauseUnity(false);

		if( !success )
		{
			systemMessage( stringMgr.instance.getJsonToStringData("iapFail"), 1f );
			return;
		}

		payRise( globalGameData.payType.cash, 150, string.Empty, false );

		iapTotalPrice( globalGameData.iapKrPrice.characterPackage1 );
	}

	public void iapCashReward3( bool success )
	{
		networkLoading( false );
		pauseUnity(false);

		if( !success )
		{
			systemMessage( stringMgr.instance.getJsonToStringData("iapFail"), 1f );
			return;
		}

		payRise( globalGameData.payType.cash, 600, string.Empty, false );

		iapTotalPrice( globalGameData.iapKrPrice.characterPackage2 );
	}					

	public void iapCashReward4( bool success )
	{
		networkLoading( false );
		pauseUnity(false);
		if( !success )
		{
			systemMessage( stringMgr.instance.getJsonToStringData("iapFail"), 1f );
			return;
		}
		payRise( globalGameData.payType.cash, 2200, string.Empty, false );

		iapTotalPrice( globalGameData.iapKrPrice.characterPackage3 );
	}

    public void iapGamespeedUp( bool success )
    {
		networkLoading(false);
		pauseUnity(false);

		if( !success )
		{
			systemMessage( stringMgr.instance.getJsonToStringData("iapFail"), 1f );
			return;
		}
		
        // iapSpeedGameStart gets 0 here; the extend purchase passes a week instead.
        iapSpeedGameStart( 0 );

        iapTotalPrice( globalGameData.iapKrPrice.gameSpeedUp );
    }

	public void iapGamespeedUpExtend( bool success )
    {
		networkLoading(false);
		pauseUnity(false);
		if( !success )
		{
			systemMessage( stringMgr.instance.getJsonToStringData("iapFail"), 1f );
			return;
		}
		
        // 7 × 24 × 60 × 60 = 604800, which is one week in seconds.
        iapSpeedGameStart(7 * 24 * 60 * 60 );

        iapTotalPrice( globalGameData.iapKrPrice.gameSpeedUpExtend );
    }

	public void iapCfBuf( bool success )
	{
		networkLoading( false );
		pauseUnity(false);
		if( !success )
		{
			systemMessage( stringMgr.instance.getJsonToStringData("iapFail"), 1f );
			return;
		}

		// cfBoostCountUp repeats these same steps after adding globalGameData.cfBoostCount, so the
		// buff value, reward reset and text refresh each run twice.
		gameCfBuf = globalGameData.cfBufValue;

		connectRewardInit();

		cfBoostCountUp(globalGameData.cfBoostCount);

		cfBoostCountTextUpdate();

		iapTotalPrice( globalGameData.iapKrPrice.gameSpeedUp );
	}

	public void iapCharacterPackage1( bool success )
	{
		networkLoading( false );
		pauseUnity(false);
		if( !success )
		{
			systemMessage( stringMgr.instance.getJsonToStringData("iapFail"), 1f );
			return;
		}

		// One-time package. If the flag is already 1, the method returns without paying and
		// without adding to the price total. The flag is set only after every grant, and
		// iapInitialize runs afterward.
		if( CDTables.rootJson["tables"]["user"]["iapBuy"]["package1"].AsInt == 1 )
		{
			return;
		}
		payRise( globalGameData.payType.cash, 100, string.Empty, false );
		payRise( globalGameData.payType.mapae, 2000, string.Empty, false );
		payRise( globalGameData.payType.mileage, 30, string.Empty, false );

		relicAdd( 31 );

		string fellowName = "boss17";

		// If the fellow is already at max upgrade, iapTakeFellow pays cash instead of adding it.
		iapTakeFellow( fellowName );

		iapTotalPrice( globalGameData.iapKrPrice.characterPackage1 );

		CDTables.rootJson["tables"]["user"]["iapBuy"]["package1"].AsInt = 1;
		iapInitialize();
	}

	public void iapCharacterPackage2( bool success )
	{
		networkLoading( false );
		pauseUnity(false);

		if( !success )
		{
			systemMessage( stringMgr.instance.getJsonToStringData("iapFail"), 1f );
			return;
		}

		if( CDTables.rootJson["tables"]["user"]["iapBuy"]["package2"].AsInt == 1 )
		{
			return;
		}
		payRise( globalGameData.payType.cash, 300, string.Empty, false );
		payRise( globalGameData.payType.mapae, 5000, string.Empty, false );
		payRise( globalGameData.payType.mileage, 100, string.Empty, false );

		string fellowName = "boss1";
		iapTakeFellow( fellowName );

		relicAdd( 9 );
		iapTotalPrice( globalGameData.iapKrPrice.characterPackage2 );

		CDTables.rootJson["tables"]["user"]["iapBuy"]["package2"].AsInt = 1;
		iapInitialize();
	}

	public void iapCharacterPackage3( bool success )
	{
		networkLoading( false );
		pauseUnity(false);

		if( !success )
		{
			systemMessage( stringMgr.instance.getJsonToStringData("iapFail"), 1f );
			return;
		}

		if( CDTables.rootJson["tables"]["user"]["iapBuy"]["package3"].AsInt == 1 )
		{
			return;
		}
		payRise( globalGameData.payType.cash, 1000, string.Empty, false );

		payRise( globalGameData.payType.mileage, 300, string.Empty, false );

		// The four fellows are granted separately, so each one that is already maxed pays its own
		// 300 cash.
		string fellowName = "boss34";

		iapTakeFellow( fellowName );

		fellowName = "boss35";

		iapTakeFellow( fellowName );

		fellowName = "boss36";

		iapTakeFellow( fellowName );

		fellowName = "boss37";

		iapTakeFellow( fellowName );
		iapTotalPrice( globalGameData.iapKrPrice.characterPackage3 );


		CDTables.rootJson["tables"]["user"]["iapBuy"]["package3"].AsInt = 1;
		iapInitialize();
	}

	public void iapIndieBook( bool success )
	{
		networkLoading( false );
		pauseUnity(false);
		if( !success )
		{
			systemMessage( stringMgr.instance.getJsonToStringData("iapFail"), 1f );
			return;
		}

		if( CDTables.rootJson["tables"]["user"]["iapBuy"]["indieBook"].AsInt == 1 )
		{
			return;
		}
		// string.Format with no arguments returns the string unchanged. Any open dungeon popup is
		// destroyed before the one-time flag is set.
		string popupName = string.Format("openDungeonPopup" );
		GameObject popTemp = GameObject.Find( popupName );
		Destroy( popTemp );

		CDTables.rootJson["tables"]["user"]["iapBuy"]["indieBook"].AsInt = 1;

		// The flag is already 1 when packageDungeonOpenComplete runs.
		packageDungeonOpenComplete( "indieDungeon" );
		payRise( globalGameData.payType.cash, 300, string.Empty, false );
		payRise( globalGameData.payType.mileage, 300, string.Empty, false );
		iapTotalPrice( globalGameData.iapKrPrice.characterPackage2 );
	}

	public void iapDriftingBook( bool success )
	{
		networkLoading( false );
		pauseUnity(false);
		if( !success )
		{
			systemMessage( stringMgr.instance.getJsonToStringData("iapFail"), 1f );
			return;
		}

		if( CDTables.rootJson["tables"]["user"]["iapBuy"]["driftingBook"].AsInt == 1 )
		{
			return;
		}

		string popupName = string.Format("openDungeonPopup" );
		GameObject popTemp = GameObject.Find( popupName );
		Destroy( popTemp );

		CDTables.rootJson["tables"]["user"]["iapBuy"]["driftingBook"].AsInt = 1;

		packageDungeonOpenComplete( "driftingDungeon" );
		payRise( globalGameData.payType.cash, 300, string.Empty, false );
		payRise( globalGameData.payType.mileage, 300, string.Empty, false );
		iapTotalPrice( globalGameData.iapKrPrice.characterPackage2 );
	}

	public void iapFixedCharge( bool success )
	{
		networkLoading( false );
		pauseUnity(false);
		if( !success )
		{
			systemMessage( stringMgr.instance.getJsonToStringData("iapFail"), 1f );
			return;
		}

		// Same steps as freeFixedChargeBtn but with the iap config node and the iap history keys.
		// There is no fileSave here; iapTotalPrice sends user data instead.
		string path = "/DB/playData/fixedCharge/iap";

		JSONNode fixedChargeFreeInfo = CDTables.instance.GetData( path.Substring(4) );

		int time = LOCAL_SECOND + ( globalGameData.dayTime24Hour * fixedChargeFreeInfo["day"].AsInt );
		CDTables.rootJson["tables"]["user"]["history"]["iapFixedChargeDayTime"].AsInt = time;
		
		int value = ( ( time - LOCAL_SECOND - 1 ) / globalGameData.dayTime24Hour );
		
		CDTables.rootJson["tables"]["user"]["history"]["iapFixedChargeReward"].AsInt = ( value * 10 ) + 1;

		int cash = fixedChargeFreeInfo["nowCash"].AsInt;
		
		payRise( globalGameData.payType.cash, cash, string.Empty, true );
		
		string popupName = "fixedChargePopup";
		
		GameObject successModal = GameObject.Find( popupName );
		
		Destroy( successModal );

		iapTotalPrice( globalGameData.iapKrPrice.fixedCharge );
	}						

	/// <summary>
	/// Adds the enum's integer value to the saved iapTotalPrice, then sends user data with false as
	/// the argument.
	/// </summary>
	void iapTotalPrice( globalGameData.iapKrPrice price )
	{
		int value = CDTables.rootJson["tables"]["user"]["iapTotalPrice"].AsInt;
		CDTables.rootJson["tables"]["user"]["iapTotalPrice"].AsInt = value + (int)price;

		CDnetworkMgr.instance.requsetSetUserData( false );
	}

	public void getIapData( string iapName, out string price, out string title )
	{
		// mData is used without a null check, so iapName must be a product IAPMgr knows.
		ProductMetadata mData = IAPMgr.instance.getIAPProductMetadata( iapName );
		
		// The displayed price is globalGameData.payStr placed in front of the store's localized
		// price string.
		price = globalGameData.payStr;
		price += mData.localizedPriceString;
		title = mData.localizedTitle;
	}

	public void hiddenBtnClick()
	{
		// Random.Range with int arguments excludes the maximum, so pay is 1 to 6 and count is 1 or
		// 2.
		int pay = Random.Range( 1,7 );
		int count = Random.Range( 1,  3);

		payRise( (globalGameData.payType)pay, count, string.Empty, false );

		int posX = 10;
		int posY = 0;
		
		Vector3 pos = new Vector3(posX,posY,0.0f);

		getUpAni( pay, count.ToString(), pos );
	}
}


public class gameObjectSetMgr : MonoBehaviour
{
	/// <summary>
	/// Lazy singleton. Reading instance before one exists creates a new GameObject carrying the
	/// component. Awake also sets _instance, so a component placed in the scene becomes the
	/// instance, and Start keeps the object alive across scene loads through DMScene.
	/// </summary>
	static gameObjectSetMgr _instance = null;
	
	public static gameObjectSetMgr instance
	{
		get
		{
			if( _instance == null )
			{
				_instance = new GameObject("gameObjectSetMgr", typeof (gameObjectSetMgr)).GetComponent<gameObjectSetMgr>();
			}
			return _instance;
		}
	}
	
	void Awake()
	{
		_instance = this;
	}
	
	void Start()
	{
		DMScene.DontDestroyOnScene(gameObject);
	}

	/// <summary>
	/// A null transform or one without a UILabel is ignored.
	/// </summary>
	public void setGameObjectLabel( Transform tr, string text )
	{
		if( tr != null )
		{
			UILabel labelTemp = tr.GetComponent<UILabel>();
				
			if( labelTemp )
			{
				labelTemp.text = text;
			}
		}
	}

	/// <summary>
	/// A null transform or one without a UISprite is ignored.
	/// </summary>
	public void setGameObjectSprite( Transform tr, string spriteName )
	{
		if( tr != null )
		{
			UISprite spriteTemp = tr.GetComponent<UISprite>();
			
			if( spriteTemp )
			{
				spriteTemp.spriteName = spriteName;
			}
		}
	}



}
