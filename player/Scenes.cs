// The scenes the game loads, as the player builds them: each builder creates the scene's scripts on
// their objects and only the objects whose number or position the code relies on; everything else
// is a blank placeholder the engine stand-in fills in.
using Spine.Unity;
using UnityEngine;

public static class Scenes
{
	/// <summary>The boot scene's name is not in the code; this is the player's.</summary>
	public const string Boot = "boot";

	public static void Register()
	{
		Engine.RegisterScene(Boot, BuildBoot);
		Engine.RegisterScene("mainTitle", BuildMainTitle);
		Engine.RegisterScene("formerTitle", BuildFormerTitle);
		Engine.RegisterScene("loading", BuildLoading);
		Engine.RegisterScene("cartoonDungeon", BuildCartoonDungeon);
		// The plugin sample app (its own boot scene "sample"); "MadSocial_sample" has no script here and stays unbuilt.
		Engine.RegisterScene("sample", BuildSample);
		Engine.RegisterScene("DsPluginSample", BuildDsPluginSample);
		Engine.RegisterScene("iapsample", BuildIAPSample);
		Engine.PrefabMade = Prefab;
		// PlayMaker's global variables (the project's PlayMakerGlobals): FB2's common UI, made on first use.
		HutongGames.PlayMaker.FsmVariables.GlobalVariables.Add(new HutongGames.PlayMaker.FsmGameObject { Name = "uiCommon" });
	}

	/// <summary>What the prefabs the code instantiates carry and relies on; any other prefab stays a blank placeholder.</summary>
	static void Prefab(string path, GameObject prefab)
	{
		if (path == "prefab/sound/SoundList") SoundList(prefab);
		else if (path.StartsWith("prefab/character/")) Character(prefab);
		// A notice popup's noticePopup closes the popup itself (its notiPopup).
		else if (path == "prefab/popup/noticePopup" || path == "prefab/popup/fellowUpGradePopup" || path == "prefab/popup/linkPopup") prefab.AddComponent<noticePopup>().notiPopup = prefab;
		else if (path == "prefab/popup/optionPopup") OptionPopup(prefab);
		else if (path == "Ui/Common/UI_Common") UICommon(prefab);
	}

	/// <summary>FB2's common UI: UI_Common (the Back notices) and the FSM that takes the "UI / …" events, with its fade (a tween its graph plays).</summary>
	static void UICommon(GameObject ui)
	{
		ui.AddComponent<UI_Common>();
		PlayMakerFSM fsm = ui.AddComponent<PlayMakerFSM>();
		fsm.FsmName = "UI_Common";
		TweenAlpha fade = Obj("fade", ui).AddComponent<TweenAlpha>();
		fade.enabled = false;
		fsm.FsmVariables.Add(new HutongGames.PlayMaker.FsmGameObject { Name = "fade", Value = fade.gameObject });
	}

	/// <summary>The option popup: the parts its code finds by bare name, and the coupon field the user types into.</summary>
	static void OptionPopup(GameObject popup)
	{
		foreach (string name in new[] { "cameraSize", "fbBtn", "gpgPanel", "gcPanel" }) Obj(name, popup);
		Obj("Label", Obj("Input", Obj("textInput", Obj("coupon", Obj("info", popup))))).AddComponent<UILabel>();
	}

	/// <summary>SoundList holds the soundMgr, its one-shot AudioSource and the bgm loop source (a prefab of its own).</summary>
	static void SoundList(GameObject soundList)
	{
		soundMgr sound = soundList.AddComponent<soundMgr>();
		soundList.AddComponent<AudioSource>();
		AudioSource bgm = Resources.Load<AudioSource>("prefab/sound/bgmStage");
		bgm.clip = Resources.Load<AudioClip>("sound/bgmStage");
		bgm.loop = true;
		sound.loopSounds = new[] { bgm };
		sound.sounds = new AudioClip[0];
	}

	/// <summary>The boot scene: one object carrying startScene, which moves on to "mainTitle".</summary>
	public static void BuildBoot()
	{
		new GameObject("startScene").AddComponent<startScene>();
	}

	/// <summary>The title: mainTitleMgr with the title image and version label, analytics, the ads (kept, so a video is loaded by the game), the tap target "UI Root" and the loading overlay.</summary>
	public static void BuildMainTitle()
	{
		GameObject uiRoot = UIRoot();
		Camera cam = Obj("Camera", uiRoot).AddComponent<Camera>();
		Obj("clientVer", cam.gameObject).AddComponent<UILabel>();
		mainTitleMgr title = Obj("mainTitleMgr", uiRoot).AddComponent<mainTitleMgr>();
		title.mainCamera = cam;
		title.titleImg = Obj("titleImg", uiRoot).AddComponent<UITexture>();
		GameObject ga = new GameObject("googleAnalyticsMgr");
		ga.AddComponent<googleAnalyticsMgr>()._ga = ga.AddComponent<GoogleAnalyticsV4>();
		// The ads are set up at the title (kept across scenes), so a video is loaded by the time the game asks for one.
		new GameObject("cfMgr").AddComponent<cfMgr>();
	}

