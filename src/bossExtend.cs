using UnityEngine;
using System.Collections;

/// <summary>
/// The saint part of a boss prefab: its characterCtrl, and for a timed summon the countdown
/// after which it leaves the field, which counts as its death (the summoned saint then saves
/// zero HP and its buff ends).
/// </summary>
public class bossExtend : MonoBehaviour {

	public characterCtrl _characterCtrl;

	void Awake()
	{
		if(_characterCtrl == null)
		{
			_characterCtrl = GetComponent<characterCtrl>();
		}
	}

	/// <summary>
	/// remainTime game seconds are left of a summon lasting summonTime; the remaining time is
	/// capped at summonTime.
	/// </summary>
	public void summonSet(int remainTime, int summonTime)
	{
		StopCoroutine("summonCountDown");
		StartCoroutine("summonCountDown", Mathf.Min(remainTime, summonTime));
	}

	IEnumerator summonCountDown(int remainTime)
	{
		// One tick a game second, as the skill cooldowns count.
		while(remainTime > 0)
		{
			yield return new WaitForSeconds(1f / gameMgr.instance.gameSpeed);
			remainTime--;
		}
		_characterCtrl._hp = new numUnitAlphabet("0");
	}
}
