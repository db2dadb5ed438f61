/*
 * Classifies its character as player side or enemy side, then reports colliders of the opposing
 * side to characterCtrl.addTarget when they enter its trigger. An enemy-side character touched by
 * a collider tagged SKILLCOLLIDER adds itself to gameMgr's playerSkillColliderPool. The side is
 * worked out again on every contact, so a changed _cType takes effect on the next trigger.
 */
using UnityEngine;

public class enemyCtrl : MonoBehaviour
{
	public	characterCtrl				_characterCtrl;
	private	bool						bPlayerType;

	public enemyCtrl()
	{
	}

	//---------------------------------------------------------------
	void OnDestroy()
	{
		_characterCtrl = null;
	}
	
	void Awake()
	{
		_characterCtrl = GetComponent<characterCtrl>();
		characterType();
	}
	
	public void characterType()
	{
		// Any type not listed leaves bPlayerType as it was, which is false before the first match.
		switch (_characterCtrl._cType)
		{
		case characterCtrl.ECHARACTERTYPE.player:
		case characterCtrl.ECHARACTERTYPE.fellow:
		case characterCtrl.ECHARACTERTYPE.playerPotal:
			bPlayerType = true;
			break;
		case characterCtrl.ECHARACTERTYPE.boss:
		case characterCtrl.ECHARACTERTYPE.enemy:
		case characterCtrl.ECHARACTERTYPE.enemyPotal:
			bPlayerType = false;
			break;
		}
	}
	
	private bool tagType(string tagName)
	{
		if (bPlayerType)
		{
			if (tagName.Equals("ENEMY") || tagName.Equals("ENEMYPOTAL"))
			return true;
		}
		else
		{
			if (tagName.Equals("PLAYER") || tagName.Equals("PLAYERPOTAL"))
			return true;
		}
		
		return false;
	}
	
	void OnTriggerEnter2D(Collider2D coll)
	{
		characterType();
		
		if (tagType(coll.tag))
		{
			_characterCtrl.addTarget(coll.gameObject);
		}
		
		if (bPlayerType == false && coll.gameObject.CompareTag("SKILLCOLLIDER"))
		{
			 gameMgr.instance.playerSkillColliderPool.Add(this.gameObject);
		} 
	}
}
