using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DMSimpleJSON;
using Spine.Unity;

/// <summary>
/// One fighter of a stage: the hero, a fellow, a boss, an enemy or a portal. Its stats come from
/// characterStateDataMgr. In game time (deltaTime times gameSpeed) it walks toward the other
/// side until its triggers report a target (addTarget), then attacks on its attack-speed timer,
/// sometimes with its skill. It takes damage, shows its HP bar, says speech bubbles, carries the
/// saint buff, and when its HP is zero it dies and reports the death to gameMgr.
/// </summary>
public class characterCtrl : MonoBehaviour {

	public enum ECHARACTERTYPE
	{
		player = 0,
		playerPotal,
		fellow,
		boss,
		enemy,
		enemyPotal,
	}

	public enum EATTRIBUTETYPE
	{
		none = 0,
		stun,
		poison,
		fire,
		ice,
	}

	public ECHARACTERTYPE _cType;
	public EATTRIBUTETYPE _attribute;
	public animationMgr _aniMgr;

	public numUnitAlphabet _hp;
	public numUnitAlphabet _totalHp;
	public numUnitAlphabet _damage;
	public numUnitAlphabet _skillDamage;
	public float _critical;		// % chance of a critical hit
	public float _deadly;		// % a critical hit adds to the damage
	public float _evasion;		// % chance to dodge a hit
	public float _moveSpeed;	// local units a game second
	// While true the character only shows itself: intro clips, story scenes and UI models.
	public bool _playerStartAni;

	public UISlider _hpSlider;
	public Transform _damageEffectTransform;
	public Transform _damageTextTransform;
	public Transform _fireEffectTransform;
	public Transform _iceEffectTransform;
	public Transform _poisonEffectTransform;
	public Transform _stunEffectTransform;
	public Transform _shadowEffectTransform;

	// A critical hit deals this many times the damage, plus _deadly % and the hero's or
	// fellows' critical damage bonus.
	const float criticalDamage = 2f;

	float _attackSpeed;			// game seconds between attacks
	float _skillChance;			// % chance an attack is the skill
	float _skillCoolTime;		// game seconds between skills
	float _attackOnDelay;		// wind-up of the attack clip before the hit lands
	float _skillAttackOnDelay;	// wind-up of the skill clip
	float _attackRange;			// width of the trigger box, in the field's local units

	List<characterCtrl> _targetList = new List<characterCtrl>();
	float _attackTime;
	float _skillTime;
	float _debuffTime;			// game seconds left stunned or frozen
	bool _attacking;
	bool _fighting;				// the body clip shows fighting (idle between hits) rather than walking
	bool _aniSet;
	bool _isDie;
	bool _hpUpdate = true;

	UILabel _speechLabel;		// the bubble: child "speech"
	bool _speechOn;
	float _speechZenTime;
	float _speechShowTime;

	public gameMgr.ESAINTBUFF _buff = gameMgr.ESAINTBUFF.none;
	public float _buffPer = 1f;
	GameObject _buffEffect;
	public numUnitAlphabet _totalHpBeforeBuff;	// the maximum HP the drifting buff raised, given back when it ends

	void Awake()
	{
		if(_aniMgr == null)
		{
			_aniMgr = GetComponent<animationMgr>();
		}
		if(_hpSlider == null)
		{
			_hpSlider = transform.FindChild("hp").GetComponent<UISlider>();
		}
		_speechLabel = transform.FindChild("speech").GetComponent<UILabel>();
		_speechOn = gameMgr.instance.isSpeechOn;
		// The range box waits until the fighter stands in place (Start).
		GetComponent<BoxCollider2D>().enabled = false;
		setSide();
		setCharState(null);
	}

	void Start()
	{
		// The spawner has scaled the fighter and put it in its pool by now: only fighters on the
		// field meet others, not the models shown in popups.
		gameMgr gm = gameMgr.instance;
		rangeUpdate();
		GetComponent<BoxCollider2D>().enabled = gm.playerPool.Contains(gameObject) || gm.monsterPool.Contains(gameObject);

		// A new hero closes the revive popup its death opened.
		if(gm.playerCharacterObj != null && gm.playerCharacterObj.gameObject == gameObject && gm.isPlayerRevivePopupView())
		{
			gm.playerRevivePopupView(false);
		}
	}

	void OnDestroy()
	{
		_targetList.Clear();
		_aniMgr = null;
	}

