/*
 * Fights real characters in the asleep-gameMgr scene: Prefab puts characterCtrl and a player or
 * enemy script on a loaded character prefab, Spawn copies it under "game Root", and each test
 * registers the copies with gameMgr, runs the engine clock and checks the result. The last test
 * switches the current culture to German and back around one evasion read.
 */
using UnityEngine;
using Xunit;

public class FighterTests : GameMgrAsleep
{
	// A character prefab as the game's would carry it: its type and its targeting script.
	static GameObject Prefab(string name, characterCtrl.ECHARACTERTYPE type) {
		// Components are added to the loaded prefab itself, so every copy Instantiate makes
		// carries them with _cType already set.
		GameObject prefab = (GameObject)Resources.Load("prefab/character/" + name);
		prefab.AddComponent<characterCtrl>()._cType = type;
		if (type == characterCtrl.ECHARACTERTYPE.player)
			prefab.AddComponent<playerCtrl>()._characterCtrl = prefab.GetComponent<characterCtrl>();
		else
			prefab.AddComponent<enemyCtrl>();
		return prefab;
	}

	static GameObject Spawn(GameObject prefab, float x) {
		GameObject obj = (GameObject)UnityEngine.Object.Instantiate(prefab, new Vector3(x, 0, 0), Quaternion.identity);
		obj.transform.parent = GameObject.Find("game Root").transform;
		// In Unity, Instantiate names a copy after its prefab with a "(Clone)" suffix; here the
		// name is set back to the prefab's.
		obj.name = prefab.name;
		return obj;
	}

	[Fact]
	public void HeroAndEnemyMeetFightAndTheEnemyFalls() {
		((GameObject)Resources.Load("prefab/sound/SoundList")).AddComponent<soundMgr>();
		new GameObject("Main Camera").AddComponent<followCam>();

		GameObject hero = Spawn(Prefab("player", characterCtrl.ECHARACTERTYPE.player), -200);
		// The pools are how gameMgr knows both sides; the enemy leaving monsterPool is the sign
		// that it fell.
		gm.playerCharacterObj = hero.GetComponent<playerCtrl>();
		gm.playerPool.Add(hero);
		GameObject enemy = Spawn(Prefab("enemy1", characterCtrl.ECHARACTERTYPE.enemy), 200);
		gm.monsterPool.Add(enemy);
		characterCtrl heroCtrl = hero.GetComponent<characterCtrl>();

		// The hero starts 400 to the left of the enemy, so an x above -200 afterwards shows that
		// it advanced.
		Engine.Run(4f);

		Assert.Empty(gm.monsterPool);
		Assert.Contains(hero, gm.playerPool);
		float left = heroCtrl._hp / heroCtrl._totalHp;
		Assert.True(left > 0 && left < 1, "the hero was hit and stands: " + left);
		Assert.True(hero.transform.localPosition.x > -200);
	}

	[Fact]
	public void AHeroGoneDuringItsSkillLeavesNoSilenceLockShown() {
		((GameObject)Resources.Load("prefab/sound/SoundList")).AddComponent<soundMgr>();
		new GameObject("Main Camera").AddComponent<followCam>();
		// gameMgr's skill UI objects are plain new objects here, so the skill code has something
		// to switch on and off.
		gm.specialSkillBg = new GameObject("specialSkillBg");
		gm.skillSilinceLock = new GameObject("skillSilinceLock");
		gm.skillSilinceLock_width = new GameObject("skillSilinceLock_width");
		GameObject hero = Spawn(Prefab("player", characterCtrl.ECHARACTERTYPE.player), -200);
		Engine.Run(0.1f);

		hero.GetComponent<playerCtrl>().fireBtn("skillFire");
		Engine.Run(0.3f);
		Assert.True(gm.skillSilinceLock.activeSelf);
		// The hero is destroyed while its skill runs; the five seconds after that give the skill
		// time to end without it.
		UnityEngine.Object.Destroy(hero);
		Engine.Run(5f);

		Assert.False(gm.skillSilinceLock.activeSelf);
		Assert.False(gm.skillSilinceLock_width.activeSelf);
	}

	[Fact]
	public void TheHerosEvasionIsItsTableValueOnACommaDecimalDevice() {
		// With stateAgi "1" the expected evasion is 0.2. de-DE writes decimals with a comma, so
		// the check fails if the value passes through culture-dependent number text. The finally
		// puts the culture back for later tests.
		CDTables.instance.SetData("tables/user/stateInfo/stateAgi", "1");
		System.Globalization.CultureInfo old = System.Globalization.CultureInfo.CurrentCulture;
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try { Assert.Equal(0.2f, characterStateDataMgr.instance.getPlayerTotalEvasionState()); }
		finally { System.Globalization.CultureInfo.CurrentCulture = old; }
	}
}
