/*
 * Singleton that turns string ids into text for the current language and is kept across scenes.
 */
using UnityEngine;

public class stringMgr : MonoBehaviour {

    static stringMgr _instance = null;
    public static stringMgr instance
    {
        get{
            if(!_instance)
            {
                _instance = new GameObject("stringMgr", typeof(stringMgr)).GetComponent<stringMgr>();
            }
            return _instance;
        }
    }
        
	void Awake()
	{
		_instance = this;
	}
	
	// Use this for initialization
	void Start () {

        DMScene.DontDestroyOnScene(this.gameObject);
    }

    /// <summary>
    /// The id picks a translation key from the string table, and that key's arrayTranslation entry
    /// gives the text for globalGameData.getLanguage().
    /// </summary>
    public string getJsonToStringData(string str)
    {
        string strTarget = CDTables.rootJson["string"][str].Value;
        
        return CDTables.rootJson["language"]["arrayTranslation"][strTarget][globalGameData.getLanguage()].Value;
    }
}
