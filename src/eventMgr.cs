/*
 * Holds the player's event progress, which lives in the shared CDTables JSON under
 * tables/user/eventInfo, and mirrors its eventStep number in currentEventStep. Awake loads the
 * step. setEventStep and eventStepUp write it back and turn on gameMgr's event icon.
 * eventStep1CompleteCheck compares a reported progress value against per-mission thresholds in
 * eventInfo/eventStepInfo0 and marks the missions that were reached in the user's eventStep0 state
 * arrays. All changes are written straight into the JSON nodes returned by CDTables.
 */
using UnityEngine;

public class eventMgr : MonoBehaviour {
	private static eventMgr _instance = null;
	/// <summary>
	/// The first read creates a GameObject named eventMgr carrying this component. Awake runs
	/// during that creation, so the returned instance has already set _instance and loaded the
	/// step.
	/// </summary>
	public  static eventMgr	instance
	{
		get
		{
			if (_instance == null)
				_instance = new GameObject("eventMgr", typeof(eventMgr)).GetComponent<eventMgr>();
			
			return _instance;
		}
	}
	
	public int levelCount;

	/// <summary>
	/// These numbers are what eventStep holds in the JSON. eventStep2 is 3, eventStep3 is 2, and no
	/// member has the value 1.
	/// </summary>
	public enum EEVENTSTEP
	{
		eventStep1 = 0,
		eventStep2 = 3,
		eventStep3 = 2,
		eventStep4 = 4,
		endEvent = 5,
	}

	/// <summary>
	/// Per-mission states in the user arrays. The checks below move only wait or gift to gift and
	/// never overwrite complete.
	/// </summary>
	public enum EEVENTSTATE
	{
		wait = 0,
		gift = 1,
		complete = 2,
	}

	/// <summary>
	/// Each kind selects the JSON key of the same name in both the threshold table and the user
	/// data.
	/// </summary>
	public enum EEVENTSTEP1_TYPE
	{
		stage = 0,
		level = 1,
		stoneDungeon = 2,
		former = 3,
		fellowUpgrade = 4,
		saintLevel = 5,
		fellowTakeGrade = 6,
		relic = 7,
		cfView = 8,
	}
	public EEVENTSTEP currentEventStep;

	public int eventStep1Day;
	public int eventStep1remainSec;

	//---------------------------------------------------------------
		
	void Awake()
	{
		// This claims the singleton slot first, so an instance built through the getter is the one
		// the getter returns.
		_instance = this;

		string tempString = "/DB/tables/user/eventInfo";
		// Substring(4) drops the leading /DB/, so the key passed is tables/user/eventInfo.
		DMSimpleJSON.JSONNode infoJson = CDTables.instance.GetData (tempString.Substring (4));

		int eventStepNum = infoJson["eventStep"].AsInt;
		// A stored step of 1 is raised to 2 and written back, so the node does not keep 1 after
		// loading. The value 2 is eventStep3.
		if(eventStepNum == 1) {
			eventStepNum = 2;
			infoJson["eventStep"].AsInt = eventStepNum;
		}
		currentEventStep = (EEVENTSTEP)eventStepNum;
	}

	// Use this for initialization
	void Start () {
		DMScene.DontDestroyOnScene (gameObject);
	}

	/// <summary>
	/// The value is stored as given, with no remapping. Unlike eventStepUp, a step of 1 is kept,
	/// and the cast accepts numbers that have no enum member.
	/// </summary>
	public void setEventStep(int step){
		string tempString = "/DB/tables/user/eventInfo";
		DMSimpleJSON.JSONNode infoJson = CDTables.instance.GetData (tempString.Substring (4));
		infoJson ["eventStep"].AsInt = step;
		currentEventStep = (EEVENTSTEP)step;
		gameMgr.instance.eventNewIcon.SetActive (true);
	}

	/// <summary>
	/// This advances from the stored value, not from currentEventStep. For example, 0 becomes 1 and
	/// is then bumped to 2, 2 becomes 3, and 5 becomes 6, since there is no upper bound.
	/// </summary>
	public void eventStepUp(){
		string tempString = "/DB/tables/user/eventInfo";
		DMSimpleJSON.JSONNode infoJson = CDTables.instance.GetData (tempString.Substring (4));
		int eventStepNum = infoJson["eventStep"].AsInt;
		eventStepNum++;
		if(eventStepNum == 1) {
			eventStepNum = 2;
		}
		infoJson["eventStep"].AsInt = eventStepNum;
		currentEventStep = (EEVENTSTEP)eventStepNum;
		gameMgr.instance.eventNewIcon.SetActive (true);
	}

	public void eventStep2CompleteCheck(){
	}

