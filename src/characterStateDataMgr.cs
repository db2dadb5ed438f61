/*
 * Builds the combat stats of the player, fellows, enemies, bosses and portals from JSON tables
 * fetched through CDTables, scaled by relicManager bonuses and by the current game mode in
 * gameMgr, dungeonManager and eventMgr. Awake caches the base-stat tables and publishes the
 * singleton, and Start resets the bonus fields. updateFellowStat rebuilds those bonus fields from
 * the owned fellow list, and getPlayerTotalDamageState, getPlayerTotalHpState,
 * getPlayerTotalCritical and the getFellow* methods read them, so it should run before those stats
 * are read. getCharacterBaseState fills the shared baseState field, and getFellowData sets the
 * upgradeValue field as a side effect that getCharacterBaseState then copies into baseState.
 */
using UnityEngine;

using DMSimpleJSON;

public class characterStateDataMgr : MonoBehaviour {

	public globalGameData.characterState state;								//캐릭터 의 스템

	/// <summary>
	/// Scratch result filled and returned by getCharacterBaseState; getSkillDamage reads its
	/// damage, so damage must be set before skillDamage is derived.
	/// </summary>
	public globalGameData.characterState baseState;
	/// <summary>
	/// Gold multiplier that starts at 1.0; each goldAdd have-effect adds per/100 to it in
	/// setSGradeEffect.
	/// </summary>
	public float stageClearGoldUpAdd=1.0f;
	/// <summary>
	/// Unlike the other character fields this one holds raw percentage points, because heroCritical
	/// adds per without dividing by 100; getPlayerTotalCritical adds it to the relic rate.
	/// </summary>
	public float characterCriticalRatePlusPer;	//캐릭터 치명타 추가 확률 %
	public float characterCriticalDamagePlusPer;	//캐릭터 치명타 추가 데미지 %
	/// <summary>
	/// Fraction from heroDamage effects, added to the stage attack multiplier in
	/// getPlayerTotalDamageState.
	/// </summary>
	public float characterDamagePlusPer;	//캐릭터 추가 데미지 %
	public float characterHpPlusPer;		//캐릭터 추가 Hp %

	/// <summary>
	/// Base of 1.0 plus hpAdd fellow buffs as fractions; getFellowHp adds it to the grade percent,
	/// where grade 3 doubles and grade 4 triples the whole sum, including the 1.0.
	/// </summary>
	public float fellowHpPlusPer=1.0f;		//추가 hp%
	public float fellowDamagePlusPer=1.0f;	//추가 데미지%
	public float fellowCriticalRatePlusPer;		//추가 크리티컬 확률%
	public float fellowCriticalDamagePlusPer;	//추가 크리티컬 데미지%
	/// <summary>
	/// Divisor for a fellow's attackSpeed value in getFellowData; at 1.25 a value of 1.0 becomes
	/// 0.8.
	/// </summary>
	public float fellowAttackSpeedPlusPer=1.0f;  //추가 공격 속도 %

	/// <summary>
	/// Table nodes cached once in Awake so that per-character lookups avoid repeated CDTables
	/// fetches.
	/// </summary>
	DMSimpleJSON.JSONNode jsPlayerState;
	DMSimpleJSON.JSONNode jsBossState;
	DMSimpleJSON.JSONNode jsEnemyState;
	DMSimpleJSON.JSONNode jsFellowState;
	DMSimpleJSON.JSONNode jsFellowStateHaveEffect;
	DMSimpleJSON.JSONNode jsFellowStatePropertyEffect;
	DMSimpleJSON.JSONNode jsFellowStateFellowBufEffect;
	DMSimpleJSON.JSONNode jsPotalState;
	/// <summary>
	/// Reset to 0 by getCharacterBaseState and overwritten by getFellowData when the fellow is
	/// found in the owned list; the result ends up in baseState.upgradeValue.
	/// </summary>
	public int upgradeValue;


	/// <summary>
	/// Set in Awake, so with more than one component in the scene the last one to wake is the
	/// instance.
	/// </summary>
	public static characterStateDataMgr instance=null;

	/// <summary>
	/// CDTables.instance must already exist when this runs, because every cached table is fetched
	/// here.
	/// </summary>
	void Awake()
	{
		instance=this;

		jsPlayerState=CDTables.instance.GetData("playData/playerState");
		jsBossState=CDTables.instance.GetData("baseStateEnemyList/arrayBoss");
		jsEnemyState=CDTables.instance.GetData("baseStateEnemyList/arrayEnemy");
		jsPotalState=CDTables.instance.GetData("baseStateEnemyList/arrayPotal");
		jsFellowState=CDTables.instance.GetData("baseStateFellowList/arrayFellow");
		jsFellowStateHaveEffect=CDTables.instance.GetData("baseStateFellowList/haveEffect");
		jsFellowStatePropertyEffect=CDTables.instance.GetData("baseStateFellowList/propertyEffect");
		jsFellowStateFellowBufEffect=CDTables.instance.GetData("baseStateFellowList/fellowBufEffect");
	}

	void Start()
	{
		initVal();
	}

	void Update () {
	
	}

	/// <summary>
	/// Multipliers return to 1.0 and additive bonuses to 0, the same values updateFellowStat starts
	/// from before it stacks effects.
	/// </summary>
	void initVal()
	{
		stageClearGoldUpAdd=1.0f;
		characterCriticalRatePlusPer=0.0f;
		characterCriticalDamagePlusPer=0.0f;
		characterDamagePlusPer=0.0f;
		characterHpPlusPer=0.0f;


		fellowHpPlusPer=1.0f;
		fellowDamagePlusPer=1.0f;
		fellowCriticalRatePlusPer=0.0f;
		fellowCriticalDamagePlusPer=0.0f;
		fellowAttackSpeedPlusPer=1.0f;
	}

