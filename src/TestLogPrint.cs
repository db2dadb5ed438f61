/*
 * An on-screen debug log: a singleton found in the scene keeps recent lines and joins them with
 * newlines into a UI Text. Lines are recorded only while the static SHOW_DEBUG flag is on, and the
 * same flag toggles whether the text object is visible.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TestLogPrint : MonoBehaviour {
    private const int LOG_TEXTLINE_LIMIT = 30;
	public GameObject TextObject;

	private Text _printedText;
	private List<string> _logTextList;

	private static bool _debug = false;
	public static bool SHOW_DEBUG {
		get {
		    return _debug;
		}

		set {
		    _debug = value;
		    // Visibility changes only after init has run and found a Text component; otherwise
		    // init applies the flag later.
		    if (_instance != null && _instance._printedText != null)
			    _instance.TextObject.SetActive(value);
		}
	}

	private static GameObject _container;
	private static TestLogPrint _instance;

	public static TestLogPrint instance {
		get {
			if (_instance == null) {
				// Relies on a TestLogPrint already present in the scene, whose GameObject is then
				// kept across scene loads.
				_instance = (TestLogPrint)FindObjectOfType (typeof(TestLogPrint));
				
				_container = _instance.gameObject;
				DontDestroyOnLoad (_container);	

				_instance.init ();
			}

			return _instance;
		}
	}

	private void init() {
		_logTextList = new List<string> ();

		if (TextObject == null) {
	        // Falls back to the scene object named "LogText" when none was assigned in the
	        // inspector.
	        TextObject = GameObject.Find("LogText");
		}

		if(_printedText == null){
            _printedText = TextObject.GetComponent<Text >();
		}
		
        if (_printedText != null) {
            _printedText.text = "start app";
		    TextObject.SetActive(SHOW_DEBUG);
	    }
	}

	public void Log(string logText) {
		if (logText == null) {
			return;
		}

	    if(SHOW_DEBUG == false) {
	    	return;
        }
        
		_logTextList.Add(logText);
		// Trimming happens after the add, so with a limit of 30 the list holds at most 29 lines
		// and the oldest is dropped first.
		if(_logTextList.Count >= LOG_TEXTLINE_LIMIT){
			_logTextList.RemoveAt(0);
		}
		
		if (_printedText != null) {
			string showStr = String.Join("\n",_logTextList.ToArray());
			_printedText.text = showStr;
		}
	}
}
