using UnityEngine;

/// <summary>
/// Dresses the hero's Spine skeleton (the one its animationMgr plays): the weapon and armor slots
/// show the attachment of the chosen skin index ("weapon_01" … for index 1 …).
/// </summary>
public class MadSpineAttachmentControl : MonoBehaviour {

	int _weaponSkinIndex;
	int _armorSkinIndex;

	public int WeaponSkinIndex
	{
		get { return _weaponSkinIndex; }
		set
		{
			_weaponSkinIndex = value;
			setAttachment("weapon", value);
		}
	}

	public int ArmorSkinIndex
	{
		get { return _armorSkinIndex; }
		set
		{
			_armorSkinIndex = value;
			setAttachment("armor", value);
		}
	}

	void setAttachment(string slotName, int index)
	{
		GetComponent<animationMgr>()._skeletonAni.skeleton.SetAttachment(slotName, string.Format("{0}_{1:00}", slotName, index));
	}
}
