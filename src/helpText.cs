/*
 * Shows a rotating help line: Start reads a list of translation keys from the table data, then a
 * coroutine sets the label to the current language's text for the next key every three seconds,
 * wrapping back to the first.
 */
using UnityEngine;
using System.Collections;
using DMSimpleJSON;

public class helpText : MonoBehaviour {

	public UILabel helpLabel;
	JSONArray helpTextArray;
	int textCount;
	int index = 0;
	// Use this for initialization
	void Start () {

		string AssetFilePath = "/DB/string/helpText";
		// Dropping the first four characters turns "/DB/string/helpText" into the key
		// "string/helpText".
		string address = AssetFilePath.Substring(4);
		JSONNode jsonObject = CDTables.instance.GetData (address);
		helpTextArray = jsonObject.AsArray;
		textCount = helpTextArray.Count;

		StartCoroutine (helpTextStart());
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	IEnumerator helpTextStart(){
		while (true) {
			yield return new WaitForSeconds(3);

			if(helpTextArray == null || helpLabel == null)
				yield break;
			helpLabel.text = CDTables.rootJson ["language"] ["arrayTranslation"] [helpTextArray [index]] [globalGameData.getLanguage()].Value;

			index++;
			if(textCount <= index)
				index = 0;
		}
	}
}
