using UnityEngine;

/// <summary>
/// The boss part of a boss prefab: a boss fights with its attribute (the fellow table's
/// "attribute", the icon "attr_fire" for fire), which its skill deals and the saint buff matches.
/// </summary>
public class bossCtrl : MonoBehaviour {

	void Awake()
	{
		characterCtrl ctrl = GetComponent<characterCtrl>();
		string prefabName = name.Replace("(Clone)", string.Empty);
		string attribute = CDTables.instance.GetData("baseStateFellowList/arrayFellow")[prefabName]["attribute"].Value.Replace("attr_", string.Empty);
		characterCtrl.EATTRIBUTETYPE type;
		if(System.Enum.TryParse(attribute, out type))
		{
			ctrl._attribute = type;
		}
	}
}
