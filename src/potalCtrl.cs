using UnityEngine;

/// <summary>
/// The portal part of the gargoyle prefab: when the enemy's portal stands on the field it starts
/// the stage's warning timer, whose gargoyle attacks it leads (gameMgr.startWarningTime).
/// </summary>
public class potalCtrl : MonoBehaviour {

	void Start()
	{
		if(GetComponent<characterCtrl>()._cType == characterCtrl.ECHARACTERTYPE.enemyPotal)
		{
			gameMgr.instance.startWarningTimeGo();
		}
	}
}
