/*
 * Builds the options popup when its PlayMaker state is entered. It hooks click handlers onto the
 * on/off pairs for damage effects, speech, sound and music, onto the three camera-size buttons and
 * onto the copy button, then paints each control from the values kept in PlayerPrefs. Every on/off
 * and camera-size handler follows one pattern: play the button sound, change the live setting on
 * gameMgr or soundMgr, repaint the buttons through onOffSprite or cameraSizeSprite, and write and
 * save the new PlayerPrefs value. Stored on/off values use 0 for on and 1 for off, so a key
 * PlayerPrefs.GetInt has never seen reads as 0 and shows as on.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("CartoonDungeon")]
	public class optionPopupInitialize : FsmStateAction
	{
		public optionPopupInitialize()
		{
		}
//--------------------------------------------------------------
		private void clickCopy()
		{
			// The label is looked up by its scene path on each click, so the copied text is
			// whatever the member ID label shows at that moment; OnEnter fills it from the user
			// id.
			GameObject InfoValue = GameObject.Find("optionPopup/memberID/value");
			UILabel InfoLabel = InfoValue.GetComponent<UILabel>();
			TextEditor te =  new TextEditor();
			te.content = new GUIContent( InfoLabel.text );
			// OnFocus selects all of the editor's content, so Copy puts the whole label text on
			// the system clipboard.
			te.OnFocus();
			te.Copy();
		}
//-----------------------------------------------------------------
		private void speechOn()
		{
			soundMgr.instance.PlaySound("buttonSound", globalGameData.soundVolume);

			// Sets the flag and also calls speechOn(true). OnEnter only repaints the speech
			// buttons from PlayerPrefs, so these gameMgr values change only through the two speech
			// handlers.
			gameMgr.instance.isSpeechOn = true;
			gameMgr.instance.speechOn(true);

			GameObject Btn = GameObject.Find("optionPopup/speechOnBtn");
			GameObject BtnOff = GameObject.Find("optionPopup/speechOffBtn");
			onOffSprite(Btn.transform, BtnOff.transform, true);

			// 0 is the stored value for on. OnEnter reads it back and treats 0 as on and any other
			// value as off.
			PlayerPrefs.SetInt(globalGameData.speechOnOff,0);
			PlayerPrefs.Save();
		}
//-----------------------------------------------------------------
		private void speechOff()
		{
			soundMgr.instance.PlaySound("buttonSound", globalGameData.soundVolume);

			gameMgr.instance.isSpeechOn = false;
			gameMgr.instance.speechOn(false);

			GameObject Btn = GameObject.Find("optionPopup/speechOnBtn");
			GameObject BtnOff = GameObject.Find("optionPopup/speechOffBtn");
			onOffSprite(Btn.transform, BtnOff.transform, false);

			// 1 marks speech as off for the next time the popup opens.
			PlayerPrefs.SetInt(globalGameData.speechOnOff,1);
			PlayerPrefs.Save();
		}
//-----------------------------------------------------------------
		private void damageOn()
		{
			soundMgr.instance.PlaySound("buttonSound", globalGameData.soundVolume);

			// Only the flag changes here; unlike speech, there is no matching method call on
			// gameMgr.
			gameMgr.instance.isDamageEffectOn = true;

			GameObject Btn = GameObject.Find("optionPopup/damageOnBtn");
			GameObject BtnOff = GameObject.Find("optionPopup/damageOffBtn");
			onOffSprite(Btn.transform, BtnOff.transform, true);

			// Same encoding as speech: 0 for on, 1 for off.
			PlayerPrefs.SetInt(globalGameData.damageOnOff,0);
			PlayerPrefs.Save();
		}
//-----------------------------------------------------------------
		private void damageOff()
		{
			soundMgr.instance.PlaySound("buttonSound", globalGameData.soundVolume);

			gameMgr.instance.isDamageEffectOn = false;

			GameObject Btn = GameObject.Find("optionPopup/damageOnBtn");
			GameObject BtnOff = GameObject.Find("optionPopup/damageOffBtn");
			onOffSprite(Btn.transform, BtnOff.transform, false);

			PlayerPrefs.SetInt(globalGameData.damageOnOff,1);
			PlayerPrefs.Save();
		}
//-----------------------------------------------------------------
		private void soundOn()
		{
			// The click sound is requested while the previous mute state is still set, because
			// setSoundMute(false) runs only at the end.
			soundMgr.instance.PlaySound("buttonSound", globalGameData.soundVolume);
			
			GameObject Btn = GameObject.Find("optionPopup/soundOnBtn");
			GameObject BtnOff = GameObject.Find("optionPopup/soundOffBtn");
			onOffSprite(Btn.transform, BtnOff.transform, true);
			
			PlayerPrefs.SetInt(globalGameData.soundOption,0);
			PlayerPrefs.Save();
			
			// Unmutes only after the preference is saved. OnEnter applies the same saved value
			// through setSoundMute(!onOff) when the popup opens.
			soundMgr.instance.setSoundMute(false);
		}
//-----------------------------------------------------------------
		private void soundOff()
		{
			soundMgr.instance.PlaySound("buttonSound", globalGameData.soundVolume);
			
			
			GameObject Btn = GameObject.Find("optionPopup/soundOnBtn");
			GameObject BtnOff = GameObject.Find("optionPopup/soundOffBtn");
			onOffSprite(Btn.transform, BtnOff.transform, false);
			
			PlayerPrefs.SetInt(globalGameData.soundOption,1);
			PlayerPrefs.Save();
			
			// Mutes after the click sound has been requested, so the request is made before the
			// mute changes.
			soundMgr.instance.setSoundMute(true);
		}
//-----------------------------------------------------------------
		private void musicOn()
		{
			soundMgr.instance.PlaySound("buttonSound", globalGameData.soundVolume);
		
			
			GameObject Btn = GameObject.Find("optionPopup/musicOnBtn");
			GameObject BtnOff = GameObject.Find("optionPopup/musicOffBtn");
			onOffSprite(Btn.transform, BtnOff.transform, true);
			
			PlayerPrefs.SetInt(globalGameData.musicOption,0);
			PlayerPrefs.Save();
			
			// The music mute is separate from the sound-effect mute set by soundOn and soundOff.
			soundMgr.instance.setMusicMute(false);
		}
//-----------------------------------------------------------------
		private void musicOff()
		{
			soundMgr.instance.PlaySound("buttonSound", globalGameData.soundVolume);
			
			
			GameObject Btn = GameObject.Find("optionPopup/musicOnBtn");
			GameObject BtnOff = GameObject.Find("optionPopup/musicOffBtn");
			onOffSprite(Btn.transform, BtnOff.transform, false);
			
			PlayerPrefs.SetInt(globalGameData.musicOption,1);
			PlayerPrefs.Save();
			
			soundMgr.instance.setMusicMute(true);
		}
//-----------------------------------------------------------------
		private void cameraSize1()
		{
			soundMgr.instance.PlaySound("buttonSound", globalGameData.soundVolume);

			GameObject Btn1 = GameObject.Find("cameraSize/sizeBtn1");
			GameObject Btn2 = GameObject.Find("cameraSize/sizeBtn2");
			GameObject Btn3 = GameObject.Find("cameraSize/sizeBtn3");

			// Stored values 1, 2 and 3 match the button numbers. cameraSizeSprite also treats a
			// stored 0, the GetInt default, as size 2.
			PlayerPrefs.SetInt(globalGameData.cameraSizeOption,1);
			PlayerPrefs.Save();
			
			cameraSizeSprite(Btn1.transform, Btn2.transform, Btn3.transform, 1);
			// The three buttons map to the factors 0.8, 1 and 1.2 passed to
			// gameMgr.cameraSizeChanging; size 2 gives 1.
			gameMgr.instance.cameraSizeChanging(0.8f);
		}
//-----------------------------------------------------------------
		private void cameraSize2()
		{
			soundMgr.instance.PlaySound("buttonSound", globalGameData.soundVolume);
			
			GameObject Btn1 = GameObject.Find("cameraSize/sizeBtn1");
			GameObject Btn2 = GameObject.Find("cameraSize/sizeBtn2");
			GameObject Btn3 = GameObject.Find("cameraSize/sizeBtn3");
			
			PlayerPrefs.SetInt(globalGameData.cameraSizeOption,2);
			PlayerPrefs.Save();
			
			cameraSizeSprite(Btn1.transform, Btn2.transform, Btn3.transform, 2);
			gameMgr.instance.cameraSizeChanging(1f);
		}
//-----------------------------------------------------------------
		private void cameraSize3()
		{
			soundMgr.instance.PlaySound("buttonSound", globalGameData.soundVolume);
			
			GameObject Btn1 = GameObject.Find("cameraSize/sizeBtn1");
			GameObject Btn2 = GameObject.Find("cameraSize/sizeBtn2");
			GameObject Btn3 = GameObject.Find("cameraSize/sizeBtn3");

			PlayerPrefs.SetInt(globalGameData.cameraSizeOption,3);
			PlayerPrefs.Save();
			
			cameraSizeSprite(Btn1.transform, Btn2.transform, Btn3.transform, 3);
			gameMgr.instance.cameraSizeChanging(1.2f);
		}
//-----------------------------------------------------------------
		void onOffSprite(Transform onTr, Transform offTr, bool on)
		{
			// Each button needs a child named "text" holding its label. A missing child makes
			// FindChild return null, and the GetComponent call on it then throws.
			UILabel onLabel = onTr.FindChild("text").GetComponent<UILabel>();
			UILabel offLabel = offTr.FindChild("text").GetComponent<UILabel>();
			
			UIButton onBtn = onTr.GetComponent<UIButton>();
			UIButton offBtn = offTr.GetComponent<UIButton>();
			// The selected side gets the "01_nomal" sprite and one color tag on its label, while
			// the other side gets "01_disable" and the other tag. Only one of the pair looks
			// active.
			if(on)
			{
				onLabel.text = "[DBD283FF]ON";
				offLabel.text = "[888888FF]OFF";
				onBtn.normalSprite = "01_nomal";
				offBtn.normalSprite = "01_disable";
			}
			else
			{
				onLabel.text = "[888888FF]ON";
				offLabel.text = "[DBD283FF]OFF";
				onBtn.normalSprite = "01_disable";
				offBtn.normalSprite = "01_nomal";
			}
		}
//-----------------------------------------------------------------
		void cameraSizeSprite(Transform size1Tr, Transform size2Tr, Transform size3Tr, int num)
		{
			UIButton size1Btn = size1Tr.GetComponent<UIButton>();
			UIButton size2Btn = size2Tr.GetComponent<UIButton>();
			UIButton size3Btn = size3Tr.GetComponent<UIButton>();
			
			UILabel size1Label = size1Tr.FindChild("text").GetComponent<UILabel>();
			UILabel size2Label = size2Tr.FindChild("text").GetComponent<UILabel>();
			UILabel size3Label = size3Tr.FindChild("text").GetComponent<UILabel>();

			// The selected button gets "01_nomal" and the highlighted color tag, and the other two
			// get "01_disable".
			if(num == 1)
			{
				size1Label.text = "[DBD283FF]1";
				size2Label.text = "[888888FF]2";
				size3Label.text = "[888888FF]3";

				size1Btn.normalSprite = "01_nomal";
				size2Btn.normalSprite = "01_disable";
				size3Btn.normalSprite = "01_disable";
			}
			else if(num == 2 || num == 0)
			{
				size1Label.text = "[888888FF]1";
				size2Label.text = "[DBD283FF]2";
				size3Label.text = "[888888FF]3";
				
				size1Btn.normalSprite = "01_disable";
				size2Btn.normalSprite = "01_nomal";
				size3Btn.normalSprite = "01_disable";
			}
			else if(num == 3)
			{
				size1Label.text = "[888888FF]1";
				size2Label.text = "[888888FF]2";
				size3Label.text = "[DBD283FF]3";
				
				size1Btn.normalSprite = "01_disable";
				size2Btn.normalSprite = "01_disable";
				size3Btn.normalSprite = "01_nomal";
			}
		}
//-----------------------------------------------------------------
		public override void OnEnter()
		{
			// num is reused for each PlayerPrefs read below and onOff for each on/off decision;
			// each block sets both before using them.
			int num = 0;
			string temp = string.Empty;
			bool onOff = false;

			GameObject copyBtn = GameObject.Find("optionPopup/copyBtn");
			UIButton copyboardBtn = copyBtn.GetComponent<UIButton>();
			// The copy button gets its handler but is deactivated right after, so it is hidden
			// once this method has run.
			copyboardBtn.onClick.Add(new EventDelegate(clickCopy));
			copyboardBtn.gameObject.SetActive(false);

			// The leading slash makes GameObject.Find match only a root object named optionPopup,
			// unlike the other lookups in this file.
			GameObject opMemId = GameObject.Find("/optionPopup/memberID/value");
			// The member ID shown is the "id" field under tables/user in CDTables.rootJson.
			gameObjectSetMgr.instance.setGameObjectLabel(opMemId.transform, CDTables.rootJson["tables"]["user"]["id"].Value);

			GameObject damageOnBtn = GameObject.Find("optionPopup/damageOnBtn");
			UIButton addEventDamageOnBtn = damageOnBtn.GetComponent<UIButton>();
			addEventDamageOnBtn.onClick.Add(new EventDelegate(damageOn));
			GameObject damageOffBtn = GameObject.Find("optionPopup/damageOffBtn");
			UIButton addEventDamageOffBtn = damageOffBtn.GetComponent<UIButton>();
			addEventDamageOffBtn.onClick.Add(new EventDelegate(damageOff));
			

			// Every option below follows the same reading rule: 0 or a missing key means on, and
			// any other value means off.
			num = PlayerPrefs.GetInt(globalGameData.damageOnOff);
			if(num == 0)
			{
				onOff = true;
			}
			else
			{
				onOff = false;
			}
			onOffSprite(damageOnBtn.transform, damageOffBtn.transform, onOff);

			GameObject speechOnBtn = GameObject.Find("optionPopup/speechOnBtn");
			UIButton addEventspeechOnBtn = speechOnBtn.GetComponent<UIButton>();
			addEventspeechOnBtn.onClick.Add(new EventDelegate(speechOn));
			GameObject speechOffBtn = GameObject.Find("optionPopup/speechOffBtn");
			UIButton addEventspeechOffBtn = speechOffBtn.GetComponent<UIButton>();
			addEventspeechOffBtn.onClick.Add(new EventDelegate(speechOff));
			
			
			num = PlayerPrefs.GetInt(globalGameData.speechOnOff);
			if(num == 0)
			{
				onOff = true;
			}
			else
			{
				onOff = false;
			}
			onOffSprite(speechOnBtn.transform, speechOffBtn.transform, onOff);

			GameObject soundOnBtn = GameObject.Find("optionPopup/soundOnBtn");
			UIButton addEventsoundOnBtn = soundOnBtn.GetComponent<UIButton>();
			addEventsoundOnBtn.onClick.Add(new EventDelegate(soundOn));
			GameObject soundOffBtn = GameObject.Find("optionPopup/soundOffBtn");
			UIButton addEventsoundOffBtn = soundOffBtn.GetComponent<UIButton>();
			addEventsoundOffBtn.onClick.Add(new EventDelegate(soundOff));
			
			num = PlayerPrefs.GetInt(globalGameData.soundOption);
			if(num == 0)
			{
				onOff = true;
			}
			else
			{
				onOff = false;
			}
			onOffSprite(soundOnBtn.transform, soundOffBtn.transform, onOff);
			// For sound and music the saved state is also applied to soundMgr, so the mute takes
			// effect on entry. Damage and speech only get their buttons painted.
			soundMgr.instance.setSoundMute(!onOff);
			
			GameObject musicOnBtn = GameObject.Find("optionPopup/musicOnBtn");
			UIButton addEventmusicOnBtn = musicOnBtn.GetComponent<UIButton>();
			addEventmusicOnBtn.onClick.Add(new EventDelegate(musicOn));
			GameObject musicOffBtn = GameObject.Find("optionPopup/musicOffBtn");
			UIButton addEventmusicOffBtn = musicOffBtn.GetComponent<UIButton>();
			addEventmusicOffBtn.onClick.Add(new EventDelegate(musicOff));
			
			num = PlayerPrefs.GetInt(globalGameData.musicOption);
			if(num == 0)
			{
				onOff = true;
			}
			else
			{
				onOff = false;
			}
			onOffSprite(musicOnBtn.transform, musicOffBtn.transform, onOff);
			soundMgr.instance.setMusicMute(!onOff);

			GameObject size1Btn = GameObject.Find("cameraSize/sizeBtn1");
			UIButton addSize1Btn = size1Btn.GetComponent<UIButton>();
			addSize1Btn.onClick.Add(new EventDelegate(cameraSize1));
			GameObject size2Btn = GameObject.Find("cameraSize/sizeBtn2");
			UIButton addSize2Btn = size2Btn.GetComponent<UIButton>();
			addSize2Btn.onClick.Add(new EventDelegate(cameraSize2));
			GameObject size3Btn = GameObject.Find("cameraSize/sizeBtn3");
			UIButton addSize3Btn = size3Btn.GetComponent<UIButton>();
			addSize3Btn.onClick.Add(new EventDelegate(cameraSize3));

			num = PlayerPrefs.GetInt(globalGameData.cameraSizeOption);
			
			// The stored value goes straight to cameraSizeSprite; gameMgr.cameraSizeChanging is
			// not called on entry.
			cameraSizeSprite(size1Btn.transform, size2Btn.transform, size3Btn.transform, num);

			GameObject fbBtnObj = GameObject.Find("fbBtn");
			UIButton fbBtn = fbBtnObj.GetComponent<UIButton>();
			UILabel stateLabel = fbBtn.transform.FindChild("text").GetComponent<UILabel>();
			
			GameObject fanSite = GameObject.Find("optionPopup/fanSite");
			Transform naverSiteBtn = fanSite.transform.FindChild("naverSiteBtn");
			Transform faceBookSiteBtn = fanSite.transform.FindChild("faceBookSiteBtn");
			
			// naverSiteBtn is kept only when gameLanguageType is kr, and faceBookSiteBtn is hidden
			// only when it is cn.
			if(globalGameData.gameLanguageType != globalGameData.languageType.kr)
			{
				naverSiteBtn.gameObject.SetActive(false);
			}

			if(globalGameData.gameLanguageType == globalGameData.languageType.cn)
			{
				faceBookSiteBtn.gameObject.SetActive(false);
			}

			GameObject gpgParent = GameObject.Find("gpgPanel");
			Transform gpgBtn = gpgParent.transform.FindChild("GPGBtn");
			Transform loadBtn = gpgParent.transform.FindChild("loadBtn");
			Transform saveBtn = gpgParent.transform.FindChild("saveBtn");
			UIButton gpgBtnObj = gpgBtn.GetComponent<UIButton>();
			UILabel gpgStateLabel = gpgBtnObj.transform.FindChild("text").GetComponent<UILabel>();
			
			// A gpgLogin value of 0 shows only the login button, and 1 shows load and save
			// instead. Any other value hides all three.
			num = PlayerPrefs.GetInt(globalGameData.gpgLogin);
			gpgBtn.gameObject.SetActive(num == 0);
			loadBtn.gameObject.SetActive(num == 1);
			saveBtn.gameObject.SetActive(num == 1);

			GameObject gcParent = GameObject.Find("gcPanel");
			Transform gcBtn = gcParent.transform.FindChild("GcBtn");
			Transform gcloadBtn = gcParent.transform.FindChild("loadBtn");
			Transform gcsaveBtn = gcParent.transform.FindChild("saveBtn");
			UIButton gcBtnObj = gcBtn.GetComponent<UIButton>();
			UILabel gcStateLabel = gcBtnObj.transform.FindChild("text").GetComponent<UILabel>();
			
			// The same rule is applied to the gc panel, but all three of its buttons are
			// deactivated again later in this method whatever gcLogin holds.
			num = PlayerPrefs.GetInt(globalGameData.gcLogin);
			gcBtn.gameObject.SetActive(num == 0);
			gcloadBtn.gameObject.SetActive(num == 1);
			gcsaveBtn.gameObject.SetActive(num == 1);
			
			string gameVersion = stringMgr.instance.getJsonToStringData("gameVersion");

			GameObject version = GameObject.Find("optionPopup/info/gameVerText");
			UILabel versionLabel = version.transform.GetComponent<UILabel>();
			// Produces the gameVersion text, " : ", then clientType and clientVer with no
			// separator, then clientVerNum in parentheses.
			versionLabel.text = gameVersion+" : "+globalGameData.clientType+globalGameData.clientVer+"("+globalGameData.clientVerNum+")";

			string inquire = stringMgr.instance.getJsonToStringData("inquire");

			GameObject helpText = GameObject.Find("optionPopup/info/helpText");
			UILabel helpLabel = helpText.transform.GetComponent<UILabel>();

			helpLabel.text = inquire+" : "+globalGameData.email;

			// An fbLogin value of 0 shows the notConnected text and the off sprite. Any other
			// value shows connected and the on sprite, and clears the button's click handlers so
			// tapping it does nothing.
			num = PlayerPrefs.GetInt(globalGameData.fbLogin);
			
			if(num == 0)
			{
				temp = stringMgr.instance.getJsonToStringData("notConnected");
				fbBtn.normalSprite = "31_facebook_off";
			}
			else
			{
				temp = stringMgr.instance.getJsonToStringData("connected");
				fbBtn.normalSprite = "31_facebook_on";
				fbBtn.onClick.Clear();
			}
			
			stateLabel.text = temp;
			
			// Runs after the gcLogin block, so the gc buttons end up hidden whatever value gcLogin
			// holds.
			gcBtn.gameObject.SetActive(false);
			gcloadBtn.gameObject.SetActive(false);
			gcsaveBtn.gameObject.SetActive(false);
			
			num = PlayerPrefs.GetInt(globalGameData.gpgLogin);
			
			if(num == 0)
			{
				temp = stringMgr.instance.getJsonToStringData("notConnected");
				gpgBtnObj.normalSprite = "31_googleplay_off";
			}
			else
			{
				temp = stringMgr.instance.getJsonToStringData("connected");
				gpgBtnObj.normalSprite = "31_googleplay_on";
				// Clearing onClick removes every handler from the connected gpg button. In the
				// not-connected state the button keeps whatever handlers it already had.
				gpgBtnObj.onClick.Clear();
			}
			
			gpgStateLabel.text = temp;

			// While gameMgr.saveBtnLock is set, both save buttons are hidden even if the login
			// state showed them.
			if(gameMgr.instance.saveBtnLock)
			{
				saveBtn.gameObject.SetActive(false);
				gcsaveBtn.gameObject.SetActive(false);
			}

			// The fb button is deactivated after its label and sprite are set, so that state is
			// not visible while it stays inactive.
			fbBtnObj.gameObject.SetActive(false);
			
			// Finish ends this action so the PlayMaker state can move on.
			Finish();
		}
	}
}