	/// <summary>
	/// Result is (strength value × playerStatStr + weapon value × totalWeaponPer) × stageAttackPer,
	/// where stageAttackPer collects the mission, dungeon, auto-play and hero-effect bonuses.
	/// </summary>
	public numUnitAlphabet getPlayerTotalDamageState()
	{
		//무기 레벨
		DMSimpleJSON.JSONNode jsWeaponLv=CDTables.instance.GetData("tables/user/player/weaponLv");
		// The stored weapon level is 1-based, so subtracting one gives the row index; dungeons
		// force row 0, so the weapon level does not matter there.
		int weaponLevel=jsWeaponLv.AsInt-1;

		if(gameMgr.instance.isDungeon)
			weaponLevel=0;
		
		//무기 레벨 젯이슨 파일
		DMSimpleJSON.JSONNode jsWeapon=CDTables.instance.GetData("equip/weaponInfo");
		DMSimpleJSON.JSONArray byArray = jsWeapon.AsArray;

		//무기의 기본 공격력
		string currentWeaponAttack=byArray[weaponLevel]["value"].Value;


		//힘
		DMSimpleJSON.JSONNode jsStatInfo=CDTables.instance.GetData("tables/user/stateInfo");
		int stateStr=jsStatInfo["stateStr"].AsInt;

		DMSimpleJSON.JSONNode jsStatParameter;
		DMSimpleJSON.JSONArray byParray;

		// Stays "0" at strength level 0, so that case adds nothing to the strength term.
		string currentState="0";

		if(stateStr>0)
		{
			//힘 젯이슨
			jsStatParameter=CDTables.instance.GetData("stateInfo/stateStr");
			byParray = jsStatParameter.AsArray;

			currentState= byParray[stateStr-1]["value"].Value;
		}

		//stageState
		float stageAttackPer=1.0f;
		if(!gameMgr.instance.isDungeon)//던전이 아닐때만 적용
		{
			// The first step assigns rather than adds, so at mission 0 or above the starting 1.0
			// is replaced by Plus1Per, and a negative mission keeps 1.0. The later steps stack:
			// mission 3 sums Plus1, Plus10, Plus20 and Plus30, and Plus70 joins only from mission
			// 7.
			if(gameMgr.instance.currentMission>=0)
				stageAttackPer=relicManager.instance.characterStageDamagePlus1Per;
			if(gameMgr.instance.currentMission>=1)
				stageAttackPer+=relicManager.instance.characterStageDamagePlus10Per;
			if(gameMgr.instance.currentMission>=2)
				stageAttackPer+=relicManager.instance.characterStageDamagePlus20Per;
			if(gameMgr.instance.currentMission>=3)
				stageAttackPer+=relicManager.instance.characterStageDamagePlus30Per;
			if(gameMgr.instance.currentMission>=7)
				stageAttackPer+=relicManager.instance.characterStageDamagePlus70Per;
		}


		//던전 공격력 % 
		if(gameMgr.instance.isDungeon && dungeonManager.instance._isPackageDungeon)
		{
			// The package dungeon bonus grows with the entry count from the per-dungeon record
			// named by _saintDungeonName; with a count of 3 and 0.05 per entry it adds 0.15.
			stageAttackPer+=relicManager.instance.packageDunPlayerDamagePlusPer;

			jsStatInfo=CDTables.instance.GetData("tables/user/cartoonNormalDungeon/"+dungeonManager.instance._saintDungeonName);
			// The 1 is overwritten in both branches; hard mode reads its own counter.
			int currentEnterCount=1;
			
			if(dungeonManager.instance._hardMode)
				currentEnterCount=jsStatInfo["hardCurrentEnterCount"].AsInt;
			else
				currentEnterCount=jsStatInfo["currentEnterCount"].AsInt;
			
			float plusPer=currentEnterCount*relicManager.instance.packageDunEnterAddDamagePlusPer;
			stageAttackPer+=plusPer;
		}

		if(gameMgr.instance.isDungeon && dungeonManager.instance._isSaintDungeon)
		{
			// Both relic values are added, so the saint dungeon bonus is their sum.
			stageAttackPer+=relicManager.instance.saintDunPlayerDamagePlusPer+relicManager.instance.saintHeroAttackUp;//10/9 순사모드 히어로 추가 상향
		}


		//던전 팀 공격력 %
		if(gameMgr.instance.isDungeon)
		{
			// The team bonus is added once for either dungeon kind, on top of that kind's own
			// bonus.
			if(dungeonManager.instance._isSaintDungeon ||dungeonManager.instance._isPackageDungeon )	
			{
				stageAttackPer+=relicManager.instance.dungeonTeamDamagePlusPer;
			}
		}


		if(gameMgr.instance.isAutoGame)
			stageAttackPer+=relicManager.instance.autoAttackPlusPer;

		stageAttackPer+=characterDamagePlusPer;

		// The three relic multipliers are summed, and one 1.0 is removed; with 1.0, 1.0 and 0.0
		// the result is 1.0, so the weapon value counts once.
		float totalWeaponPer=relicManager.instance.weaponAttackPlusPer+relicManager.instance.weaponUpgradePlusPer+relicManager.instance.eventCharacterDamagePlusPer-1.0f;

		numUnitAlphabet weaponAttack = new numUnitAlphabet(currentWeaponAttack) * (totalWeaponPer);
		numUnitAlphabet state = new numUnitAlphabet( currentState ) * relicManager.instance.playerStatStr;
		// The stage multiplier scales the strength and weapon terms together, so every mode bonus
		// applies to both.
		numUnitAlphabet totalAttackState=(state+weaponAttack)*(stageAttackPer);

		return totalAttackState;
	}