	bool isPlayerSide()
	{
		return _cType == ECHARACTERTYPE.player || _cType == ECHARACTERTYPE.fellow || _cType == ECHARACTERTYPE.playerPotal;
	}

	bool isPotal()
	{
		return _cType == ECHARACTERTYPE.playerPotal || _cType == ECHARACTERTYPE.enemyPotal;
	}

	// The tag the other side's triggers look for, and the facing: the player's side faces right.
	void setSide()
	{
		switch(_cType)
		{
		case ECHARACTERTYPE.player:
		case ECHARACTERTYPE.fellow:
			gameObject.tag = "PLAYER";
			break;
		case ECHARACTERTYPE.playerPotal:
			gameObject.tag = "PLAYERPOTAL";
			break;
		case ECHARACTERTYPE.boss:
		case ECHARACTERTYPE.enemy:
			gameObject.tag = "ENEMY";
			break;
		case ECHARACTERTYPE.enemyPotal:
			gameObject.tag = "ENEMYPOTAL";
			break;
		}
		_aniMgr.filpX(isPlayerSide());
	}

	public void characterType(ECHARACTERTYPE type, int oderSort)
	{
		_cType = type;
		setSide();
		this.oderSort(oderSort);
		setCharState(null);
	}

	/// <summary>
	/// Lower spawn rows draw in front: the sort is the row (or a popup's layer).
	/// </summary>
	public void oderSort(int sort)
	{
		GetComponent<Renderer>().sortingOrder = sort;
	}

	/// <summary>
	/// Takes the stats for the type: state is a dungeon's row, or null for the tables' row of the
	/// current stage. A fellow carrying bossExtend is the summoned saint, with the saint's stats.
	/// </summary>
	public void setCharState(JSONNode state)
	{
		globalGameData.characterState s = characterStateDataMgr.instance.getCharacterBaseState(_cType, name,
			gameMgr.instance.getCurrentStageStep(), state, GetComponent<bossExtend>() != null);

		_hp = s.hp;
		_totalHp = new numUnitAlphabet(s.hp.getNumToString());
		_damage = s.damage;
		_skillDamage = s.skillDamage;
		_critical = s.critical;
		_deadly = s.deadly;
		_evasion = s.evasion;
		_moveSpeed = s.moveSpeed;
		_attackSpeed = s.attackSpeed;
		_skillChance = s.skillChance;
		_skillCoolTime = s.skillCoolTime;
		_attackOnDelay = s.attackOnDelay;
		_skillAttackOnDelay = s.skillAttackOnDelay;
		_attackRange = s.attackRange;
		_attackTime = 0;
		_skillTime = 0;
		rangeUpdate();
	}

	// The BoxCollider2D is the attack range: the other side's fighters it meets become targets.
	// Its size is in the object's own scale, so the range is divided by it.
	void rangeUpdate()
	{
		Vector3 scale = transform.localScale;
		GetComponent<BoxCollider2D>().size = new Vector2(_attackRange / Mathf.Abs(scale.x), _attackRange / Mathf.Abs(scale.y));
	}

	public void addTarget(GameObject target)
	{
		characterCtrl ctrl = target.GetComponent<characterCtrl>();
		if(ctrl != null && _targetList.Contains(ctrl) == false)
		{
			_targetList.Add(ctrl);
		}
	}

	// The first target still standing; fallen ones leave the list.
	characterCtrl getTarget()
	{
		_targetList.RemoveAll(x => x == null || x._isDie);
		if(_targetList.Count == 0)
		{
			return null;
		}
		return _targetList[0];
	}

