/*
 * Runs the start screen's tapping mini-game. A user with zero stored exp goes straight into the
 * countdown; other users see buttons to start or skip. startBtn runs the startDelay countdown, and
 * then startTouch opens a five-second window in which taps on empty UI space fill a gauge, advance
 * a three-stage background animation and add exp and mapae to session totals. Filling the gauge,
 * running out of time or skipping all end in startAni, which adds the totals to the stored values,
 * saves, plays the finish animation and loads the loading scene.
 */
using System;
using UnityEngine;
using System.Collections;
using Spine.Unity;
using Spine;
using UnityEngine.SceneManagement;

public class startTouchBar : MonoBehaviour
{
	public	UIPanel 		touchBar;
	
	public	GameObject		thumb;
	public 	UILabel			timeLabel;
	public	UILabel			touchLabel;
	public	UILabel			mapaeLabel;
	public 	GameObject 		btnObj;
	public 	GameObject 		startObj;


	public	GameObject		cheBtn;

	public	GameObject		delayTimeObj;
	public 	GameObject 		openingPanelObj;

	public	UILabel			startDelayTimeLabel;

	public	GameObject		effect;
	public	Camera			mainCamera;
	public	SkeletonAnimation	backgroundAni;
	public	SkeletonAnimation	thumbAni;

	private	int				touchForExp = 10;
	private	int				touchForMapae = 15;
	
	/// <summary>
	/// With gaugeTick 18, the stage thresholds are passed on taps 17 (306), 34 (612) and 45 (810),
	/// and the gauge is full on tap 56 (1008).
	/// </summary>
	private	int 			maxGauge = 1000;
	private	int 			step1 = 300;
	private	int 			step2 = 600;
	private	int 			step3 = 800;
	
	private	int 			gauge = 0;
	private	int				step = 0;
	private	int 			gaugeTick = 18;
	private	int				delayTimeSec = 2;
	private	int 			startTimeSec = 5;
	
	private	long			totalExp = 0;
	private	long			totalMapae = 0;

	/// <summary>
	/// Taps are ignored until startTouch clears this flag, and again once the time runs out or the
	/// gauge fills.
	/// </summary>
	bool					stopInput = true;
	
	DMSimpleJSON.JSONNode	userExpJs;
	DMSimpleJSON.JSONNode	userMapaeJs;

	int						offsetY = 3;

	//------------------------------------------------------------
	void Start()
	{
		Screen.orientation = ScreenOrientation.Portrait;

		bool bSkip = false;

		string	tempString;
		tempString = "/DB/tables/user/player/exp";
		userExpJs = CDTables.instance.GetData(tempString.Substring(4));
		tempString = "/DB/tables/user/mapae";
		userMapaeJs = CDTables.instance.GetData(tempString.Substring(4));

		if (userExpJs.AsLong == 0)
		{
			bSkip = true;
		}

		startObj.SetActive(false);
		delayTimeObj.SetActive(false);
		startDelayTimeLabel.gameObject.SetActive(false);
		btnObj.SetActive(!bSkip);
		openingPanelObj.SetActive(bSkip);

		cheBtn.SetActive(globalGameData.cheVer);

		if (userExpJs.AsLong == 0)
		{
			// This hides the opening panel that was just shown and starts the countdown, so a
			// zero-exp user never sees the start buttons.
			openingSkipBtn();
		}
	}
	
