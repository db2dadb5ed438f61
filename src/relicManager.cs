/*
 * Awake computes the bonuses once, and relicUpdate recomputes them from the user's relic data and
 * the relic table, so every public field reflects the data only as of the last relicUpdate call.
 * relicUpdate first puts every field back to its base value, then passes each valid relic's value
 * at its level to addRelic. addRelic picks the field from the table index and adds to it. Other
 * code reads the fields through instance.
 */
using UnityEngine;
using DMSimpleJSON;

/// <summary>
/// The relic bonuses, summed over the user's relics (tables/user/relic, keyed by relicArray
/// index) with the table's value at the relic's level: initValue + upgradeValue * (lv - 1), the
/// number the relic list shows in its "{0}" text. Percent bonuses become fractions (10 -> 0.1);
/// multipliers start at 1.0, additive bonuses at 0. Critical and deadly rates stay in percent
/// points; seconds and quest steps are whole numbers. The relic at each table index is listed in
/// addRelic; index 67 (auto skill) is handled by gameMgr.
/// </summary>
public class relicManager : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so it points at the relicManager that woke most recently.
	/// </summary>
	private static relicManager _instance = null;
	public static relicManager instance
	{
		get
		{
			// new GameObject with the component type runs Awake before the constructor returns,
			// which sets _instance and runs relicUpdate. The first access therefore returns
			// bonuses that are already computed, and the assignment here stores that same
			// component.
			if (_instance == null)
				_instance = new GameObject("relicManager", typeof(relicManager)).GetComponent<relicManager>();
			return _instance;
		}
	}

	// multipliers (1.0 = no relic)
	public float questGoldPlusPer, expPlusPer, mapaePlusPer, playerStatStr, playerStatCon;
	public float weaponAttackPlusPer, weaponUpgradePlusPer, eventCharacterDamagePlusPer;
	public float characterHpPlusPer, armorUpgradePlusPer, eventCharacterHpPlusPer;
	public float fellowDamagePlusPer, fellowHpPlusPer, haveEffect, fellowBufEffect;
	public float characterStageDamagePlus1Per, fellowStageDamagePlus1Per;
	public float saintStunBuffAddPer, saintPoisonBuffAddPer, saintFireBuffAddPer, saintIceBuffAddPer;
	// additive fractions (0 = no relic)
	public float characterStageDamagePlus10Per, characterStageDamagePlus20Per, characterStageDamagePlus30Per, characterStageDamagePlus70Per;
	public float fellowStageDamagePlus10Per, fellowStageDamagePlus20Per, fellowStageDamagePlus30Per, fellowStageDamagePlus70Per;
	public float autoAttackPlusPer, teamHpUp, dungeonTeamDamagePlusPer, playerMoveSpeed;
	public float packageDunPlayerDamagePlusPer, packageDunPlayerHpPlusPer, packageDunFellowdamagePlusPer, packageDunFellowHpPlusPer;
	public float packageDunEnterAddDamagePlusPer, packageDunEnterAddHpPlusPer;
	public float saintDunPlayerDamagePlusPer, saintDunPlayerHpPlusPer, saintDunFellowDamagePlusPer, saintDunFellowHpPlusPer, saintHeroAttackUp;
	// percent points
	public float characterCriticalRatePlusPer, characterDeadlyRatePlusPer, fellowCriticalRatePlusPer, fellowDeadlyRatePlusPer;
	// whole numbers
	public int summonSecAdd, questOpenStep;
	public int fireSkillCoolTimeMinus, iceSkillCoolTimeMinus, poisonSkillCoolTimeMinus, stunSkillCoolTimeMinus;

	void Awake()
	{
		_instance = this;
		relicUpdate();
	}

	/// <summary>
	/// Recomputes every bonus from the user's relics. A relic at lv 0, a key that is not a table
	/// index, or a user relic node that is not an object (the literal "null") adds nothing.
	/// </summary>
	public void relicUpdate()
	{
		// The reset is needed because addRelic only adds with +=. Without it, a second call would
		// count every relic twice: a 1.1 gold multiplier would become 1.2.
		questGoldPlusPer = expPlusPer = mapaePlusPer = playerStatStr = playerStatCon = 1f;
		weaponAttackPlusPer = weaponUpgradePlusPer = eventCharacterDamagePlusPer = 1f;
		characterHpPlusPer = armorUpgradePlusPer = eventCharacterHpPlusPer = 1f;
		fellowDamagePlusPer = fellowHpPlusPer = haveEffect = fellowBufEffect = 1f;
		characterStageDamagePlus1Per = fellowStageDamagePlus1Per = 1f;
		saintStunBuffAddPer = saintPoisonBuffAddPer = saintFireBuffAddPer = saintIceBuffAddPer = 1f;
		characterStageDamagePlus10Per = characterStageDamagePlus20Per = characterStageDamagePlus30Per = characterStageDamagePlus70Per = 0f;
		fellowStageDamagePlus10Per = fellowStageDamagePlus20Per = fellowStageDamagePlus30Per = fellowStageDamagePlus70Per = 0f;
		autoAttackPlusPer = teamHpUp = dungeonTeamDamagePlusPer = playerMoveSpeed = 0f;
		packageDunPlayerDamagePlusPer = packageDunPlayerHpPlusPer = packageDunFellowdamagePlusPer = packageDunFellowHpPlusPer = 0f;
		packageDunEnterAddDamagePlusPer = packageDunEnterAddHpPlusPer = 0f;
		saintDunPlayerDamagePlusPer = saintDunPlayerHpPlusPer = saintDunFellowDamagePlusPer = saintDunFellowHpPlusPer = saintHeroAttackUp = 0f;
		characterCriticalRatePlusPer = characterDeadlyRatePlusPer = fellowCriticalRatePlusPer = fellowDeadlyRatePlusPer = 0f;
		summonSecAdd = questOpenStep = 0;
		fireSkillCoolTimeMinus = iceSkillCoolTimeMinus = poisonSkillCoolTimeMinus = stunSkillCoolTimeMinus = 0;

		// The as casts give null when a path is missing or holds another node type. The early
		// return then leaves every bonus at its base value.
		JSONClass userRelic = CDTables.instance.GetData("tables/user/relic") as JSONClass;
		JSONArray relicArray = CDTables.instance.GetData("relicInfo/relicArray") as JSONArray;
		if (userRelic == null || relicArray == null)
			return;

		for (int i = 0; i < userRelic.Count; i++)
		{
			int index;
			// Worked example: key "3", lv 5, initValue 10, upgradeValue 2 gives 10 + 2 * 4 = 18,
			// so weaponAttackPlusPer becomes 1 + 0.18 = 1.18.
			int lv = userRelic[i]["lv"].AsInt;
			// The bounds check keeps relicArray[index] in range. Keys such as "abc", "-1" or one
			// past the table's end are skipped.
			if (!int.TryParse(userRelic.GetKey(i), out index) || index < 0 || index >= relicArray.Count || lv <= 0)
				continue;
			JSONNode row = relicArray[index];
			addRelic(index, row["initValue"].AsFloat + row["upgradeValue"].AsFloat * (lv - 1));
		}
	}

	void addRelic(int index, float value)
	{
		// per is the value as a fraction (18 -> 0.18). Percent-point and whole-number cases use
		// value itself.
		float per = value / 100f;
		// An index with no case here, such as 67, falls through and changes nothing.
		switch (index)
		{
		// Two table indices feed one field, so their bonuses add rather than multiply. Index 0 at
		// 10 and index 54 at 5 give 1 + 0.1 + 0.05 = 1.15, not 1.1 * 1.05.
		case 0: case 54: questGoldPlusPer += per; break;
		case 1: case 55: expPlusPer += per; break;
		case 2: case 60: mapaePlusPer += per; break;
		case 3: case 56: weaponAttackPlusPer += per; break;
		case 4: case 57: characterHpPlusPer += per; break;
		case 5: case 65: playerStatStr += per; break;
		case 6: case 66: playerStatCon += per; break;
		// Rates add the raw value: a relic value of 3 adds 3 percent points, not 0.03.
		case 7: case 61: characterCriticalRatePlusPer += value; break;
		case 8: characterDeadlyRatePlusPer += value; break;
		case 9: case 58: fellowDamagePlusPer += per; break;
		case 10: case 59: fellowHpPlusPer += per; break;
		case 11: case 62: fellowCriticalRatePlusPer += value; break;
		case 12: fellowDeadlyRatePlusPer += value; break;
		case 13: case 63: autoAttackPlusPer += per; break;
		case 14: case 64: teamHpUp += per; break;
		case 15: playerMoveSpeed += per; break;
		// The cast truncates toward zero, so a level value of 2.7 adds 2 steps. Each relic is
		// truncated on its own before summing: two relics at 1.5 add 2, not 3.
		case 16: questOpenStep += (int)value; break;
		case 17: summonSecAdd += (int)value; break;
		case 18: characterStageDamagePlus1Per += per; break;
		case 19: characterStageDamagePlus10Per += per; break;
		case 20: characterStageDamagePlus20Per += per; break;
		case 21: characterStageDamagePlus30Per += per; break;
		case 22: characterStageDamagePlus70Per += per; break;
		case 23: fellowStageDamagePlus1Per += per; break;
		case 24: fellowStageDamagePlus10Per += per; break;
		case 25: fellowStageDamagePlus20Per += per; break;
		case 26: fellowStageDamagePlus30Per += per; break;
		// Cool-time reductions are whole numbers summed per element. Nothing here bounds them, so
		// a large sum can exceed a skill's own cool time.
		case 27: fireSkillCoolTimeMinus += (int)value; break;
		case 28: iceSkillCoolTimeMinus += (int)value; break;
		case 29: poisonSkillCoolTimeMinus += (int)value; break;
		case 30: stunSkillCoolTimeMinus += (int)value; break;
		case 31: fellowStageDamagePlus70Per += per; break;
		case 32: weaponUpgradePlusPer += per; break;
		case 33: armorUpgradePlusPer += per; break;
		case 34: haveEffect += per; break;
		case 35: fellowBufEffect += per; break;
		case 36: dungeonTeamDamagePlusPer += per; break;
		case 37: packageDunPlayerDamagePlusPer += per; break;
		case 38: packageDunPlayerHpPlusPer += per; break;
		case 39: packageDunFellowdamagePlusPer += per; break;
		case 40: packageDunFellowHpPlusPer += per; break;
		case 41: packageDunEnterAddDamagePlusPer += per; break;
		case 42: packageDunEnterAddHpPlusPer += per; break;
		case 43: saintDunPlayerDamagePlusPer += per; break;
		case 44: saintDunPlayerHpPlusPer += per; break;
		case 45: saintDunFellowDamagePlusPer += per; break;
		case 46: saintDunFellowHpPlusPer += per; break;
		case 47: saintHeroAttackUp += per; break;
		case 48: saintStunBuffAddPer += per; break;
		case 49: saintPoisonBuffAddPer += per; break;
		case 50: saintFireBuffAddPer += per; break;
		case 51: saintIceBuffAddPer += per; break;
		case 52: eventCharacterDamagePlusPer += per; break;
		case 53: eventCharacterHpPlusPer += per; break;
		}
	}
}