	void Update()
	{
		if(_isDie)
		{
			return;
		}
		if(_hp.IsZero())
		{
			die();
			return;
		}
		if(_hpUpdate)
		{
			_hpSlider.value = _hp / _totalHp;
		}
		speechUpdate();

		gameMgr gm = gameMgr.instance;
		if(_playerStartAni || gm.isStageClear || gm.isGameOver)
		{
			return;
		}
		// The hero holds still while its special skill plays.
		if(_cType == ECHARACTERTYPE.player && gm.isSkillStart)
		{
			return;
		}

		float gameTime = Time.deltaTime * gm.gameSpeed;
		_attackTime += gameTime;
		_skillTime += gameTime;
		if(_debuffTime > 0)
		{
			_debuffTime -= gameTime;
			return;
		}
		if(_attacking)
		{
			return;
		}

		characterCtrl target = getTarget();
		if(target == null)
		{
			if(_fighting || !_aniSet)
			{
				_fighting = false;
				_aniSet = true;
				if(isPotal())
					_aniMgr.setIdleAni();
				else
					_aniMgr.setWalkAni();
			}
			if(!isPotal())
			{
				float direction = isPlayerSide() ? 1f : -1f;
				transform.localPosition += new Vector3(direction * _moveSpeed * gameTime, 0, 0);
			}
			return;
		}

		if(!_fighting || !_aniSet)
		{
			_fighting = true;
			_aniSet = true;
			_aniMgr.setIdleAni();
		}
		// The saint's speed buff shortens the wait between attacks.
		float attackSpeed = _attackSpeed;
		if(_buff == gameMgr.ESAINTBUFF.religiousBody)
		{
			attackSpeed /= _buffPer;
		}
		if(_attackSpeed > 0 && _attackTime >= attackSpeed)
		{
			_attackTime = 0;
			StartCoroutine(attackStart(target));
		}
	}

	IEnumerator attackStart(characterCtrl target)
	{
		_attacking = true;
		float gameSpeed = gameMgr.instance.gameSpeed;
		string soundName = name;

		if(_skillDamage != null && _skillTime >= _skillCoolTime && Random.Range(0f, 100f) < _skillChance)
		{
			_skillTime = 0;
			_aniMgr.setCharacterSpecialSkillAni();
			soundMgr.instance.PlaySound(soundName + "_skill", globalGameData.soundVolume);
			yield return new WaitForSeconds(_skillAttackOnDelay / gameSpeed);

			if(target != null && !target._isDie)
			{
				numUnitAlphabet skillDamage = _skillDamage;
				if(_buff == gameMgr.ESAINTBUFF.indie)
				{
					skillDamage = skillDamage * _buffPer;
				}
				animationMgr.ESKILLTYPE skillType = attributeSkill();
				target.skillUnderAttack(0f, skillType, _attribute, target.skillEffectPosition(skillType), false, this, skillDamage, target._damageTextTransform.position);
			}
		}
		else
		{
			_aniMgr.setAttackAni();
			soundMgr.instance.PlaySound(soundName + "_hit", globalGameData.soundVolume);
			yield return new WaitForSeconds(_attackOnDelay / gameSpeed);

			if(target != null && !target._isDie)
			{
				target.underAttack(hitDamage(), true);
			}
		}
		_attacking = false;
	}

	animationMgr.ESKILLTYPE attributeSkill()
	{
		switch(_attribute)
		{
		case EATTRIBUTETYPE.fire:
			return animationMgr.ESKILLTYPE.fire;
		case EATTRIBUTETYPE.ice:
			return animationMgr.ESKILLTYPE.ice;
		case EATTRIBUTETYPE.poison:
			return animationMgr.ESKILLTYPE.poison;
		case EATTRIBUTETYPE.stun:
			return animationMgr.ESKILLTYPE.stun;
		}
		return animationMgr.ESKILLTYPE.none;
	}

	Vector3 skillEffectPosition(animationMgr.ESKILLTYPE skillType)
	{
		switch(skillType)
		{
		case animationMgr.ESKILLTYPE.fire:
			return _fireEffectTransform.position;
		case animationMgr.ESKILLTYPE.ice:
			return _iceEffectTransform.position;
		case animationMgr.ESKILLTYPE.poison:
			return _poisonEffectTransform.position;
		case animationMgr.ESKILLTYPE.stun:
			return _stunEffectTransform.position;
		}
		return _damageEffectTransform.position;
	}

	// One normal hit: the hero adds the fever bonus, the saint's damage buff multiplies, then
	// the critical roll.
	numUnitAlphabet hitDamage()
	{
		numUnitAlphabet damage = _damage;
		if(_cType == ECHARACTERTYPE.player)
		{
			damage = damage * (1f + feverAttackPer() / 100f);
		}
		if(_buff == gameMgr.ESAINTBUFF.animal || _buff == gameMgr.ESAINTBUFF.hsiYuChi)
		{
			damage = damage * _buffPer;
		}
		if(Random.Range(0f, 100f) < _critical)
		{
			damage = damage * (criticalDamage + _deadly / 100f + criticalDamagePlus());
		}
		return damage;
	}