	/// <summary>
	/// Mirrors the damage formula with armor and constitution, but without mission steps or the
	/// auto-play bonus; teamHpUp is added in every mode.
	/// </summary>
	public numUnitAlphabet getPlayerTotalHpState()
	{
		//방어구의 정보를 가져옴
		DMSimpleJSON.JSONNode jsArmorLv=CDTables.instance.GetData("tables/user/player/armorLv");
		int armorLevel=jsArmorLv.AsInt-1;

		// Dungeons force armor row 0, in the same way that weapon row 0 is forced for damage.
		if(gameMgr.instance.isDungeon)
			armorLevel=0;

		//무기방어구 레벨 젯이슨 파일
		DMSimpleJSON.JSONNode jsArmor=CDTables.instance.GetData("equip/armorInfo");
		DMSimpleJSON.JSONArray byArray = jsArmor.AsArray;
		string currentArmorHp=byArray[armorLevel]["value"].Value;

		DMSimpleJSON.JSONNode jsStatInfo=CDTables.instance.GetData("tables/user/stateInfo");
		int stateCon=jsStatInfo["stateCon"].AsInt;
		string currentState="0";

		DMSimpleJSON.JSONNode jsStatParameter;
		DMSimpleJSON.JSONArray byParray;

		if(stateCon>0)
		{

		jsStatParameter=CDTables.instance.GetData("stateInfo/stateCon");
		byParray = jsStatParameter.AsArray;

		currentState= byParray[stateCon-1]["value"].Value;
		}


		float stageHpPer=1.0f;
		if(gameMgr.instance.isDungeon&& dungeonManager.instance._isPackageDungeon)
		{
			stageHpPer+=relicManager.instance.packageDunPlayerHpPlusPer;
			
			jsStatInfo=CDTables.instance.GetData("tables/user/cartoonNormalDungeon/"+dungeonManager.instance._saintDungeonName);
			int currentEnterCount=1;
			
			if(dungeonManager.instance._hardMode)
				currentEnterCount=jsStatInfo["hardCurrentEnterCount"].AsInt;
			else
				currentEnterCount=jsStatInfo["currentEnterCount"].AsInt;
			
			float plusPer=currentEnterCount*relicManager.instance.packageDunEnterAddHpPlusPer;
			stageHpPer+=plusPer;
		}
		if(gameMgr.instance.isDungeon && dungeonManager.instance._isSaintDungeon)
		{
			stageHpPer+=relicManager.instance.saintDunPlayerHpPlusPer;
		}


		stageHpPer+=relicManager.instance.teamHpUp;
		stageHpPer+=characterHpPlusPer;

		// As with the weapon, three relic HP multipliers are summed minus 1.0 to scale the armor's
		// table value.
		float totalArmorPer=relicManager.instance.characterHpPlusPer+relicManager.instance.armorUpgradePlusPer+relicManager.instance.eventCharacterHpPlusPer-1.0f;
		numUnitAlphabet armorHp = new numUnitAlphabet(currentArmorHp) * totalArmorPer;
		numUnitAlphabet state = new numUnitAlphabet( currentState ) * relicManager.instance.playerStatCon;
		numUnitAlphabet totalHpState=(state+armorHp)*stageHpPer;

		return totalHpState;
	}

	/// <summary>
	/// Evasion is only the agility table value for the current level, with no relic or mode bonus;
	/// level 0 gives 0.
	/// </summary>
	public float getPlayerTotalEvasionState()
	{
		DMSimpleJSON.JSONNode jsStatInfo=CDTables.instance.GetData("tables/user/stateInfo");
		int stateAgi=jsStatInfo["stateAgi"].AsInt;
		string currentState="0";

		DMSimpleJSON.JSONNode jsStatParameter;
		DMSimpleJSON.JSONArray byParray;

		if(stateAgi>0)
		{
			jsStatParameter=CDTables.instance.GetData("stateInfo/stateAgi");
			byParray = jsStatParameter.AsArray;
			
			currentState= byParray[stateAgi-1]["value"].Value;
		}

		// Invariant culture keeps a decimal point in table strings parsing the same on devices
		// whose locale uses a comma.
		float state = float.Parse( currentState, System.Globalization.CultureInfo.InvariantCulture );
		float totalEvasionState=state;
		
		return totalEvasionState;
	}
	
	public float getPlayerTotalDeadly(){
		float totalDeadly=relicManager.instance.characterDeadlyRatePlusPer;
		return totalDeadly;
	}

	public float getPlayerTotalCritical()
	{
		// Reads the hero-effect rate through the static instance, which is this object once Awake
		// has run.
		float totalCritical=relicManager.instance.characterCriticalRatePlusPer+instance.characterCriticalRatePlusPer ;

		return totalCritical;
	}
		

	/// <summary>
	/// name is used both as the key for the skill's level in the user stat info and as the table
	/// name under skillInfo; the skill multiplier is applied to the full player damage.
	/// </summary>
	public numUnitAlphabet getPlayerStateSkillDamageState(string name){
		DMSimpleJSON.JSONNode jsStatInfo=CDTables.instance.GetData("tables/user/stateInfo");
		int power=jsStatInfo["stateInt"].AsInt;

		float skillIntInfo=1.0f;
		if(power>0)
		{
			DMSimpleJSON.JSONNode js =CDTables.instance.GetData("stateInfo/stateInt");
			var byArray = js.AsArray;
			skillIntInfo=byArray[power-1]["value"].AsFloat;
		}

		int skill=jsStatInfo[name].AsInt;
		// Levels of 0 leave both values at 1.0, so a skill with no investment still gets 1 + 2/100
		// = 1.02.
		float skillJson=1.0f;

		if(skill>0)
		{
			DMSimpleJSON.JSONNode js=CDTables.instance.GetData(string.Format("skillInfo/{0}",name));
			var byArray = js.AsArray;
			skillJson=byArray[skill-1]["value"].AsFloat;
		}
		
		// Table values are percentages; a skill value of 30 and an intelligence value of 20 give 1
		// + 50/100 = 1.5.
		float crystal_value=1.0f + ((skillJson+skillIntInfo) / 100.0f);



		numUnitAlphabet damage=getPlayerTotalDamageState();
		numUnitAlphabet totalDamageState=damage*crystal_value;

		float dungeonAddNumber=1;
		// Each skill name maps to its own gameMgr.checkBouCostum ids; on a match the multiplier
		// becomes costumSkillAddDamage, and any other name keeps 1.
		switch(name){
		case "skillFire":
			if(gameMgr.instance.checkBouCostum(102)||gameMgr.instance.checkBouCostum(104)){dungeonAddNumber=globalGameData.costumSkillAddDamage;}
			break;
		case "skillIce":
			if(gameMgr.instance.checkBouCostum(103)){dungeonAddNumber=globalGameData.costumSkillAddDamage;}
			break;
		case "skillPoison":
			if(gameMgr.instance.checkBouCostum(101)){dungeonAddNumber=globalGameData.costumSkillAddDamage;}
			break;
		case "skillStun":
			if(gameMgr.instance.checkBouCostum(100)){dungeonAddNumber=globalGameData.costumSkillAddDamage;}
			break;
		}

		// During this event step the costume check is replaced, not multiplied: the bonus part is
		// raised by half, so costumSkillAddDamage 1.2 gives 0.2 × 1.5 + 1 = 1.3 for every skill.
		if(eventMgr.instance.currentEventStep==eventMgr.EEVENTSTEP.eventStep2 && eventMgr.instance.eventStep1Day==1)
			dungeonAddNumber=(globalGameData.costumSkillAddDamage-1.0f)*1.5f+1.0f;

		totalDamageState*=dungeonAddNumber;

		return totalDamageState;
	}



