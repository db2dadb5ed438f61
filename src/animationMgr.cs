using UnityEngine;
using Spine.Unity;

/// <summary>
/// Plays one fighter's Spine animations on its SkeletonAnimation: idle, walk, attack, skills, the
/// former (intro) clips and death, turns it to its side, and spawns the level-up effect.
/// Clip lengths are returned in animation time; callers divide them by gameSpeed, the
/// skeleton's timeScale.
/// </summary>
public class animationMgr : MonoBehaviour {

	public enum ESKILLTYPE
	{
		none = 0,
		playerFireSpecialSkill,
		playerIceSpecialSkill,
		playerPoisonSpecialSkill,
		playerStunSpecialSkill,
		fire,
		ice,
		poison,
		stun,
	}

	public SkeletonAnimation _skeletonAni;

	void Awake()
	{
		skeletonAni();
	}

	// characterCtrl may ask before this component's own Awake has run.
	SkeletonAnimation skeletonAni()
	{
		if(_skeletonAni == null)
		{
			_skeletonAni = GetComponent<SkeletonAnimation>();
		}
		return _skeletonAni;
	}

	// Track 0 carries the body; track 1 carries a skill effect drawn over it.
	float setAni(int track, string aniName, bool loop)
	{
		return skeletonAni().state.SetAnimation(track, aniName, loop).endTime;
	}

	// A one-shot body clip that falls back to the idle loop when it ends.
	float setOnceAni(string aniName)
	{
		float endTime = setAni(0, aniName, false);
		skeletonAni().state.AddAnimation(0, "idle", true, 0);
		return endTime;
	}

	public void setIdleAni()
	{
		setAni(0, "idle", true);
	}

	public void setWalkAni()
	{
		setAni(0, "walk", true);
	}

	public float setAttackAni()
	{
		return setOnceAni("attack");
	}

	public void setCharacterSpecialSkillAni()
	{
		setOnceAni("skill");
	}

	/// <summary>
	/// The skill's effect on track 1: skillName picks a costume's variant of the effect (for
	/// example "fire_102"); an empty name plays the skill type's own effect.
	/// </summary>
	public float setSpecialSkillEffectAni(ESKILLTYPE type, string skillName)
	{
		string aniName = type.ToString();
		if(skillName.Length > 0)
		{
			aniName = string.Format("{0}_{1}", aniName, skillName);
		}
		return setAni(1, aniName, false);
	}

	public float setFormerAni()
	{
		return setOnceAni("former");
	}

	public float setformerLifeAni()
	{
		return setAni(0, "formerLife", false);
	}

	public float setDieAni()
	{
		return setAni(0, "die", false);
	}

	/// <summary>
	/// The art faces left, toward the player's side; flip turns it to face right.
	/// </summary>
	public void filpX(bool flip)
	{
		skeletonAni().skeleton.FlipX = flip;
	}

	/// <summary>
	/// A one-shot level-up effect at position, drawn at sorting order sortOrder (one above the
	/// model it celebrates); it removes itself when its clip ends.
	/// </summary>
	public GameObject levelUpEffect(Vector3 position, int sortOrder)
	{
		GameObject effect = Instantiate(resourceLoadMgr.instance.uiEffect, position, Quaternion.identity);
		effect.transform.parent = transform.parent;
		effect.transform.localScale = transform.localScale;
		effect.transform.position = position;
		SkeletonAnimation effectAni = effect.GetComponent<SkeletonAnimation>();
		effectAni.GetComponent<Renderer>().sortingOrder = sortOrder;
		Spine.TrackEntry track = effectAni.state.SetAnimation(0, "levelUp", false);
		Destroy(effect, track.endTime);
		return effect;
	}
}