	void	Update()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				// Back closes the popup whose name is last in popupMgr's list, or opens the quit
				// popup when the list is empty.
				if (popupMgr.instance.popoupNameList.Count == 0)
				{
					loadApplicationQuitPopupPrefab();
				}
				else
				{
					GameObject popup = GameObject.Find(popupMgr.instance.popoupNameList[popupMgr.instance.popoupNameList.Count - 1]);
					Destroy(popup);
				}
			}
		}

		if (stopInput == false)
		{
			if (Input.touchCount > 0)
			{
				if( Input.GetTouch(0).phase == TouchPhase.Began )
				{
					
					// Only taps whose hovered object is the UI Root count, so taps on widgets do
					// not fill the gauge.
					if (UICamera.hoveredObject.name.Equals("UI Root"))
					{
						touchGame();
					}
				}
			}
		}
	}
	
	private	void	touchGame()
	{
		gauge += gaugeTick;
		Vector3 thumbPos = thumbAni.gameObject.transform.localPosition;
		thumbAni.gameObject.transform.localPosition = new Vector3(thumbPos.x, thumbPos.y + 4.5f, thumbPos.z);
		Vector4 clip = touchBar.baseClipRegion;
		touchBar.baseClipRegion = new Vector4(clip.x, clip.y + offsetY, clip.z, clip.w);
		totalExp  +=	touchForExp;
		touchLabel.text = totalExp.ToString();
		totalMapae +=	touchForMapae;
		mapaeLabel.text = totalMapae.ToString();
		shakeCam.instance.setCameraShake(0.2f);


		// The checks run from the highest stage down, each guarded by step, so one tap advances at
		// most one stage and stages play in order.
		if (gauge > step3 && step == 2)
		{
			step++;
			setBackgroundAni();
		}
		else if (gauge > step2 && step == 1)
		{
			step++;
			setBackgroundAni();
		}
		else if (gauge > step1 && step == 0)
		{
			step++;
			setBackgroundAni();
		}
		
		if (gauge >= maxGauge)
		{
			stopInput = true;
			
			// This stops the timer, which was started by name, so the timer cannot also call
			// startAni.
			StopCoroutine("startTouch");
			thumbAni.gameObject.transform.localPosition = new Vector3(thumbPos.x, -467, thumbPos.z);
			StartCoroutine(completeAni());
		}

		soundMgr.instance.PlaySound("touch", globalGameData.soundVolume);
	}

	private	void	setBackgroundAni()
	{
		// step is 1 to 3 here, which gives destroy_01 to destroy_03.
		string animation = string.Format("destroy_0{0}", step);

		backgroundAni.state.SetAnimation(0, animation, false);
	}

	public 	void	startBtn()
	{
		btnObj.SetActive(false);
		delayTimeObj.SetActive(true);
		startDelayTimeLabel.gameObject.SetActive(true);
		StartCoroutine(startDelay());
	}
	
	public void		skipBtn()
	{
		btnObj.SetActive(false);
		StartCoroutine(startAni());
	}
	
	public void		cheSkipBtn()
	{
		SceneManager.LoadScene("loading");
	}

	public	void	openingSkipBtn()
	{
		openingPanelObj.SetActive(false);
		StopCoroutine("completeAniEnd");
		startBtn();
	}

	IEnumerator		completeAniEnd()
	{
		yield return new WaitForSeconds(30);

		openingSkipBtn();
	}

	IEnumerator		completeAni()
	{
		TrackEntry	track = thumbAni.state.SetAnimation(0, "efc_02", false);

		// Waits until the efc_02 animation ends.
		yield return new WaitForSeconds(track.endTime);

		StartCoroutine(startAni());
	}

	IEnumerator		startDelay()
	{
		while(true)
		{
			// With delayTimeSec 2, the label shows 2, 1 and 0 one second apart, and startTouch
			// begins one second after 0 appears, three seconds in total.
			startDelayTimeLabel.text = delayTimeSec.ToString();
			delayTimeSec--;

			yield return new WaitForSeconds(1.0f);

			if (delayTimeSec <= 0)
			{
				startDelayTimeLabel.text = delayTimeSec.ToString();

				yield return new WaitForSeconds(1.0f);

				// Started by name so that touchGame can stop it by name.
				StartCoroutine("startTouch");
				yield break;
			}
		}
	}

	IEnumerator		startTouch()
	{
		stopInput = false;
		
		btnObj.SetActive(false);
		delayTimeObj.SetActive(false);
		startObj.SetActive(true);

		while(true)
		{
			// With startTimeSec 5, this spawns five stones while the label counts 5 down to 1,
			// then shows 0 after five seconds.
			createStone();

			timeLabel.text = startTimeSec.ToString();
			startTimeSec--;

			yield return new WaitForSeconds(1.0f);

			if (startTimeSec <= 0)
			{
				stopInput = true;

				timeLabel.text = startTimeSec.ToString();

				StartCoroutine(startAni());
				yield break;
			}
		}
	}


	IEnumerator		startAni()
	{
		// On the skip path no taps were possible, so the totals added here are zero.
		CDTables.rootJson["tables"]["user"]["startGame"].AsBool = true;

		userExpJs.AsLong = totalExp + userExpJs.AsLong;
		userMapaeJs.AsLong = totalMapae + userMapaeJs.AsLong;

		StartCoroutine(soundStart());
		
		TrackEntry	track = backgroundAni.state.SetAnimation(0, "destroy_finish", false);
		// The shake lasts as long as the destroy_finish animation.
		shakeCam.instance.setCameraShake(track.endTime);

		fileMgr.instance.fileSave();

		yield return new WaitForSeconds(track.endTime);

		effect.SetActive(true);

		yield return new WaitForSeconds(1.5f);

		SceneManager.LoadScene("loading");
	}

	IEnumerator		soundStart()
	{
		soundMgr.instance.PlaySound("boss29_skill", globalGameData.soundVolume);

		yield return new WaitForSeconds(1.0f);
		soundMgr.instance.PlaySound("boss29_skill", globalGameData.soundVolume);
	}

	private void	createStone()
	{
		// Random.Range with ints excludes the maximum, so x is 900 to 1399 and y is -170 to 429.
		// loadPrefab applies these as local coordinates under UI Root.
		Vector3 v = new Vector3(UnityEngine.Random.Range(900, 1400), UnityEngine.Random.Range(-170, 430), 0.0f);
		
		loadPrefab(v);
	}
	
	private GameObject loadPrefab(Vector3 pos)
	{
		GameObject prefab = Resources.Load ("prefab/start_quest") as GameObject;
		
		if( prefab == null ) 
		{
			return null;
		}

		GameObject		pGameObject = Instantiate(prefab, pos, Quaternion.identity);
		pGameObject.transform.parent = GameObject.Find("/root/UI Root").transform;
		pGameObject.transform.localScale = new Vector3(100.0f, 100.0f, 100.0f);
		// Setting localPosition after parenting makes pos count in UI Root space instead of world
		// space.
		pGameObject.transform.localPosition = pos;

		SkeletonAnimation		skeletonAni = pGameObject.GetComponent<SkeletonAnimation>();
		int				ranNum = UnityEngine.Random.Range(1, 4);	//1부터 3까지
		string 			animation = string.Format("efc-{0}", ranNum);

		TrackEntry		track = skeletonAni.state.SetAnimation(0, animation, false);

		// Each effect removes itself when its animation ends.
		Destroy(pGameObject, track.endTime);
		
		return pGameObject;
	}
	public	void	loadApplicationQuitPopupPrefab()
	{
		GameObject popupPoint = GameObject.Find("/root/UI Root/popupPoision");
		
		GameObject prefab = Resources.Load("prefab/popup/applicationQuitPopup") as GameObject;
		
		if(prefab == null )
		{
			return;
		}
		
		GameObject		pGameObject = Instantiate(prefab, popupPoint.transform.position, Quaternion.identity);
		
		// Renaming drops the (Clone) suffix that Instantiate adds, so the object carries the
		// prefab's plain name.
		pGameObject.name = prefab.name;
	}
}