	/// <summary>
	/// Picks the stat row by character type: the player uses the cached player row, fellows get a
	/// computed row from getFellowData, and the other types index their table by stage unless a
	/// node is passed, in which case the node is used directly.
	/// </summary>
	public globalGameData.characterState getCharacterBaseState(characterCtrl.ECHARACTERTYPE type,string name,int stage ,DMSimpleJSON.JSONNode node=null,bool isSaint=false){

		upgradeValue=0;
		// Unity names spawned copies with the suffix "(Clone)", which is 7 characters long, so
		// "slime(Clone)" becomes "slime" before table lookups.
		if(name.Contains("Clone"))
		{
			name=name.Substring(0,name.Length-7);
		}

		DMSimpleJSON.JSONArray byArray;
		DMSimpleJSON.JSONNode js;

		// Only the player receives the relic move-speed bonus; every other type adds 0.
		float characterMoveSpeed=0.0f;
		switch(type)
		{

		case characterCtrl.ECHARACTERTYPE.player:
			js=jsPlayerState;
			characterMoveSpeed=relicManager.instance.playerMoveSpeed;
			break;
		case characterCtrl.ECHARACTERTYPE.playerPotal:
			// When a node is passed, it replaces the table row and stage is ignored.
			if(node==null)
			{
			byArray = jsPotalState.AsArray;
			js=byArray[stage];
			}
			else
			{
				js=node;
			}
			break;
		case characterCtrl.ECHARACTERTYPE.fellow:
			js=getFellowData(name,isSaint);
			break;

		case characterCtrl.ECHARACTERTYPE.boss:
			
			if(node==null)
			{
			byArray = jsBossState.AsArray;
			js=byArray[stage];
			}
			else
			{
				js=node;
			}
			
			break;
		case characterCtrl.ECHARACTERTYPE.enemy:
			
			if(node==null)
			{
			byArray = jsEnemyState.AsArray;
			
			js=byArray[stage];
			}
			else
			{
				js=node;
			}
			
			break;
		case characterCtrl.ECHARACTERTYPE.enemyPotal:

			if(node==null)
			{
				byArray = jsPotalState.AsArray;
				
				js=byArray[stage];
			}
			else
			{
				js=node;
			}
			break;
		// Types without their own case fall back to the enemy table row for stage.
		default:
			byArray = jsEnemyState.AsArray;
			
			js=byArray[stage];
			
			break;
		}
		

		
		baseState.hp=new numUnitAlphabet(js["hp"].Value);
		baseState.attackSpeed=js["attackSpeed"].AsFloat;
		baseState.damage=new numUnitAlphabet( js["damage"].Value);
		// Must follow the damage line, because getSkillDamage derives its value from
		// baseState.damage.
		baseState.skillDamage= getSkillDamage(js["skillDamage"].AsFloat);
		baseState.skillChance=js["skillChance"].AsFloat;
		baseState.skillCoolTime=js["skillCoolTime"].AsFloat;
		baseState.skillType=0;
		baseState.critical=js["critical"].AsFloat;
		baseState.deadly=js["deadly"].AsFloat;
		baseState.evasion=js["evasion"].AsFloat;
		baseState.moveSpeed=js["moveSpeed"].AsFloat+characterMoveSpeed;
		baseState.attackRange=js["attackRange"].AsFloat;
		baseState.grade=js["grade"].AsInt;
		// Holds the fellow's upgrade level after getFellowData; for other types it is the 0 set at
		// the top.
		baseState.upgradeValue=upgradeValue;

		// The player uses a fixed delay. Names containing "gargoyle" keep whatever delays
		// baseState already held, and any other name, enemies and bosses included, is looked up by
		// name in the fellow table.
		if(name.Equals("player"))
		{
			baseState.attackOnDelay=0.16666f;
			baseState.skillAttackOnDelay=0;
		}
		else if(!name.Contains("gargoyle"))
		{
			baseState.attackOnDelay=jsFellowState[name]["attackOnDelay"].AsFloat;
			baseState.skillAttackOnDelay=jsFellowState[name]["skillAttackOnDelay"].AsFloat;
		}



		return baseState;
	}

	/// <summary>
	/// skillDamage is a percent of baseState.damage; damage 200 at 50 gives 100, and a zero result
	/// is raised to 1.
	/// </summary>
	numUnitAlphabet getSkillDamage(float percent)
	{
		numUnitAlphabet skillDamage=new numUnitAlphabet();
		skillDamage=baseState.damage*(percent/100.0f);

		if(skillDamage.IsZero())
			skillDamage.setStringToNum("1");
		
		return skillDamage; 

	}