	/// <summary>
	/// For threshold kinds, every mission i whose table value is at most value, and whose state is
	/// below complete, is set to gift. For example, thresholds 10, 20, 30 with states wait,
	/// complete, wait and value 25 end as gift, complete, wait. fellowUpgrade ignores value and
	/// instead marks only the mission at index step, and only when bComplete is true.
	/// </summary>
	public void eventStep1CompleteCheck(EEVENTSTEP1_TYPE type, int value, int step = 0, bool bComplete = false)
	{
		string tempString = "/DB/eventInfo/eventStepInfo0";
		// The keys resolve to eventInfo/eventStepInfo0 for the thresholds and
		// tables/user/eventInfo/eventStep0 for the user's per-kind step and state data.
		DMSimpleJSON.JSONNode eventStep0InfoJson = CDTables.instance.GetData (tempString.Substring (4));
		tempString = "/DB/tables/user/eventInfo/eventStep0"; 
		DMSimpleJSON.JSONNode eventStepUser0InfoJson = CDTables.instance.GetData (tempString.Substring (4));

		DMSimpleJSON.JSONNode stageArray = eventStep0InfoJson["stage"];
		DMSimpleJSON.JSONNode levelArray = eventStep0InfoJson["level"];
		DMSimpleJSON.JSONNode stoneDungeonArray = eventStep0InfoJson["stoneDungeon"];
		DMSimpleJSON.JSONNode formerArray = eventStep0InfoJson["former"];
		DMSimpleJSON.JSONNode fellowUpgradeArray = eventStep0InfoJson["fellowUpgrade"];
		DMSimpleJSON.JSONNode saintLevelArray = eventStep0InfoJson["saintLevel"];
		DMSimpleJSON.JSONNode fellowTakeGradeArray = eventStep0InfoJson["fellowTakeGrade"];
		DMSimpleJSON.JSONNode relicArray = eventStep0InfoJson["relic"];
		DMSimpleJSON.JSONNode cfViewArray = eventStep0InfoJson["cfView"];

		DMSimpleJSON.JSONArray stageJsonArray = stageArray.AsArray; 
		DMSimpleJSON.JSONArray levelJsonArray = levelArray.AsArray; 
		DMSimpleJSON.JSONArray stoneDungeonJsonArray = stoneDungeonArray.AsArray; 
		DMSimpleJSON.JSONArray formerJsonArray = formerArray.AsArray; 
		DMSimpleJSON.JSONArray fellowUpgradeJsonArray = fellowUpgradeArray.AsArray; 
		DMSimpleJSON.JSONArray saintLevelJsonArray = saintLevelArray.AsArray; 
		DMSimpleJSON.JSONArray fellowTakeGradeJsonArray = fellowTakeGradeArray.AsArray; 
		DMSimpleJSON.JSONArray relicJsonArray = relicArray.AsArray; 
		DMSimpleJSON.JSONArray cfViewJsonArray = cfViewArray.AsArray; 

		// Loop bounds come from the threshold tables, and the same index i is used on the user
		// state array, so the two arrays are expected to line up one to one.
		int stageCount = stageArray.Count;
		int levelCount = levelArray.Count;
		int stoneDungeonCount = stoneDungeonArray.Count;
		int formerCount = formerArray.Count;
		int fellowUpgradeCount = fellowUpgradeArray.Count;
		int saintLevelCount = saintLevelArray.Count;
		int fellowTakeGradeCount = fellowTakeGradeArray.Count;
		int relicCount = relicArray.Count;
		int cfViewCount = cfViewArray.Count;

		DMSimpleJSON.JSONArray eventStep0UserInfoJson = null;
		int eventStep = 0;
		int itemNum = 0;

		switch(type) {
		case EEVENTSTEP1_TYPE.stage:
			eventStep = eventStepUser0InfoJson ["stage"] ["step"].AsInt;
			eventStep0UserInfoJson = eventStepUser0InfoJson["stage"]["state"].AsArray; 

			for(int i = 0; i < stageCount; i++){
				itemNum = stageJsonArray[i]["value"].AsInt;
				if(itemNum <= value 
					&& eventStep0UserInfoJson[i].AsInt < (int)EEVENTSTATE.complete) 
				{
					eventStep0UserInfoJson[i].AsInt = (int)EEVENTSTATE.gift;
				}
			}

			break;

		case EEVENTSTEP1_TYPE.level:
			eventStep = eventStepUser0InfoJson ["level"] ["step"].AsInt;
			eventStep0UserInfoJson = eventStepUser0InfoJson["level"]["state"].AsArray; 

			for(int i = 0; i < levelCount; i++){
				itemNum = levelJsonArray[i]["value"].AsInt;
				if(itemNum <= value 
					&& eventStep0UserInfoJson[i].AsInt < (int)EEVENTSTATE.complete) 
				{
					eventStep0UserInfoJson[i].AsInt = (int)EEVENTSTATE.gift;
				}
			}


			break;

		case EEVENTSTEP1_TYPE.stoneDungeon:
			eventStep = eventStepUser0InfoJson ["stoneDungeon"] ["step"].AsInt;
			eventStep0UserInfoJson = eventStepUser0InfoJson["stoneDungeon"]["state"].AsArray; 

			for(int i = 0; i < stoneDungeonCount; i++){
				itemNum = stoneDungeonJsonArray[i]["value"].AsInt;
				if(itemNum <= value 
					&& eventStep0UserInfoJson[i].AsInt < (int)EEVENTSTATE.complete) 
				{
					eventStep0UserInfoJson[i].AsInt = (int)EEVENTSTATE.gift;
				}
			}

			break;

		case EEVENTSTEP1_TYPE.former:
			eventStep = eventStepUser0InfoJson ["former"] ["step"].AsInt;
			eventStep0UserInfoJson = eventStepUser0InfoJson["former"]["state"].AsArray; 

			for(int i = 0; i < formerCount; i++){
				itemNum = formerJsonArray[i]["value"].AsInt;
				if(itemNum <= value 
					&& eventStep0UserInfoJson[i].AsInt < (int)EEVENTSTATE.complete) 
				{
					eventStep0UserInfoJson[i].AsInt = (int)EEVENTSTATE.gift;
				}
			}
			break;

		case EEVENTSTEP1_TYPE.fellowUpgrade:
			eventStep = eventStepUser0InfoJson ["fellowUpgrade"] ["step"].AsInt;
			eventStep0UserInfoJson = eventStepUser0InfoJson["fellowUpgrade"]["state"].AsArray; 

			// step indexes the state array directly, so this kind marks at most one mission per
			// call.
			if(bComplete && eventStep0UserInfoJson[step].AsInt < (int)EEVENTSTATE.complete) {
				eventStep0UserInfoJson[step].AsInt = (int)EEVENTSTATE.gift;
			}
			break;

		case EEVENTSTEP1_TYPE.saintLevel:
			eventStep = eventStepUser0InfoJson ["saintLevel"] ["step"].AsInt;
			eventStep0UserInfoJson = eventStepUser0InfoJson["saintLevel"]["state"].AsArray; 

			for(int i = 0; i < saintLevelCount; i++){
				itemNum = saintLevelJsonArray[i]["value"].AsInt;
				// The comparison allows slack: (itemNum-1) <= value+1 is the same as itemNum <=
				// value+2. With value 3, a threshold of 5 is marked (4 <= 4) but a threshold of 6
				// is not.
				if((itemNum-1) <= value+1 
					&& eventStep0UserInfoJson[i].AsInt < (int)EEVENTSTATE.complete) 
				{
					eventStep0UserInfoJson[i].AsInt = (int)EEVENTSTATE.gift;
				}
			}

			break;

		case EEVENTSTEP1_TYPE.fellowTakeGrade:
			eventStep = eventStepUser0InfoJson ["fellowTakeGrade"] ["step"].AsInt;
			eventStep0UserInfoJson = eventStepUser0InfoJson["fellowTakeGrade"]["state"].AsArray; 

			for(int i = 0; i < fellowTakeGradeCount; i++){
				itemNum = fellowTakeGradeJsonArray[i]["value"].AsInt;
				if(itemNum <= value 
					&& eventStep0UserInfoJson[i].AsInt < (int)EEVENTSTATE.complete) 
				{
					eventStep0UserInfoJson[i].AsInt = (int)EEVENTSTATE.gift;
				}
			}
			break;

		case EEVENTSTEP1_TYPE.relic:
			eventStep = eventStepUser0InfoJson ["relic"] ["step"].AsInt;
			eventStep0UserInfoJson = eventStepUser0InfoJson["relic"]["state"].AsArray; 

			for(int i = 0; i < relicCount; i++){
				itemNum = relicJsonArray[i]["value"].AsInt;
				if(itemNum <= value 
					&& eventStep0UserInfoJson[i].AsInt < (int)EEVENTSTATE.complete) 
				{
					eventStep0UserInfoJson[i].AsInt = (int)EEVENTSTATE.gift;
				}
			}
			break;

		case EEVENTSTEP1_TYPE.cfView:
			eventStep = eventStepUser0InfoJson ["cfView"] ["step"].AsInt;
			eventStep0UserInfoJson = eventStepUser0InfoJson["cfView"]["state"].AsArray; 

			for(int i = 0; i < cfViewCount; i++){
				itemNum = cfViewJsonArray[i]["value"].AsInt;
				if(itemNum <= value 
					&& eventStep0UserInfoJson[i].AsInt < (int)EEVENTSTATE.complete) 
				{
					eventStep0UserInfoJson[i].AsInt = (int)EEVENTSTATE.gift;
				}
			}
			break;


		}
	}

}
