/*
 * Drives the player hero's stats, costume, fever effect and special skills, writing results into
 * the linked characterCtrl and the shared gameMgr. Start finds the animationMgr, layers the fever
 * effect above the hero, sets the fever state, and applies the costume, which refreshes damage and
 * armor, before refreshing critical, deadly and evasion. Each skill button starts
 * specialSkillEffectAniStart, which raises gameMgr's skill locks, starts skillEndTime to clear
 * them, and then damages every monster in the skill collider pool. Colliders tagged ENEMY or
 * ENEMYPOTAL are added as targets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DMSimpleJSON;
using Spine.Unity;
using Spine;

public class playerCtrl : MonoBehaviour {

	/// <summary>
	/// Found on the same object in Start. The skill coroutine stops at once if it is null.
	/// </summary>
	animationMgr _aniMgr;
	public characterCtrl _characterCtrl;
	public SkeletonAnimation _fever_efc;
	/// <summary>
	/// Set by levelUpEffect. LateUpdate moves it to the hero's position each frame.
	/// </summary>
	GameObject _levelUpEffect = null;
	//---------------------------------------------------
	//Public Functions

	void OnDestroy()
	{
		_characterCtrl = null;
		_aniMgr = null;
		_fever_efc = null;
		// Clears the skill lock, background and silence locks so a skill cut short by destroy does
		// not stay shown.
		gameMgr.instance.isSkillStart = false;
		gameMgr.instance.specialSkillBg.SetActive(false);
		gameMgr.instance.skillSilinceLock.SetActive(false);
		gameMgr.instance.skillSilinceLock_width.SetActive(false);
	}

	void Start () 
	{
		_aniMgr = this.GetComponent<animationMgr>();

		Renderer renderer = _characterCtrl.GetComponent<Renderer>();

		if(_fever_efc != null)
		{
			Renderer feverEfc = _fever_efc.GetComponent<Renderer>();
			// Sorts the fever effect one step above the hero so it draws on top.
			feverEfc.sortingOrder = renderer.sortingOrder + 1;
		}


		// At start, fever shows only when feverValue is above zero, and then plays the animation
		// for the current step.
		if(globalGameData.feverValue <= 0)
		{
			setFeverActive(false);
		}else
		{
			setFeverActive(true);
			setFeverAni(globalGameData.feverCurrentStep);
		}
		
		playerCos();
		criticalUpdate();
		deadlyUpdate();
		evasionUpdate();
	}
	public void criticalUpdate()
	{
		_characterCtrl._critical = characterStateDataMgr.instance.getPlayerTotalCritical();
	}	
	
	public void deadlyUpdate()
	{
		_characterCtrl._deadly = characterStateDataMgr.instance.getPlayerTotalDeadly();
	}
	
	/// <summary>
	/// Skips while _damage is still null. Otherwise it recomputes damage and has gameMgr update the
	/// player stats.
	/// </summary>
	public void damageUpdate()
	{
		if ( _characterCtrl._damage == null )
			return;

		_characterCtrl._damage = characterStateDataMgr.instance.getPlayerTotalDamageState();
		
		gameMgr.instance.updatePlayerStat();
	}
	
	/// <summary>
	/// Keeps the HP share across a change in maximum HP. For example, 50 of 200 gives a ratio of
	/// 0.25, so a new maximum of 400 sets HP to 100. With a zero maximum the ratio stays 1 and HP
	/// is set to full.
	/// </summary>
	public void armorUpdate()
	{
		float hpRatio = 1.0f;
		if ( _characterCtrl._totalHp == null )
			return;

		if(_characterCtrl._totalHp.IsZero() == false)
		{
			hpRatio = _characterCtrl._hp / _characterCtrl._totalHp;
		}
		
		numUnitAlphabet totalArmor = characterStateDataMgr.instance.getPlayerTotalHpState();
		// A hero under the drifting buff keeps its raise over the new maximum; the buff's end gives
		// that maximum back.
		if(_characterCtrl._buff == gameMgr.ESAINTBUFF.drifting)
		{
			_characterCtrl._totalHpBeforeBuff = totalArmor;
			totalArmor = totalArmor * _characterCtrl._buffPer;
		}
		_characterCtrl._hp = totalArmor * hpRatio;
		_characterCtrl._totalHp = totalArmor;
		
		gameMgr.instance.updatePlayerStat();
	}
	
	public void evasionUpdate()
	{
		_characterCtrl._evasion = characterStateDataMgr.instance.getPlayerTotalEvasionState();
		gameMgr.instance.updatePlayerStat();
	}
	
	/// <summary>
	/// A cosIndex above zero, either passed in or read from currentDungeonCos when 0 is passed,
	/// selects that costume for both weapon and armor. Otherwise each index is the equipment level
	/// minus 1, capped by the info array size and set to 0 in a dungeon, then divided by
	/// equipMaxLevel and capped at 17. For example, weaponLv 26 with equipMaxLevel 10 gives 25/10 =
	/// 2, which is skin 3. Damage and armor are refreshed afterwards.
	/// </summary>
	public void playerCos(int cosIndex = 0)
	{
		int weaponIndex = 0;
		int armorIndex = 0; 
		
		string path = "/DB/tables/user/player";
		DMSimpleJSON.JSONNode player = CDTables.instance.GetData(path.Substring(4));
		
		path = "/DB/equip";
		DMSimpleJSON.JSONNode equip = CDTables.instance.GetData(path.Substring(4));
		if( cosIndex == 0 )
		{
			cosIndex = player["currentDungeonCos"].AsInt;
		}
		if(cosIndex > 0)
		{
			cosIndex--;
			weaponIndex = cosIndex;
			armorIndex = cosIndex;
		}else
		{
			int weaponCount = player["weaponLv"].AsInt-1;
			int armorCount = player["armorLv"].AsInt-1;

			if(equip["weaponInfo"].AsArray.Count < weaponCount)
			{
				weaponCount  = equip["weaponInfo"].AsArray.Count;
			}
			if(equip["armorInfo"].AsArray.Count < armorCount)
			{
				armorCount  = equip["armorInfo"].AsArray.Count;
			}

			if ( gameMgr.instance.isDungeon )
			{
				weaponCount = 0;
				armorCount = 0;
			}

			int equipMaxLevel = globalGameData.equipMaxLevel;
			weaponIndex = weaponCount/equipMaxLevel;
			if(weaponIndex >= 18)
			{
				weaponIndex = 17;
			}
			armorIndex = armorCount/equipMaxLevel;
			if(armorIndex >= 18)
			{
				armorIndex = 17;
			}
		}

		MadSpineAttachmentControl madSpineAttachment = this.GetComponent<MadSpineAttachmentControl>();
		madSpineAttachment.WeaponSkinIndex = weaponIndex +1;
		madSpineAttachment.ArmorSkinIndex = armorIndex +1;
		damageUpdate();
		armorUpdate();
	}

	public void setFeverAni(int step)
	{
		if(_fever_efc == null)
		{
			return;
		}
		// Step 3 gives "fever_03". Any exception from SetAnimation is caught and ignored.
		string aniName = string.Format("fever_{0:00}",step);
		try
		{
			_fever_efc.state.SetAnimation(0, aniName, true);
		}catch{}
	}
	
	public void setFeverActive(bool active)
	{
		if(_fever_efc != null)
		{
			_fever_efc.transform.gameObject.SetActive (active);
		}
	}
	
	void LateUpdate()
	{
		if(_levelUpEffect != null)
		{
			_levelUpEffect.transform.position = this.transform.position;
		}
	}
	
	public void attack()
	{
		_characterCtrl.userClickAttackStart();
	}
	
	public void levelUpEffect()
	{
		_levelUpEffect = _aniMgr.levelUpEffect(this.transform.position, 0);
	}
	
	/// <summary>
	/// The wait is scaled by gameSpeed, so 2 s at speed 2 waits 1 s. It then clears the skill flag
	/// and the overlays that specialSkillEffectAniStart raised, and refreshes the attack animation.
	/// </summary>
	IEnumerator skillEndTime(float endTime)
	{
		yield return new WaitForSeconds(endTime / gameMgr.instance.gameSpeed);
		gameMgr.instance.isSkillStart = false;
		gameMgr.instance.specialSkillBg.SetActive(false);
		gameMgr.instance.skillSilinceLock.SetActive(false);
		gameMgr.instance.skillSilinceLock_width.SetActive(false);
		_characterCtrl.attackAniRefresh ();
	}
	/// <summary>
	/// Each wait is divided by gameSpeed. The locks go on at once; after 0.6666 s come the
	/// background, sound, shake, effect and end timer; after a further 1.46 s come the walk
	/// animation and the damage. A type outside the switch leaves the stat name empty and the types
	/// none.
	/// </summary>
	IEnumerator specialSkillEffectAniStart(animationMgr.ESKILLTYPE type, string skillName = "")
	{
		if( _aniMgr == null )
		{
			yield break;
		}
		_aniMgr.setCharacterSpecialSkillAni();
		
		gameMgr.instance.isSkillStart = true;
		gameMgr.instance.skillSilinceLock.SetActive(true);
		gameMgr.instance.skillSilinceLock_width.SetActive(true);
		yield return new WaitForSeconds(0.6666f / gameMgr.instance.gameSpeed);
		gameMgr.instance.specialSkillBg.SetActive(true);
		soundMgr.instance.PlaySound("heroSkill",globalGameData.soundVolume);
		followCam.instance.setCameraShake(1.667f / gameMgr.instance.gameSpeed);

		float endTime = _aniMgr.setSpecialSkillEffectAni(type, skillName);
		StartCoroutine(skillEndTime(endTime));

		yield return new WaitForSeconds(1.46f / gameMgr.instance.gameSpeed);
		_aniMgr.setWalkAni();
		string statSkillName = string.Empty;
		animationMgr.ESKILLTYPE skillType = animationMgr.ESKILLTYPE.none;
		characterCtrl.EATTRIBUTETYPE attributeType = characterCtrl.EATTRIBUTETYPE.none;

		
		///Set Position
		Vector3 effectPosition = Vector3.zero;
		switch( type )
		{
		case animationMgr.ESKILLTYPE.playerFireSpecialSkill:
			statSkillName = "skillFire"; 
			skillType = animationMgr.ESKILLTYPE.fire;
			attributeType = characterCtrl.EATTRIBUTETYPE.fire;
			break;
		case animationMgr.ESKILLTYPE.playerIceSpecialSkill:
			statSkillName = "skillIce"; 
			skillType = animationMgr.ESKILLTYPE.ice;
			attributeType = characterCtrl.EATTRIBUTETYPE.ice;
			break;
		case animationMgr.ESKILLTYPE.playerPoisonSpecialSkill:
			statSkillName = "skillPoison"; 
			skillType = animationMgr.ESKILLTYPE.poison;
			attributeType = characterCtrl.EATTRIBUTETYPE.poison;
			break;
		case animationMgr.ESKILLTYPE.playerStunSpecialSkill:
			statSkillName = "skillStun"; 
			skillType = animationMgr.ESKILLTYPE.stun;
			attributeType = characterCtrl.EATTRIBUTETYPE.stun;
			break;
		}
		
		_characterCtrl._skillDamage = characterStateDataMgr.instance.getPlayerStateSkillDamageState(statSkillName);
		
		// Each non-null object in the pool takes skill damage at the effect point for the skill's
		// element.
		for(int i = 0; i < gameMgr.instance.playerSkillColliderPool.Count; i++)
		{
			GameObject monster = gameMgr.instance.playerSkillColliderPool [i];
			if( monster != null )
			{
				characterCtrl monsterCtrl = monster.GetComponent<characterCtrl>();
				switch( type )
				{
				case animationMgr.ESKILLTYPE.playerFireSpecialSkill:
					effectPosition = monsterCtrl._fireEffectTransform.position;
					break;
				case animationMgr.ESKILLTYPE.playerIceSpecialSkill:
					effectPosition = monsterCtrl._iceEffectTransform.position;
					break;
				case animationMgr.ESKILLTYPE.playerPoisonSpecialSkill:
					effectPosition = monsterCtrl._poisonEffectTransform.position;
					break;
				case animationMgr.ESKILLTYPE.playerStunSpecialSkill:
					effectPosition = monsterCtrl._stunEffectTransform.position;
					break;
				}

				monsterCtrl.skillUnderAttack ( 0f, skillType, attributeType, effectPosition, true, _characterCtrl, _characterCtrl._skillDamage, monsterCtrl._damageTextTransform.position );
			}
		}
	}
	public void fireBtn(string skillName = "")
	{

		StartCoroutine(specialSkillEffectAniStart (animationMgr.ESKILLTYPE.playerFireSpecialSkill, skillName));
	}
	
	public void iceBtn(string skillName = "")
	{
		StartCoroutine(specialSkillEffectAniStart (animationMgr.ESKILLTYPE.playerIceSpecialSkill, skillName));
	}

	public void poisonBtn(string skillName = "")
	{
		StartCoroutine(specialSkillEffectAniStart (animationMgr.ESKILLTYPE.playerPoisonSpecialSkill, skillName));
	}

	public void stunBtn(string skillName = "")
	{
		StartCoroutine (specialSkillEffectAniStart (animationMgr.ESKILLTYPE.playerStunSpecialSkill, skillName));
	}
	/// <summary>
	/// The subtractions cancel, so useTime equals the stored value minus summonCoolTime. For
	/// example, a stored 50 with a cooldown of 30 gives 20. A fellow is created only when that
	/// difference is positive.
	/// </summary>
	public void summonBtn()
	{
		string path = "/DB/tables/user/player/skillSummonEndCollTime";
		DMSimpleJSON.JSONNode table = CDTables.instance.GetData(path.Substring(4));

		int summonDelayTime = globalGameData.summonCoolTime + relicManager.instance.summonSecAdd + globalGameData.summonTime - table.AsInt;
		int useTime = globalGameData.summonTime + relicManager.instance.summonSecAdd - summonDelayTime;
		if ( useTime > 0 )
		{
			gameMgr.instance.createFellowSaint(this.transform.position,
			                                                   true,useTime);
		}
	}

	void OnTriggerEnter2D(Collider2D coll) 
	{
		if(coll.gameObject.CompareTag("ENEMY") || coll.gameObject.CompareTag("ENEMYPOTAL"))
		{
			_characterCtrl.addTarget(coll.gameObject);
		}
	}
}