	/// <summary>
	/// Copies the fellow's base row into a new node, finds its level, upgrade and grade in the
	/// owned list by prefab name, and then recomputes hp, damage, critical and skill chance. The
	/// normal path uses the level formulas and buffs, and the saint path uses the stat points of
	/// the equipped saint dungeon record.
	/// </summary>
	DMSimpleJSON.JSONNode getFellowData(string objName,bool isSaint)
	{
		DMSimpleJSON.JSONNode js=new DMSimpleJSON.JSONClass();

		DMSimpleJSON.JSONNode jsFellowJson=jsFellowState[objName];


		DMSimpleJSON.JSONNode jsFellowLv=CDTables.instance.GetData("tables/user/fellowInfo/fellowList");
		DMSimpleJSON.JSONArray byFellowArray = jsFellowLv.AsArray;
		
		
		// These defaults apply when the fellow is not in the owned list: level 0 and grade 1 at
		// its base values.
		int currentLevel=0;
		int baseGrade=1;
		int realGrade=1;
		numUnitAlphabet baseHp=new numUnitAlphabet();
		numUnitAlphabet baseDamage=new numUnitAlphabet();
		numUnitAlphabet hp=new numUnitAlphabet();
		numUnitAlphabet damage=new numUnitAlphabet();
		
		js["hp"]= jsFellowJson["hp"].Value;
		js["attackSpeed"].AsFloat=jsFellowJson["attackSpeed"].AsFloat;
		js["damage"]= jsFellowJson["damage"].Value;
		js["skillDamage"].AsFloat=jsFellowJson["skillDamage"].AsFloat;
		js["skillChance"].AsFloat=jsFellowJson["skillChance"].AsFloat;
		js["skillCoolTime"].AsFloat=jsFellowJson["skillCoolTime"].AsFloat;
		js["critical"].AsFloat=jsFellowJson["critical"].AsFloat;
		js["deadly"].AsFloat=jsFellowJson["deadly"].AsFloat;
		js["evasion"].AsFloat=jsFellowJson["evasion"].AsFloat;
		js["moveSpeed"].AsFloat=jsFellowJson["moveSpeed"].AsFloat;
		js["attackRange"].AsFloat=jsFellowJson["attackRange"].AsFloat;
		js["grade"].AsInt=jsFellowJson["grade"].AsInt;

		baseGrade= jsFellowJson["grade"].AsInt;
		string prefabName=string.Empty;

		// The first entry whose prefab matches is used, and it also sets the upgradeValue field.
		for(int i=0;i<byFellowArray.Count;i++)
		{
			prefabName=byFellowArray[i]["prefab"].Value;
			if(objName.Equals(prefabName))
			{
				currentLevel=byFellowArray[i]["level"].AsInt;
				upgradeValue=byFellowArray[i]["upgradeValue"].AsInt;
				realGrade=byFellowArray[i]["grade"].AsInt;
				break;
			}
		}

		

		if(!isSaint){
			//펠로우 테이블의 계산공식을 가져옴
			
		js["hp"].Value=	getFellowHp(objName,currentLevel,upgradeValue,realGrade,baseGrade).getNumToString();
		js["damage"].Value=getFellowDamage(objName,currentLevel,upgradeValue,realGrade,baseGrade).getNumToString();
		js["critical"].AsFloat=getFellowCritical(objName,upgradeValue);
		js["skillChance"].AsFloat=getFellowSkillChance(objName,upgradeValue);

		float deadly = js["deadly"].AsFloat;
		js["deadly"].AsFloat = deadly + relicManager.instance.fellowDeadlyRatePlusPer;

		// realGrade only reaches 5 after a match, so prefabName then equals objName;
		// setRGradeEffect changes moveSpeed or attackSpeed in js in place.
		if(realGrade>=5)
		{
			string effectName=jsFellowState[prefabName]["propertyEffect"].Value;

			float setPer=jsFellowStatePropertyEffect[effectName]["perValue"].AsFloat;
			setRGradeEffect(effectName,js,setPer,baseGrade);
		}

		float fellowSpeed=js["attackSpeed"].AsFloat;
		// Applied after the property effect, so both divisions stack on attackSpeed.
		fellowSpeed=fellowSpeed/fellowAttackSpeedPlusPer;
		js["attackSpeed"].AsFloat=fellowSpeed;
		}
		else
		{
			// The saint equipment value names the record under cartoonSaintDungeon that holds the
			// spent stat points.
			var jsSaintEquip=CDTables.instance.GetData("tables/user/player/saintEquip");
			var jsSaintDungeon=CDTables.instance.GetData("tables/user/cartoonSaintDungeon/"+jsSaintEquip.Value);


			if(jsSaintDungeon !=null)
			{
				int statHp=jsSaintDungeon["statHp"].AsInt;
				int statDamage=jsSaintDungeon["statDamage"].AsInt;
				int statCritical=jsSaintDungeon["statCritical"].AsInt;
				int statSkillChance=jsSaintDungeon["statSkillChance"].AsInt;

				numUnitAlphabet jsfHp=new numUnitAlphabet(jsFellowJson["hp"].Value);
				numUnitAlphabet jsfHpValue=new numUnitAlphabet(jsFellowJson["hpValue"].Value);

				numUnitAlphabet jsfDamage=new numUnitAlphabet(jsFellowJson["damage"].Value);
				numUnitAlphabet jsfDamageValue=new numUnitAlphabet(jsFellowJson["damageValue"].Value);


				// Each stat point adds one hpValue to the base; base 100, hpValue 5 and 4 points
				// give 120.
				hp=jsfHp+jsfHpValue*statHp;

				var jsArmor=CDTables.instance.GetData("equip/armorInfo");
				jsFellowLv=CDTables.instance.GetData("tables/user/player/armorLv");
				int armorLv= jsFellowLv.AsInt-1;


				byFellowArray = jsArmor.AsArray;
				// Clamps a level past the table to the last row; dungeons then force row 0 anyway.
				if(byFellowArray.Count <= armorLv)
				{
					armorLv=byFellowArray.Count-1 ;
				}
				
				if(gameMgr.instance.isDungeon)
					armorLv=0;
				// fellowPer is a percentage; 50 gives a factor of 1.5.
				float c_per=byFellowArray[armorLv]["fellowPer"].AsFloat/100.0f+1.0f;
				hp*=c_per;

				js["hp"].Value=hp.getNumToString();

				damage=jsfDamage+jsfDamageValue*statDamage;

				// Event bonus that applies only to saint-path fellow damage, before the weapon
				// factor.
				if(eventMgr.instance.currentEventStep==eventMgr.EEVENTSTEP.eventStep2 && eventMgr.instance.eventStep1Day==5)
					damage*=1.3f;


				var jsWeapon=CDTables.instance.GetData("equip/weaponInfo");
				jsFellowLv=CDTables.instance.GetData("tables/user/player/weaponLv");
				int wepLv= jsFellowLv.AsInt-1;
				
				
				byFellowArray = jsWeapon.AsArray;
				if(byFellowArray.Count <= wepLv)
				{
					wepLv=byFellowArray.Count-1 ;
				}
				if(gameMgr.instance.isDungeon)
					wepLv=0;
				
				float w_per=byFellowArray[wepLv]["fellowPer"].AsFloat/100.0f+1.0f;
				damage*=w_per;
				
				js["damage"].Value=damage.getNumToString();

				// Critical and skill chance grow linearly by their per-point value, with no relic
				// bonuses on this path.
				float critical=jsFellowJson["critical"].AsFloat+jsFellowJson["criticalValue"].AsFloat*statCritical;
				js["critical"].AsFloat=critical;
				
				float skillChance=jsFellowJson["skillChance"].AsFloat+jsFellowJson["skillChanceValue"].AsFloat*statSkillChance;
				js["skillChance"].AsFloat=skillChance;


			}
		
		
		
		}
		return js;
	}

