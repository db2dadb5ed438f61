/*
 * Menu scene that wires three panel buttons to scene loads and logs each screen through the
 * inspector-assigned _ga, which must be set before Start runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class DsUnityBaseSample : MonoBehaviour {

	private Button _btnSocialSample;
	private Button _btnIAPSample;
	private Button _btnDsPluginSample;

	public GoogleAnalyticsV4 _ga;

	void Awake(){
		initUi ();
	}

	void Start()
	{
		_ga.LogScreen ("DsUnityBaseSample");
	}

	void initUi(){
		string uiName = "Panel/btnSocialSample";
		Transform trm = transform.Find (uiName);
		_btnSocialSample = trm.GetComponent<Button> ();
		_btnSocialSample.onClick.AddListener (onButtonSocialSample);
		
		uiName = "Panel/btnIAPSample";
		trm = transform.Find (uiName);
		_btnIAPSample = trm.GetComponent<Button> ();
		_btnIAPSample.onClick.AddListener (onButtonIAPSample);

		uiName = "Panel/btnDsPluginSample";
		trm = transform.Find (uiName);
		_btnDsPluginSample = trm.GetComponent<Button> ();
		_btnDsPluginSample.onClick.AddListener (onButtonDsPluginSample);
	}

	void onButtonSocialSample(){
		UnityEngine.SceneManagement.SceneManager.LoadScene ("MadSocial_sample");
		// LoadScene finishes on a later frame, so these logging calls still run on this object
		// before it is unloaded.
		_ga.LogScreen ("MadSocial_sample");
		_ga.StartSession ();
	}

	void onButtonIAPSample(){
		UnityEngine.SceneManagement.SceneManager.LoadScene ("iapsample");
		_ga.LogScreen ("iapsample");
	}

	void onButtonDsPluginSample(){
		UnityEngine.SceneManagement.SceneManager.LoadScene ("DsPluginSample");
		_ga.LogScreen ("DsPluginSample");
	}
}