	/// <summary>The tap game: startTouchBar with its panels and labels, shakeCam on the main camera.</summary>
	public static void BuildFormerTitle()
	{
		GameObject uiRoot = UIRoot();
		Camera cam = Obj("Main Camera", null).AddComponent<Camera>();
		cam.gameObject.AddComponent<shakeCam>().camTransform = cam.transform;
		startTouchBar bar = Obj("startTouchBar", uiRoot).AddComponent<startTouchBar>();
		bar.mainCamera = cam;
		bar.backgroundAni = Obj("background", bar.gameObject).AddComponent<SkeletonAnimation>();
		bar.openingPanelObj = Obj("opening", bar.gameObject);
		bar.btnObj = Obj("buttons", bar.gameObject);
		bar.delayTimeObj = Obj("delayTime", bar.gameObject);
		bar.startDelayTimeLabel = Obj("startDelayTime", bar.delayTimeObj).AddComponent<UILabel>();
		bar.startObj = Obj("start", bar.gameObject);
		bar.timeLabel = Obj("time", bar.startObj).AddComponent<UILabel>();
		bar.touchLabel = Obj("exp", bar.startObj).AddComponent<UILabel>();
		bar.mapaeLabel = Obj("mapae", bar.startObj).AddComponent<UILabel>();
		bar.touchBar = Obj("touchBar", bar.startObj).AddComponent<UIPanel>();
		bar.thumbAni = Obj("thumb", bar.touchBar.gameObject).AddComponent<SkeletonAnimation>();
		bar.thumb = bar.thumbAni.gameObject;
		bar.effect = Obj("effect", bar.gameObject);
		bar.effect.SetActive(false);
	}

	/// <summary>The loading screen: loading with its progress label and title image, helpText with its tip label.</summary>
	public static void BuildLoading()
	{
		GameObject uiRoot = UIRoot();
		loading load = Obj("loading", uiRoot).AddComponent<loading>();
		load.titleImg = Obj("titleImg", uiRoot).AddComponent<UITexture>();
		load.loadingText = Obj("loadingText", uiRoot).AddComponent<UILabel>();
		Obj("helpText", uiRoot).AddComponent<helpText>().helpLabel = Obj("helpLabel", uiRoot).AddComponent<UILabel>();
	}

	/// <summary>
	/// A fighter: a Spine body with its renderer, a trigger box (its size is the attack range),
	/// characterCtrl with animationMgr, the "hp" bar and "speech" bubble; effects show at the
	/// character. The hero carries playerCtrl and the attachment control; the gargoyle is the
	/// portal; every other character is an enemy (bosses with bossCtrl, saints also with bossExtend),
	/// its side set again at run time when it is spawned as a boss or fellow.
	/// </summary>
	static void Character(GameObject go)
	{
		go.isPlaceholder = false;
		SkeletonAnimation body = go.AddComponent<SkeletonAnimation>();
		go.AddComponent<MeshRenderer>();
		go.AddComponent<BoxCollider2D>().isTrigger = true;
		Child("speech", go).AddComponent<UILabel>();
		go.AddComponent<animationMgr>()._skeletonAni = body;
		characterCtrl ctrl = go.AddComponent<characterCtrl>();
		ctrl._aniMgr = go.GetComponent<animationMgr>();
		ctrl._hpSlider = Child("hp", go).AddComponent<UISlider>();
		ctrl._damageEffectTransform = ctrl._damageTextTransform = ctrl._fireEffectTransform = ctrl._iceEffectTransform = go.transform;
		ctrl._poisonEffectTransform = ctrl._stunEffectTransform = ctrl._shadowEffectTransform = go.transform;
		if (go.name == "player" || go.name == "playerPastLife")
		{
			go.AddComponent<playerCtrl>()._characterCtrl = ctrl;
			go.AddComponent<MadSpineAttachmentControl>();
			return;
		}
		ctrl._cType = characterCtrl.ECHARACTERTYPE.enemy;
		go.AddComponent<enemyCtrl>();
		if (go.name == "gargoyle") go.AddComponent<potalCtrl>();
		else if (go.name.StartsWith("boss")) go.AddComponent<bossCtrl>();
		// A saint (the first boss of a package dungeon, the data says) carries the saint part.
		foreach (DMSimpleJSON.JSONNode dungeon in CDTables.rootJson["playData"]["cartoonNormalDungeon"].Childs)
			if (dungeon["bossList"][0].Value == go.name) go.AddComponent<bossExtend>();
	}