	/// <summary>
	/// Gets the fellow hp.
	/// </summary>
	/// <returns>The fellow hp.</returns>
	/// <param name="name">Name.</param>
	/// <param name="level">Level.</param>
	/// <param name="upgradeLevel">Upgrade level.</param>
	/// <param name="realGrade">Real grade.</param>
	/// <param name="baseGrade">Base grade.</param>
	public numUnitAlphabet getFellowHp(string name,int level,int upgradeLevel,int realGrade,int baseGrade)
	{

		// Result is (base hp + growth) × (1 + upgrade%) × (mode bonus + grade percent − 1) × (1 +
		// armor fellowPer × charisma factor).
		string effectName=string.Empty;
		float effectPer=0.0f;

		// Only an hpAdd property effect contributes here; other effects leave effectPer at 0.
		if(realGrade>=5)
		{
			effectName=jsFellowState[name]["propertyEffect"].Value;
			
			float setPer=jsFellowStatePropertyEffect[effectName]["perValue"].AsFloat;
			if(effectName.Equals("hpAdd"))
			{
				effectPer=setPer/100.0f;
			}
		}

		//무기의 레벨과 방어구 레벨을 곱해서 장비의 배수를 가져온다.
		var js=CDTables.instance.GetData("equip/armorInfo");
		DMSimpleJSON.JSONNode jsPlayerArmorLv=CDTables.instance.GetData("tables/user/player/armorLv");

		DMSimpleJSON.JSONArray byArray = js.AsArray;
		
		//2015.12.31 과부화 방지 코드
		int levelArmor= jsPlayerArmorLv.AsInt-1;
		// Clamps an armor level past the table to the last row so that the index stays valid.
		if(byArray.Count <= levelArmor)
		{
			levelArmor=byArray.Count-1 ;
		}
		
		if(gameMgr.instance.isDungeon)
			levelArmor=0;
		
		DMSimpleJSON.JSONNode jsChaLv=CDTables.instance.GetData("tables/user/stateInfo/stateCha");
		DMSimpleJSON.JSONNode jsStatInfo=CDTables.instance.GetData("stateInfo/stateCha");
		DMSimpleJSON.JSONArray byParray=jsStatInfo.AsArray;
		float ratePer=1.0f;
		// Charisma scales the armor's fellow percent; fellowPer 40 with a charisma value of 25
		// gives 0.4 × 1.25 = 0.5.
		if(jsChaLv.AsInt>0)
		ratePer= byParray[jsChaLv.AsInt-1]["value"].AsFloat/100.0f+1.0f; 
		
		float ArmorPer = byArray[levelArmor]["fellowPer"].AsFloat/100.0f;
		ArmorPer*=ratePer;

		numUnitAlphabet hpJson = new numUnitAlphabet(jsFellowState[name]["hp"].Value);		
		numUnitAlphabet hpResult=new numUnitAlphabet();


		
		int multiNumber=jsFellowState[name]["hpValue"].AsInt ;

		int maxLevel=jsFellowState[name]["maxLevel"].AsInt;
		int totalMulti=0;
		int g=1;




		// Each grade step from baseGrade below realGrade adds a full maxLevel of growth at a rising
		// multiplier g, and the current level then uses the final g. Example: hpValue 10, maxLevel
		// 20, baseGrade 1, realGrade 3, level 4 gives 10*1*20 + 10*2*20 + 10*3*5 = 750.
		int j=baseGrade;
		while(j < realGrade)
		{
			totalMulti+= (multiNumber*g*maxLevel);
			j++;
			g++;
		}


		totalMulti+= (multiNumber*g*(level+1));//레벨의 따른 배율 곱해줌

		// This local shadows the upgradeValue field; each upgrade level adds fellowGradeUpValue
		// percent.
		float upgradeValue=globalGameData.fellowGradeUpValue*upgradeLevel/100.0f;

		//펠로우  hp % 추가획득
		float fellowAddHpUp=1.0f;
		
		// Outside dungeons the base is the relic HP multiplier instead of 1.0; teamHpUp is added
		// in every mode.
		if(!gameMgr.instance.isDungeon)
		{
			fellowAddHpUp=relicManager.instance.fellowHpPlusPer;
		}

		fellowAddHpUp+=relicManager.instance.teamHpUp;
		if(gameMgr.instance.isDungeon && dungeonManager.instance._isPackageDungeon)
		{
			fellowAddHpUp+=relicManager.instance.packageDunFellowHpPlusPer;
			
			jsStatInfo=CDTables.instance.GetData("tables/user/cartoonNormalDungeon/"+dungeonManager.instance._saintDungeonName);
			int currentEnterCount=1;
			
			if(dungeonManager.instance._hardMode)
				currentEnterCount=jsStatInfo["hardCurrentEnterCount"].AsInt;
			else
				currentEnterCount=jsStatInfo["currentEnterCount"].AsInt;
			
			float plusPer=currentEnterCount*relicManager.instance.packageDunEnterAddHpPlusPer;
			fellowAddHpUp+=plusPer;
		}

		if(gameMgr.instance.isDungeon && dungeonManager.instance._isSaintDungeon)
		{
			fellowAddHpUp+=relicManager.instance.saintDunFellowHpPlusPer;//10/09 영웅 상향에 순사모드 펠로우 증가 추가
		}

		
		//펠로우 등급당 총 오른 수치
		hpResult.setStringToNum(totalMulti.ToString());

		// With no buffs fellowHpPlusPer is 1.0, so grade 3 doubles it to 2.0 and grade 4 triples
		// it to 3.0; grades above 4 are unchanged.
		float totalGradePercent=effectPer+fellowHpPlusPer;



		switch (baseGrade) {
		case 1:
		case 2:
			break;
		case 3:
			totalGradePercent*=2.0f;
			break;
		case 4:
			totalGradePercent*=3.0f;
			break;
		}

		// The −1 removes one of the two 1.0 bases; a mode bonus of 1.0 and a grade percent of 1.0
		// give a factor of 1.0, while grade 3 gives 2.0.
		hpResult=(hpJson+hpResult)*(upgradeValue+1.0f)*(fellowAddHpUp+totalGradePercent-1.0f)*(ArmorPer+1.0f);
		
		return hpResult;
	}

