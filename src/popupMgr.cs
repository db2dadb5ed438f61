using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps popoupNameList: the names of the open popups, oldest first, so Android Back closes the
/// last one opened and a story scene can move them aside. A popup is an object instantiated at
/// the scene's top (or under "root") whose name holds "Popup"; it is listed once active and
/// dropped when it is disabled or destroyed. Lookups go through GameObject.Find by name.
/// </summary>
public class popupMgr : MonoBehaviour {
	private static popupMgr _instance = null;
	public static popupMgr instance
	{
		get
		{
			if (_instance == null)
				_instance = new GameObject("popupMgr", typeof(popupMgr)).GetComponent<popupMgr>();
			return _instance;
		}
	}

	public List<string> popoupNameList = new List<string>();
	HashSet<GameObject> listed = new HashSet<GameObject>();

	void Awake()
	{
		_instance = this;
		findPopups();
	}

	void LateUpdate()
	{
		findPopups();
	}

	void findPopups()
	{
		foreach (GameObject go in FindObjectsOfType<GameObject>())
		{
			Transform parent = go.transform.parent;
			bool top = parent == null || (parent.parent == null && parent.name == "root");
			if (!top || !go.name.Contains("Popup") || !go.activeInHierarchy || listed.Contains(go))
				continue;
			go.AddComponent<openPopup>();
			listed.Add(go);
			popoupNameList.Add(go.name);
		}
	}

	/// <summary>
	/// Marks a listed popup; takes it off the list when the popup closes.
	/// </summary>
	public class openPopup : MonoBehaviour {
		bool closed = false;

		void OnDisable()
		{
			close();
		}

		void OnDestroy()
		{
			close();
		}

		// A marker closes once; the popup gets a new one when it shows again.
		void close()
		{
			if (closed)
				return;
			closed = true;
			if (_instance != null && _instance.listed.Remove(gameObject))
				_instance.popoupNameList.Remove(name);
			Destroy(this);
		}
	}
}