	/// <summary>
	/// The game: gameMgr with characterStateDataMgr and inputMgr, followCam on the main camera, the
	/// portrait UI (the landscape one hidden), the game at normal speed (x2 is a timed boost) and
	/// the game root with its map and spawn points (5 rows a side, 2 portals, 5 story places; the
	/// code skips index 0, the container), and its storyManager.
	/// </summary>
	public static void BuildCartoonDungeon()
	{
		GameObject uiRoot = UIRoot();
		GameObject root = uiRoot.transform.parent.gameObject;
		Obj("doorPoision", uiRoot);
		GameObject uiCamera = Obj("uiCamera", uiRoot);
		Obj("sceneEffect", uiCamera).SetActive(false);
		GameObject widthUi = Obj("uiCamera", Obj("UI Root_width", root));
		widthUi.SetActive(false);
		GameObject gameRoot = Obj("game Root", root);
		gameRoot.AddComponent<UIRoot>();
		GameObject map = Obj("gameMap", gameRoot);
		Obj("bg", map).AddComponent<UITexture>();
		Points(map, "PlayerSpawnPoint", 5, -300);
		Points(map, "SpawnPoint", 5, 300);
		Points(map, "PotalSpawnPoint", 2, 0);
		Points(map, "scenePoint", 5, 100);
		map.transform.Find("PotalSpawnPoint/1").localPosition = new Vector3(-450, -250, 0);
		map.transform.Find("PotalSpawnPoint/2").localPosition = new Vector3(450, -250, 0);

		Camera cam = Obj("Main Camera", root).AddComponent<Camera>();
		cam.gameObject.AddComponent<followCam>().camTransform = cam.transform;
		// The special skills reach what the camera shows: enemies it meets join gameMgr.playerSkillColliderPool.
		GameObject reach = Child("skillCollider", cam.gameObject);
		reach.tag = "SKILLCOLLIDER";
		BoxCollider2D box = reach.AddComponent<BoxCollider2D>();
		box.isTrigger = true;
		box.size = new Vector2(Screen.width, Screen.height);
		GameObject mgr = new GameObject("gameMgr");
		gameMgr game = mgr.AddComponent<gameMgr>();
		game.cameraSize = cam;
		game.uiCamera = uiCamera;
		game.widthUi = widthUi;
		// The scene's speed is the normal one; the speed button (startSpeedGame) doubles it.
		game.gameSpeed = globalGameData.gameOriginSpeed;
		mgr.AddComponent<characterStateDataMgr>();
		mgr.AddComponent<inputMgr>();
		// The scene holds its storyManager, so its Start has read the story table before a stage clear asks it.
		_ = storyManager.instance;
	}

	/// <summary>count points "1".."count" under a new container, rows 20 apart going down from y -200.</summary>
	static void Points(GameObject map, string name, int count, float x)
	{
		GameObject points = Child(name, map);
		for (int i = 1; i <= count; i++) Child(i.ToString(), points).transform.localPosition = new Vector3(x, -200 - 20 * (i - 1), 0);
	}

	/// <summary>The sample app's menu: DsUnityBaseSample on the Canvas with its three scene buttons, and its analytics.</summary>
	public static void BuildSample()
	{
		GameObject canvas = Obj("Canvas", null);
		Buttons(Obj("Panel", canvas), "btnSocialSample", "btnIAPSample", "btnDsPluginSample");
		canvas.AddComponent<DsUnityBaseSample>()._ga = Obj("GAv4", null).AddComponent<GoogleAnalyticsV4>();
	}

	/// <summary>The ads sample: DsPluginSample on the Canvas with Back and the video ad, IGAWorks notice and AdMob buttons (results show in a NotiPopup).</summary>
	public static void BuildDsPluginSample()
	{
		GameObject canvas = Obj("Canvas", null);
		Buttons(canvas, "btnBack");
		Buttons(Obj("Buttons", Obj("BottomPanel", canvas)), "VideoAds", "IgaworksNotiPopup", "Admob");
		canvas.AddComponent<DsPluginSample>();
	}

	/// <summary>The billing sample: MadIAPSample on the Canvas with the product Dropdown and the buy button Button1.</summary>
	public static void BuildIAPSample()
	{
		GameObject canvas = Obj("Canvas", null);
		GameObject panel = Obj("Panel", canvas);
		Buttons(panel, "Button1");
		canvas.AddComponent<MadIAPSample>()._dropDown = Obj("Dropdown", panel).AddComponent<UnityEngine.UI.Dropdown>();
	}

	/// <summary>A UnityEngine.UI Button on a new object under parent for each name.</summary>
	static void Buttons(GameObject parent, params string[] names)
	{
		foreach (string name in names) Obj(name, parent).AddComponent<UnityEngine.UI.Button>();
	}

	/// <summary>"/root" with the loading overlay (hidden) and "/root/UI Root", which the code reaches by path.</summary>
	static GameObject UIRoot()
	{
		GameObject root = Obj("root", null);
		Obj("loading", root).SetActive(false);
		GameObject uiRoot = Obj("UI Root", root);
		uiRoot.AddComponent<UIRoot>();
		Obj("popupPoision", uiRoot);
		return uiRoot;
	}

	/// <summary>A scene object under parent; missing children looked up under it are made as placeholders.</summary>
	static GameObject Obj(string name, GameObject parent)
	{
		GameObject go = Child(name, parent);
		go.isPlaceholder = true;
		return go;
	}

	/// <summary>An object under parent whose children are only those made here.</summary>
	static GameObject Child(string name, GameObject parent)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent.transform, false);
		return go;
	}
}
