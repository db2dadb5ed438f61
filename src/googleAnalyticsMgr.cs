/*
 * Keeps one googleAnalyticsMgr reachable through instance, creating a host GameObject on first
 * access, and keeps that object across scene loads.
 */
using UnityEngine;

public class googleAnalyticsMgr : MonoBehaviour {

	public GoogleAnalyticsV4 _ga;
	static googleAnalyticsMgr _instance = null;

	//Start of instance
	public static googleAnalyticsMgr instance {
		get {
			if (_instance == null) {
				_instance = new GameObject ("googleAnalyticsMgr", typeof(googleAnalyticsMgr)).GetComponent<googleAnalyticsMgr> ();
			}
			return _instance;
		}
	}
	
	void Awake ()
	{
		// Awake replaces any earlier instance, so the latest woken component wins.
		_instance = this;
	}

	// Use this for initialization
	void Start () {
		DMScene.DontDestroyOnScene (gameObject);
	}
}
