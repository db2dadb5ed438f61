/*
 * Loading screen: shows a title image for the current language, locks portrait orientation, then
 * loads the cartoonDungeon scene asynchronously while a label shows the percentage.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class loading : MonoBehaviour {
	public UILabel loadingText;
	public UITexture titleImg;
	// Use this for initialization
	void Start () {
		setTitleImg();

		Screen.orientation = ScreenOrientation.Portrait;
		
		StartCoroutine (Load ());
	}

	void setTitleImg(){
		string langStr = string.Empty;

		// cn uses the tw image, and es, de, id and fr fall back to en; an unmatched value leaves
		// langStr empty, so the path ends in title_02_.
		switch(globalGameData.gameLanguageType){
		case globalGameData.languageType.kr:
			langStr = "kr";
			break;
		case globalGameData.languageType.en:
			langStr = "en";
			break;
		case globalGameData.languageType.jp:
			langStr = "jp";
			break;
		case globalGameData.languageType.cn:
			langStr = "tw";
			break;
		case globalGameData.languageType.tw:
			langStr = "tw";
			break;
		case globalGameData.languageType.es:
			langStr = "en";
			break;
		case globalGameData.languageType.de:
			langStr = "en";
			break;
		case globalGameData.languageType.id:
			langStr = "en";
			break;
		case globalGameData.languageType.fr:
			langStr = "en";
			break;
		default:
			break;
		}

		string imgPath = string.Format("titleImg/title_02_{0}",langStr);
		Texture texResource = Resources.Load (imgPath, typeof(Texture)) as Texture;
		
		titleImg.mainTexture = texResource;
	}
	
	// Load scene
	IEnumerator Load ()
	{
		AsyncOperation async = SceneManager.LoadSceneAsync("cartoonDungeon");
		while (!async.isDone)
		{
			// progress runs 0 to 1, so 0.45 shows as 45%; Unity holds it near 0.9 before
			// activation, so the label may not reach 100.
			float progress = async.progress * 100;
			int pRounded = Mathf.RoundToInt(progress);

			string loadingStr = stringMgr.instance.getJsonToStringData("loading");
			loadingText.text = string.Format( "{0} {1}%", loadingStr, pRounded.ToString() );
			
			// Yielding a plain value resumes next frame, so the label refreshes once per frame.
			yield return true;
		}
	}
}
