using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class inputMgr : MonoBehaviour {

	private RaycastHit hit;
	private bool click;
	/// <summary>
	/// A pool of six touch effects, created once. Extra taps while all six are playing are ignored.
	/// </summary>
	private List<GameObject> touchEffectList = new List<GameObject>(6);
	public GameObject effectAniObj;
	
	// Use this for initialization
	void Start () {
		for (int i = 0; i < 6; ++i) {
			GameObject effect = Instantiate(effectAniObj, Vector3.zero, Quaternion.identity);
			effect.SetActive(false);
			touchEffectList.Add(effect);
		}
	}
	
	// Update is called once per frame
	// 캐릭터 조작을 위한 인풋 값
	void Update () { 
		// Back-button handling runs only on Android.
		if (Application.platform == RuntimePlatform.Android) { 
			if (Input.GetKeyDown(KeyCode.Escape)) { // 뒤로가기 버튼!
				// With no popup open, back leaves the dungeon or asks to quit. Otherwise only the
				// most recently opened popup is closed.
				if (popupMgr.instance.popoupNameList.Count == 0) { 
					// 던전플레이중일때는 던전맵으로 복귀
					if(gameMgr.instance.isDungeon){
						dungeonManager.instance.dungeonExitBtn();
					}else{
						gameMgr.instance.loadApplicationQuitPopupPrefab();
					}
				}else{
					
					// GameObject.Find matches the name stored in the list, so a popup's object
					// name must equal its list entry.
					GameObject popupObj = GameObject.Find(popupMgr.instance.popoupNameList[popupMgr.instance.popoupNameList.Count-1]);
					// 튜토리얼 닫을 시는 무조건 Unpause처리 해준다
					if(popupObj.name.Equals("tutorialPopup"))
						gameMgr.instance.pauseUnity(false);
					
					// 재접속 팝업 닫을 시도 무조건 Unpause처리 해준다
					if(popupObj.name.Equals("notConnectResultPopup"))
						gameMgr.instance.pauseUnity(false);

					// 옵션창을 종료할 시 한번에 33% 확률로 admob 한번 띄워줌
					if(popupObj.name.Equals("optionPopup")){
						// Random.Range with int bounds excludes 3, so 1 comes up one time in
						// three.
						int ranNum = Random.Range(0, 3);
						if( ranNum == 1 )
							gameMgr.instance.cfadmob();			// 동영상 광고
					}
					
					// 캐릭터 팝업 종료
					if(popupObj.name.Equals("fellowBookPopup")){
						int ranNum = Random.Range(0, 3);
						if( ranNum == 1 )
							gameMgr.instance.cfadmob();			// 동영상 광고
					}	
						
						
					// 유물창 팝업 종료
					if(popupObj.name.Equals("relicUserListPopup")){
						gameMgr.instance.relicInit();
					}

					// 현재 열려져 있는 팝업창 삭제
					GameObject.Destroy(popupObj);
				}
			}
		}
		
		// 모바일용 Only
		if(Input.touchCount > 0) {
			if(Input.GetTouch(0).phase == TouchPhase.Began) {  
				Touch touch = Input.touches[0];
				Camera mainCam = followCam.instance.GetComponent<Camera>();
				Ray touchRay = mainCam.ScreenPointToRay(touch.position);
				// Taps count only when NGUI reports the game root under the finger, so taps on UI
				// are not counted as attacks.
				if(UICamera.hoveredObject.name.Equals("game Root")){
					// 스톤디펜스 던전일경우 제외
					if( !(gameMgr.instance.isDungeon 
				  		&& dungeonManager.instance.dungeonType == dungeonManager.EDUNGEONTYPE.stoneDefence)
				  	  )
				  	{
                        touchPosEffect(touchRay.GetPoint(10)); // Effect for clicks
                        gameMgr.instance.feverValueAdd();
						attackStart();
				  	}
				}
			}
		}
	}

	// 공격 시작
	void attackStart(){
		// click blocks repeat attacks for 0.2 seconds divided by game speed, but the touch
		// achievement is still counted on every tap.
		if(!click){
		click = true;

		StartCoroutine(WaitForIt());

		gameMgr.instance.attackAllMonster();            // 플레이어 캐릭터 공격 명령

		if(gameMgr.instance.playerCharacterObj != null)
			gameMgr.instance.playerCharacterObj.attack();
		}
		
		gameMgr.instance.achievementTouchClick();
	}

	IEnumerator WaitForIt(){
		yield return new WaitForSeconds(0.2f/gameMgr.instance.gameSpeed);
		click = false;
	}

	/// <summary>
	/// The position argument is replaced by a random offset around the camera.
	/// </summary>
	public void touchPosEffect(Vector3 position) // 클릭 주변의 방해물체에 걸리지 않도록 새로운 터치 포스 값을 넘겨줌
	{
		if(touchEffectList.Count == 0)
			return;

		float xValue = Random.Range(-0.3f, 0.3f);
		float yValue = Random.Range(0.25f, 0.5f);
		position = followCam.instance.transform.position + new Vector3(xValue, yValue, 0f);
		GameObject effect = touchEffectList[0];
		touchEffectList.Remove(effect);

		effect.transform.position = position;
		effect.SetActive(true);
		effect.transform.parent = GameObject.Find( "/root/UI Root" ).transform;
		effect.transform.localScale = new Vector3(40f, 40f, 40f);
		effect.transform.localRotation = new Quaternion(0f, 0f, Random.Range(-1.0f, 1.0f), 1f);
		SkeletonAnimation animClass = effect.GetComponent<SkeletonAnimation>();
		// Random.Range(1, 3) gives 1 or 2. Animation names use 1 and 2, sound names 0 and 1.
		int touchPoint = Random.Range(1, 3);					// 2개 중 하나 Random
		// 터치시 효과 끝날떄의 시간과 해당 시간 끝날때 다시 넣어줌
		string animStr = string.Format("Touch-point{0}",touchPoint);
		animClass.state.SetAnimation(0, animStr, false);
		string audioStr = string.Format("touchAtk{0}",touchPoint-1);
		soundMgr.instance.PlaySound(audioStr, globalGameData.soundVolume);

		Spine.TrackEntry currentTr = animClass.state.GetCurrent(0);

		// The effect goes back to the pool when its animation ends; it is never deactivated here.
		StartCoroutine(touchEffectStart(effect, currentTr.EndTime));
	}


	// touch effect Enumerator
	IEnumerator touchEffectStart(GameObject touchEfc, float endTime){
		yield return new WaitForSeconds(endTime);
		touchEffectList.Add(touchEfc);
	}
}
