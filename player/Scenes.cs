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
		Prefabs();
	}

	/// <summary>
	/// What the prefabs the code instantiates carry and relies on: SoundList holds the soundMgr, its
	/// one-shot AudioSource and the bgm loop source (a prefab of its own).
	/// </summary>
	static void Prefabs()
	{
		GameObject soundList = (GameObject)Resources.Load("prefab/sound/SoundList");
		if (soundList.GetComponents<soundMgr>().Length > 0) return;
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

	/// <summary>The title: mainTitleMgr with the title image and version label, analytics, the tap target "UI Root" and the loading overlay.</summary>
	public static void BuildMainTitle()
	{
		GameObject uiRoot = UIRoot();
		Obj("clientVer", Obj("Camera", uiRoot)).AddComponent<UILabel>();
		mainTitleMgr title = Obj("mainTitleMgr", uiRoot).AddComponent<mainTitleMgr>();
		title.titleImg = Obj("titleImg", uiRoot).AddComponent<UITexture>();
		GameObject ga = new GameObject("googleAnalyticsMgr");
		ga.AddComponent<googleAnalyticsMgr>()._ga = ga.AddComponent<GoogleAnalyticsV4>();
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
		GameObject go = new GameObject(name);
		go.isPlaceholder = true;
		if (parent != null) go.transform.SetParent(parent.transform, false);
		return go;
	}
}
