using UnityEngine;
using DMSimpleJSON;

/// <summary>
/// Marks achievements complete. Each kind (touch, level, page) has a table list
/// achievementInfo/&lt;kind&gt; of { value } and the user's list tables/user/achievement/&lt;kind&gt; of
/// { complete, reward } at the same index; an entry is complete once its value is reached. The
/// reward is claimed elsewhere; the new-achievement icon shows unclaimed completions.
/// </summary>
public class achievementMgr : MonoBehaviour {
	private static achievementMgr _instance = null;
	public static achievementMgr instance
	{
		get
		{
			if (_instance == null)
				_instance = new GameObject("achievementMgr", typeof(achievementMgr)).GetComponent<achievementMgr>();
			return _instance;
		}
	}

	/// <summary>Number of touch achievements.</summary>
	public int touchCount;

	void Awake()
	{
		_instance = this;
		JSONNode touch = CDTables.instance.GetData("achievementInfo/touch");
		touchCount = touch == null ? 0 : touch.Count;
	}

	public void levelAchievmentCheck(int level)
	{
		check("level", level);
	}

	public void pageAchievmentCheck(int page)
	{
		check("page", page);
	}

	public void touchAchievmentCheck(int touchCount)
	{
		check("touch", touchCount);
	}

	/// <summary>
	/// Re-runs the three checks from the user's data, e.g. after an account link brought it in.
	/// </summary>
	public void completeCheck()
	{
		JSONNode user = CDTables.instance.GetData("tables/user");
		levelAchievmentCheck(user["player"]["lv"].AsInt);
		pageAchievmentCheck(user["bestStage"].AsInt);
		touchAchievmentCheck(user["achievementTotalTouchCount"].AsInt);
	}

	void check(string kind, int value)
	{
		JSONArray table = CDTables.instance.GetData("achievementInfo/" + kind) as JSONArray;
		JSONArray user = CDTables.instance.GetData("tables/user/achievement/" + kind) as JSONArray;
		if (table == null || user == null)
			return;

		bool newComplete = false;
		for (int i = 0; i < table.Count && i < user.Count; i++)
		{
			if (table[i]["value"].AsInt <= value && user[i]["complete"].AsBool == false)
			{
				user[i]["complete"].AsBool = true;
				newComplete = true;
			}
		}
		// The icon lives in the game scene; the title scene's account link only records.
		if (newComplete && gameMgr.instance != null)
			gameMgr.instance.achievementBtnNewImgCheck();
	}
}