	/// <summary>
	/// Gets the fellow damage.
	/// </summary>
	/// <returns>The fellow damage.</returns>
	/// <param name="name">Name.</param>
	/// <param name="level">Level.</param>
	/// <param name="upgradeLevel">Upgrade level.</param>
	/// <param name="realGrade">Real grade.</param>
	/// <param name="baseGrade">Base grade.</param>
	public numUnitAlphabet getFellowDamage(string name,int level,int upgradeLevel,int realGrade,int baseGrade)
	{
		// Same structure as getFellowHp, but with the weapon instead of armor, damageAdd as the
		// property effect and mission-based bonuses outside dungeons.
		string effectName=string.Empty;
		float effectPer=0.0f;
		
		if(realGrade>=5)
		{
			effectName=jsFellowState[name]["propertyEffect"].Value;
			
			float setPer=jsFellowStatePropertyEffect[effectName]["perValue"].AsFloat;
			if(effectName.Equals("damageAdd"))
			{
				effectPer=setPer/100.0f;
			}
		}

		//무기의 레벨과 방어구 레벨을 곱해서 장비의 배수를 가져온다.
		DMSimpleJSON.JSONNode jsWepParameter=CDTables.instance.GetData("equip/weaponInfo");
		DMSimpleJSON.JSONNode jsPlayerWearLevel=CDTables.instance.GetData("tables/user/player/weaponLv");
		DMSimpleJSON.JSONArray byArray = jsWepParameter.AsArray;



		int levelWeapon= jsPlayerWearLevel.AsInt-1;
		
		// Clamps a weapon level past the table to the last row so that the index stays valid.
		if(byArray.Count <= levelWeapon)
		{
			levelWeapon=byArray.Count-1 ;
		}
		
		if(gameMgr.instance.isDungeon)
			levelWeapon=0;

		DMSimpleJSON.JSONNode jsChaLv=CDTables.instance.GetData("tables/user/stateInfo/stateCha");
		DMSimpleJSON.JSONNode jsStatInfo=CDTables.instance.GetData("stateInfo/stateCha");
		DMSimpleJSON.JSONArray byParray=jsStatInfo.AsArray;
		float ratePer=1.0f;
		if(jsChaLv.AsInt>0)
		ratePer= byParray[jsChaLv.AsInt-1]["value"].AsFloat/100.0f+1.0f; 
		
		float weapnPer = byArray[levelWeapon]["fellowPer"].AsFloat/100.0f;
		weapnPer*=ratePer;
		
		numUnitAlphabet damageJson = new numUnitAlphabet(jsFellowState[name]["damage"].Value);
		

		
		numUnitAlphabet damage=new numUnitAlphabet();

		
		int damageMulti=jsFellowState[name]["damageValue"].AsInt;

		int maxLevel=jsFellowState[name]["maxLevel"].AsInt;
		int totalMulti=0;
		int g=1;
		
		int j=baseGrade;
		while(j < realGrade)
		{
			totalMulti+= (damageMulti*g*maxLevel);
			j++;
			g++;
		}
		
		
		totalMulti+= (damageMulti*g*(level+1));//레벨의 따른 배율 곱해줌

		
		float upgradeValue=globalGameData.fellowGradeUpValue*upgradeLevel/100.0f;
		
		damage.setStringToNum(totalMulti.ToString());

		//펠로우 데미지 추가

		float fellowAddDamageUp=1.0f;
		
		if(!gameMgr.instance.isDungeon)
		{
			// Unlike the player formula, every mission step here adds, because the relic base
			// already has 1.0 removed; mission 2 sums the relic base, Plus1, Plus10 and Plus20.
			fellowAddDamageUp=relicManager.instance.fellowDamagePlusPer-1.0f;
			if(gameMgr.instance.currentMission>=0)
				fellowAddDamageUp+=relicManager.instance.fellowStageDamagePlus1Per;
			if(gameMgr.instance.currentMission>=1)
				fellowAddDamageUp+=relicManager.instance.fellowStageDamagePlus10Per;
			if(gameMgr.instance.currentMission>=2)
				fellowAddDamageUp+=relicManager.instance.fellowStageDamagePlus20Per;
			if(gameMgr.instance.currentMission>=3)
				fellowAddDamageUp+=relicManager.instance.fellowStageDamagePlus30Per;
			if(gameMgr.instance.currentMission>=7)
				fellowAddDamageUp+=relicManager.instance.fellowStageDamagePlus70Per;
				
		}



		if(gameMgr.instance.isDungeon && dungeonManager.instance._isPackageDungeon)
		{
			fellowAddDamageUp+=relicManager.instance.packageDunFellowdamagePlusPer;

			jsStatInfo=CDTables.instance.GetData("tables/user/cartoonNormalDungeon/"+dungeonManager.instance._saintDungeonName);
			int currentEnterCount=1;
			
			if(dungeonManager.instance._hardMode)
				currentEnterCount=jsStatInfo["hardCurrentEnterCount"].AsInt;
			else
				currentEnterCount=jsStatInfo["currentEnterCount"].AsInt;
			
			float plusPer=currentEnterCount*relicManager.instance.packageDunEnterAddDamagePlusPer;
			fellowAddDamageUp+=plusPer;
		}

		if(gameMgr.instance.isDungeon && dungeonManager.instance._isSaintDungeon)
		{
			fellowAddDamageUp+=relicManager.instance.saintDunFellowDamagePlusPer;//10/09 영웅 상향에 순사모드 펠로우 증가 추가
		}

		if(gameMgr.instance.isDungeon)
		{
			// The team bonus is added once for either dungeon kind.
			if(dungeonManager.instance._isSaintDungeon ||dungeonManager.instance._isPackageDungeon )	
			{
				fellowAddDamageUp+=relicManager.instance.dungeonTeamDamagePlusPer;
			}
		}

		float totalGradePercent=effectPer+fellowDamagePlusPer;
		
		switch (baseGrade) {
		case 1:
		case 2:
			break;
		case 3:
			totalGradePercent*=2.0f;
			break;
		case 4:
			totalGradePercent*=3.0f;
			break;
		}
		

		// Final damage follows the HP shape: the growth sum and base are scaled by the upgrade, by
		// the mode bonus plus grade percent minus 1, and by the weapon factor.
		damage=(damageJson+damage)*(upgradeValue+1.0f)*(fellowAddDamageUp+totalGradePercent-1.0f)*(weapnPer+1.0f);
		
		return damage;
	}

	/// <summary>
	/// Gets the fellow critical.
	/// </summary>
	/// <returns>The fellow critical.</returns>
	/// <param name="name">Name.</param>
	/// <param name="upgradeLevel">Upgrade level.</param>
	public float getFellowCritical(string name,int upgradeLevel)
	{

		// Each upgrade level adds criticalValue; a base of 5, criticalValue 0.5 and 4 upgrades
		// give 7 before the fellow buff and relic rates are added.
		float plus=jsFellowState[name]["criticalValue"].AsFloat*upgradeLevel;
		float total=jsFellowState[name]["critical"].AsFloat ;



		return  total+plus+fellowCriticalRatePlusPer+relicManager.instance.fellowCriticalRatePlusPer;
	}

