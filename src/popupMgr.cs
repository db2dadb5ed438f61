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
		foreach (Transform tr in FindObjectsOfType<Transform>())
		{
			bool top = tr.parent == null || (tr.parent.parent == null && tr.parent.name == "root");
			if (!top || !tr.name.Contains("Popup") || !tr.gameObject.activeInHierarchy || listed.Contains(tr.gameObject))
				continue;
			tr.gameObject.AddComponent<openPopup>();
			listed.Add(tr.gameObject);
			popoupNameList.Add(tr.name);
		}
	}

	/// <summary>
	/// Marks a listed popup; takes it off the list when the popup closes.
	/// </summary>
	public class openPopup : MonoBehaviour {
		void OnDisable()
		{
			close();
		}

		void OnDestroy()
		{
			close();
		}

		void close()
		{
			if (_instance != null && _instance.listed.Remove(gameObject))
				_instance.popoupNameList.Remove(name);
			Destroy(this);
		}
	}
}
