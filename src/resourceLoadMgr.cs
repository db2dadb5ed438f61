using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Loads the game scene's prefabs from Resources and keeps them by name: characters under
/// prefab/character, effects under prefab/effect, the fellow upgrade panel under prefab/popup.
/// It also pools the two effects shown most often, the stone damage effect and the floating
/// reward text, so they are not instantiated on every use. Lives with the game scene.
/// </summary>
public class resourceLoadMgr : MonoBehaviour {
	private static resourceLoadMgr _instance = null;

	/// <summary>Set when the app quits, so nothing is created while objects are torn down.</summary>
	public static bool notCreate = false;

	public static resourceLoadMgr instance
	{
		get
		{
			if (_instance == null && !notCreate)
				_instance = new GameObject("resourceLoadMgr", typeof(resourceLoadMgr)).GetComponent<resourceLoadMgr>();
			return _instance;
		}
	}

	public GameObject player;
	public GameObject playerPastLife;
	public GameObject gargoyle;
	public GameObject fellowUpgrade;
	public GameObject uiEffect;

	const int poolSize = 5;
	GameObject damageEffect;
	GameObject getUpText;
	Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
	List<GameObject> damageEffectPool = new List<GameObject>();
	List<GameObject> getUpTextPool = new List<GameObject>();

	void Awake()
	{
		_instance = this;
		player = getPrefab("player");
		playerPastLife = getPrefab("playerPastLife");
		gargoyle = getPrefab("gargoyle");
		fellowUpgrade = Resources.Load("prefab/popup/fellowUpgrade") as GameObject;
		uiEffect = Resources.Load("prefab/effect/uiEffect") as GameObject;
		damageEffect = Resources.Load("prefab/effect/damageEffect") as GameObject;
		getUpText = Resources.Load("prefab/effect/getUpText") as GameObject;
	}

	/// <summary>
	/// A character prefab by name, or null when there is none.
	/// </summary>
	public GameObject getPrefab(string name)
	{
		GameObject prefab;
		if (!prefabs.TryGetValue(name, out prefab))
		{
			prefab = Resources.Load("prefab/character/" + name) as GameObject;
			prefabs[name] = prefab;
		}
		return prefab;
	}

	/// <summary>
	/// Fills both pools; the game scene calls it once its tables are read. A pool that runs dry
	/// makes more items, and used items come back to it.
	/// </summary>
	public void initPool()
	{
		damageEffectPool.Clear();
		getUpTextPool.Clear();
		for (int i = 0; i < poolSize; i++)
		{
			damageEffectPool.Add(make(damageEffect, null));
			getUpTextPool.Add(make(getUpText, "/root/UI Root"));
		}
	}

	public GameObject getDamageEffectItem()
	{
		return take(damageEffectPool, damageEffect, null);
	}

	/// <summary>
	/// Hands the effect back once its animation, time seconds long, has played.
	/// </summary>
	public void setDamageEffectItem(GameObject go, float time)
	{
		StartCoroutine(giveBack(damageEffectPool, go, time));
	}

	/// <summary>
	/// The floating text lives under the UI root, where its position is set.
	/// </summary>
	public GameObject getgetUpTextItem()
	{
		return take(getUpTextPool, getUpText, "/root/UI Root");
	}

	public void setgetUpTextItem(GameObject go)
	{
		go.SetActive(false);
		getUpTextPool.Add(go);
	}

	GameObject take(List<GameObject> pool, GameObject prefab, string parentPath)
	{
		// Items destroyed with their parent (a scene change) or never made are dropped.
		pool.RemoveAll(x => x == null);
		GameObject go;
		if (pool.Count > 0)
		{
			go = pool[pool.Count - 1];
			pool.RemoveAt(pool.Count - 1);
		}
		else
		{
			go = make(prefab, parentPath);
		}
		if (go != null)
			go.SetActive(true);
		return go;
	}

	/// <summary>
	/// A new inactive item, or null when the prefab is missing.
	/// </summary>
	GameObject make(GameObject prefab, string parentPath)
	{
		if (prefab == null)
			return null;
		GameObject go = Instantiate(prefab);
		go.name = prefab.name;
		GameObject parent = parentPath == null ? null : GameObject.Find(parentPath);
		if (parent != null)
			go.transform.parent = parent.transform;
		go.SetActive(false);
		return go;
	}

	IEnumerator giveBack(List<GameObject> pool, GameObject go, float time)
	{
		yield return new WaitForSeconds(time);
		if (go != null)
		{
			go.SetActive(false);
			pool.Add(go);
		}
	}
}