	/// <summary>
	/// Gets the fellow skill chance.
	/// </summary>
	/// <returns>The fellow skill chance.</returns>
	/// <param name="name">Name.</param>
	/// <param name="upgradeLevel">Upgrade level.</param>
	public float getFellowSkillChance(string name,int upgradeLevel)
	{
		// Skill chance grows only with upgrade level and receives no buff or relic bonus.
		float plus=jsFellowState[name]["skillChanceValue"].AsFloat*upgradeLevel;
		float total=jsFellowState[name]["skillChance"].AsFloat ;
		
		return  total+plus;
	}


	/// <summary>
	/// Restarts every bonus field from its neutral value and then stacks effects from each owned
	/// fellow, so calling it repeatedly does not accumulate. Grade 4 and above applies a
	/// have-effect to the hero and gold fields; grade 6 and above applies a buff to the fellow
	/// fields only when combat is 1.
	/// </summary>
	public void updateFellowStat()
	{
		stageClearGoldUpAdd=1.0f;
		characterCriticalRatePlusPer=0.0f;
		characterCriticalDamagePlusPer=0.0f;
		characterDamagePlusPer=0.0f;
		characterHpPlusPer=0.0f;
		
		
		fellowHpPlusPer=1.0f;
		fellowDamagePlusPer=1.0f;
		fellowCriticalRatePlusPer=0.0f;
		fellowCriticalDamagePlusPer=0.0f;
		fellowAttackSpeedPlusPer=1.0f;
		
		
		DMSimpleJSON.JSONNode js=CDTables.instance.GetData("tables/user/fellowInfo/fellowList");
		DMSimpleJSON.JSONArray byArray = js.AsArray;
		
		int realGrade=0;
		float per=0.0f;
		int attended=0;

		string prefab=string.Empty;
		string haveName=string.Empty;
		string propertyName=string.Empty;
		string fellowName=string.Empty;



		DMSimpleJSON.JSONNode jsFellowJson=null;
		int orgGrade=1;

		for(int i=0;i<byArray.Count;i++)
		{
			
			prefab=byArray[i]["prefab"].Value;
			realGrade=byArray[i]["grade"].AsInt;
			attended=byArray[i]["combat"].AsInt;

			jsFellowJson=jsFellowState[prefab];

			// Owned entries whose prefab has no row in the fellow table are skipped.
			if(jsFellowJson==null)
				continue;

			// Effect scaling uses the fellow's grade from the base table, not its owned grade.
			orgGrade=jsFellowJson["grade"].AsInt;
			
			if(realGrade>=4)
			{
			haveName=jsFellowState[prefab]["haveEffect"].Value;
			
			per=jsFellowStateHaveEffect[haveName]["perValue"].AsFloat;
			
			setSGradeEffect(haveName,per,orgGrade);
			}
			if(realGrade>=5)
			{
			propertyName=jsFellowState[prefab]["propertyEffect"].Value;			
			per=jsFellowStatePropertyEffect[propertyName]["perValue"].AsFloat;
			}
			if(realGrade>=6 && attended==1)
			{
			fellowName=jsFellowState[prefab]["fellowBufEffect"].Value;
			per=jsFellowStateFellowBufEffect[fellowName]["value"].AsFloat;
			
			setUGradeEffect(fellowName,per,orgGrade);
			}
		}
	
	}

	/// <summary>
	/// per is doubled for base grade 3 and tripled for grade 4, then scaled by the relic
	/// haveEffect. heroCritical adds raw points, and the other effects add per/100; per 5 at grade
	/// 3 with haveEffect 1.0 adds 0.10 to characterDamagePlusPer.
	/// </summary>
	void setSGradeEffect(string name,float per,int baseGrade)
	{
		switch (baseGrade) {
		case 1:
		case 2:
			break;
		case 3:
			per*=2.0f;
			break;
		case 4:
			per*=3.0f;
			break;
		}



		per*=relicManager.instance.haveEffect;


		// Names are matched exactly, and an unknown name changes nothing.
		switch (name) {
		case "goldAdd":
			stageClearGoldUpAdd += (per / 100.0f);
			break;
		case "heroCritical":
			characterCriticalRatePlusPer+= per;
			break;
		case "heroCriticalDamage":
			characterCriticalDamagePlusPer += (per / 100.0f);
			break;
		case "heroDamage":
			characterDamagePlusPer+= (per / 100.0f);
			break;
		case "heroHp":
			characterHpPlusPer += (per / 100.0f);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Turns the grade-scaled percent into a factor; per 10 at grade 4 becomes 30, so the factor is
	/// 1.3. moveSpeed is multiplied by it, and attackSpeed is divided by it.
	/// </summary>
	void setRGradeEffect(string name,DMSimpleJSON.JSONNode data,float per,int baseGrade)
	{
		numUnitAlphabet temp=new numUnitAlphabet();
		float baseSpeed=0;

		switch (baseGrade) {
		case 1:
		case 2:
			break;
		case 3:
			per*=2.0f;
			break;
		case 4:
			per*=3.0f;
			break;
		}
		per=1.0f+per/100.0f;


		switch (name) {
		case "moveSpeed":

			baseSpeed=data["moveSpeed"].AsFloat;
		
			baseSpeed*=per;
			data["moveSpeed"].AsFloat=baseSpeed;
		
			break;
		case "attackSpeed":

			data["attackSpeed"].AsFloat/=per;
			
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Grade-scales per, then multiplies it by the relic fellowBufEffect. CriticalAdd adds raw
	/// points, and the other buffs add per/100 to fields whose neutral value is 1.0 or 0.
	/// </summary>
	void setUGradeEffect(string name,float per,int baseGrade)
	{
		switch (baseGrade) {
		case 1:
		case 2:
			break;
		case 3:
			per*=2.0f;
			break;
		case 4:
			per*=3.0f;
			break;
		}

		per*=relicManager.instance.fellowBufEffect;
		
		// Names are case-sensitive, and an unmatched name adds nothing.
		switch (name) {
		case "damageAdd":
			fellowDamagePlusPer += per / 100.0f;
			break;
		case "CriticalAdd":
			fellowCriticalRatePlusPer += per ;
			break;
		case "CriticalDamageAdd":
			fellowCriticalDamagePlusPer += per / 100.0f;
			break;
		case "hpAdd":
			fellowHpPlusPer += per / 100.0f;
			break;
		case "attackSpeed":
			fellowAttackSpeedPlusPer += per / 100.0f;
			break;
		default:
			break;
		}
	}
}