	float criticalDamagePlus()
	{
		if(_cType == ECHARACTERTYPE.player)
			return characterStateDataMgr.instance.characterCriticalDamagePlusPer;
		if(_cType == ECHARACTERTYPE.fellow)
			return characterStateDataMgr.instance.fellowCriticalDamagePlusPer;
		return 0f;
	}

	// The fever gauge's attack bonus in %, by the steps gameMgr shows on the fever label.
	float feverAttackPer()
	{
		if(globalGameData.feverValue >= globalGameData.fourStepValue)
			return gameMgr.instance.getCostumFeverAddPer();
		switch(globalGameData.feverCurrentStep)
		{
		case 1:
			return globalGameData.oneStepAttackPer;
		case 2:
			return globalGameData.twoStepAttackPer;
		case 3:
			return globalGameData.threeStepAttackPer;
		}
		return 0f;
	}

	void underAttack(numUnitAlphabet damage, bool canEvade)
	{
		if(_isDie || damage == null)
		{
			return;
		}
		if(canEvade && Random.Range(0f, 100f) < _evasion)
		{
			return;
		}
		_hp = _hp - damage;
		damageEffect(_damageEffectTransform.position, "hit");
	}

	// A hit effect from resourceLoadMgr's pool, handed back when its clip ends; off when the
	// option turns damage effects off.
	void damageEffect(Vector3 position, string aniName)
	{
		if(!gameMgr.instance.isDamageEffectOn)
		{
			return;
		}
		GameObject go = resourceLoadMgr.instance.getDamageEffectItem();
		if(go == null)
		{
			return;
		}
		go.transform.parent = transform.parent;
		go.transform.position = position;
		SkeletonAnimation effectAni = go.GetComponent<SkeletonAnimation>();
		Spine.TrackEntry track = effectAni.state.SetAnimation(0, aniName, false);
		resourceLoadMgr.instance.setDamageEffectItem(go, track.endTime);
	}

	/// <summary>
	/// A tap on the field: the hero attacks its target at once.
	/// </summary>
	public void userClickAttackStart()
	{
		_attackTime = _attackSpeed;
	}

	/// <summary>
	/// A tap hits every monster for the hero's tap damage; taps cannot be dodged.
	/// </summary>
	public void userClieckUnderAttack(numUnitAlphabet damage)
	{
		underAttack(damage, false);
	}

	/// <summary>
	/// After the hero's special skill the body clip is chosen again for what it is doing.
	/// </summary>
	public void attackAniRefresh()
	{
		_aniSet = false;
	}

	/// <summary>
	/// A skill lands after delay game seconds: its effect shows at effectPosition, the damage
	/// cannot be dodged, and a stun or ice attribute holds the target still for the debuff time
	/// (the hero's skills globalGameData.debuffTime, a character's skill bossDebuffTime).
	/// </summary>
	public void skillUnderAttack(float delay, animationMgr.ESKILLTYPE skillType, EATTRIBUTETYPE attributeType, Vector3 effectPosition, bool isPlayerSkill, characterCtrl attacker, numUnitAlphabet damage, Vector3 damageTextPosition)
	{
		StartCoroutine(skillHit(delay, skillType, attributeType, effectPosition, isPlayerSkill, damage));
	}

	IEnumerator skillHit(float delay, animationMgr.ESKILLTYPE skillType, EATTRIBUTETYPE attributeType, Vector3 effectPosition, bool isPlayerSkill, numUnitAlphabet damage)
	{
		if(delay > 0)
		{
			yield return new WaitForSeconds(delay / gameMgr.instance.gameSpeed);
		}
		if(_isDie)
		{
			yield break;
		}
		if(skillType != animationMgr.ESKILLTYPE.none)
		{
			damageEffect(effectPosition, skillType.ToString());
		}
		underAttack(damage, false);
		if(attributeType == EATTRIBUTETYPE.stun || attributeType == EATTRIBUTETYPE.ice)
		{
			_debuffTime = isPlayerSkill ? globalGameData.debuffTime : globalGameData.bossDebuffTime;
		}
	}

	/// <summary>
	/// The enemy portal's warning attack: damagePer % of each player-side fighter's full HP.
	/// </summary>
	public void gargoyleUnderAttack(float damagePer, characterCtrl attacker)
	{
		underAttack(_totalHp * (damagePer / 100f), false);
	}

	public void enemyPotalStartSkill()
	{
		_aniMgr.setCharacterSpecialSkillAni();
		soundMgr.instance.PlaySound(name + "_skill", globalGameData.soundVolume);
	}

	/// <summary>
	/// The saint's buff: per multiplies damage (animal, hsiYuChi), attack speed (religiousBody)
	/// or skill damage (indie); drifting's HP gameMgr raises and takes back itself. Its aura loops
	/// at position.
	/// </summary>
	public void startBuff(gameMgr.ESAINTBUFF buff, Vector3 position, float per)
	{
		endBuff();
		_buff = buff;
		_buffPer = per;
		_buffEffect = Instantiate(resourceLoadMgr.instance.uiEffect, position, Quaternion.identity);
		_buffEffect.transform.parent = transform;
		_buffEffect.transform.position = position;
		_buffEffect.GetComponent<SkeletonAnimation>().state.SetAnimation(0, buff.ToString(), true);
	}

	public void endBuff()
	{
		_buff = gameMgr.ESAINTBUFF.none;
		_buffPer = 1f;
		if(_buffEffect != null)
		{
			Destroy(_buffEffect);
			_buffEffect = null;
		}
	}

	public void stopHpUpdate()
	{
		_hpUpdate = false;
	}

	/// <summary>
	/// Speech bubbles: every speechBubbleZenTime seconds a fighter says a line with
	/// speechBubbleRate % chance, for speechBubbleTime seconds.
	/// </summary>
	public void startSpeech()
	{
		_speechOn = true;
		_speechZenTime = 0;
	}

	public void stopSpeech()
	{
		_speechOn = false;
		_speechShowTime = 0;
		_speechLabel.gameObject.SetActive(false);
	}

	public void setSpeechText(string text, float time)
	{
		_speechLabel.text = text;
		_speechLabel.gameObject.SetActive(true);
		_speechShowTime = time;
	}

	void speechUpdate()
	{
		if(_speechShowTime > 0)
		{
			_speechShowTime -= Time.deltaTime;
			if(_speechShowTime <= 0)
			{
				_speechLabel.gameObject.SetActive(false);
			}
		}
		if(!_speechOn)
		{
			return;
		}
		_speechZenTime += Time.deltaTime;
		if(_speechZenTime >= globalGameData.speechBubbleZenTime)
		{
			_speechZenTime = 0;
			if(Random.Range(0, 100) < globalGameData.speechBubbleRate)
			{
				setSpeechText(gameMgr.instance.getSpeechBubbleString(isPlayerSide()), globalGameData.speechBubbleTime);
			}
		}
	}

	/// <summary>
	/// Leaves its pool, plays its death and reports it: the hero starts the automatic revive and
	/// opens the revive popup, a fellow frees its combat slot, the summoned saint saves its
	/// zero HP and ends its buff, a portal ends the stage (the player's goes back one, the
	/// enemy's goes on). HP zeroed by a stage change reports nothing.
	/// </summary>
	void die()
	{
		_isDie = true;
		StopAllCoroutines();
		_hpSlider.value = 0;
		gameMgr gm = gameMgr.instance;
		bool report = !gm.isStageClear;
		bool saint = GetComponent<bossExtend>() != null;

		if(isPlayerSide())
		{
			if(report && saint)
			{
				gm.saintHpSave();
			}
			gm.playerPool.Remove(gameObject);
		}
		else
		{
			gm.monsterPool.Remove(gameObject);
		}
		followCam.instance.cameraTargetChange(gameObject);
		float endTime = _aniMgr.setDieAni();
		Destroy(gameObject, endTime / gm.gameSpeed);

		if(!report)
		{
			return;
		}
		switch(_cType)
		{
		case ECHARACTERTYPE.player:
			gm.createPlayerAutoZen();
			gm.playerRevivePopupView(true);
			break;
		case ECHARACTERTYPE.fellow:
			if(saint)
				gm.setSaintBuff(string.Empty);
			else
				gm.fellowDieCount();
			break;
		case ECHARACTERTYPE.playerPotal:
			if(!gm.isDungeon)
				gm.prevStageClear();
			break;
		case ECHARACTERTYPE.enemyPotal:
			if(!gm.isDungeon)
				gm.nextStageClear();
			break;
		}
	}
}
