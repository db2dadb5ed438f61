// The player's commands, one a line: wait S, tap PATH, click [PATH:]TYPE METHOD [ARG …], fsm ACTION [in=NAME] [field=value …], open NAME, type PATH TEXT, pause S, key NAME, look [PATH], quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Commands
{
	public static void Run(string line)
	{
		string[] parts = line.Trim().Split(new[] { ' ' }, 2);
		string arg = parts.Length > 1 ? parts[1].Trim() : "";
		switch (parts[0])
		{
			case "wait": Wait(arg); break;
			case "pause": Pause(arg); break;
			case "tap": Tap(arg); break;
			case "click": Click(arg); break;
			case "key": Key(arg); break;
			case "look": Look(arg); break;
			case "fsm": Fsm(arg); break;
			case "open": Open(arg); break;
			case "type": Type(arg); break;
			case "quit": Engine.Quit(); break;
			default: Console.WriteLine("unknown command: " + parts[0] + " (wait S, tap PATH, click [PATH:]TYPE METHOD [ARG …], fsm ACTION [in=NAME] [field=value …], open NAME, type PATH TEXT, pause S, key NAME, look [PATH], quit)"); break;
		}
	}

	/// <summary>wait S: runs S seconds of game time.</summary>
	public static void Wait(string arg)
	{
		float s;
		if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out s) || s < 0) { Console.WriteLine("wait S: S is a number of seconds"); return; }
		Engine.Run(s);
	}

	/// <summary>pause S: the app goes to the background for S seconds (the game server's clock moves on) and comes back.</summary>
	public static void Pause(string arg)
	{
		float s;
		if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out s) || s < 0) { Console.WriteLine("pause S: S is a number of seconds"); return; }
		Engine.Pause(s);
		Engine.Frame();
	}

	/// <summary>
	/// tap PATH: a touch on the object at PATH for one frame: NGUI reports it under the finger
	/// (UICamera.hoveredObject) and sends it "OnClick", which its UIButton answers with its onClick.
	/// </summary>
	public static void Tap(string path)
	{
		GameObject go = Engine.Lookup(path);
		if (go == null || !go.activeInHierarchy) { Console.WriteLine("nothing at " + path); return; }
		Input.SetTouch(new Vector2(Screen.width / 2f, Screen.height / 2f));
		UICamera.hoveredObject = go;
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		Engine.Frame();
	}

	/// <summary>
	/// click [PATH:]TYPE METHOD [ARG …]: what a button wired in the scene does: an EventDelegate to
	/// METHOD of the scene's TYPE component (of the object at PATH when given), with the arguments the
	/// button's inspector would give it (an object as its path, a Vector3 as x,y,z). A parameter left
	/// out takes its default; the last argument takes the rest of the line, so it may be a path with spaces.
	/// </summary>
	public static void Click(string arg)
	{
		GameObject on = null;
		int colon = arg.IndexOf(':');
		if (arg.StartsWith("/") && colon > 0)
		{
			on = Engine.Lookup(arg.Substring(0, colon));
			if (on == null) { Console.WriteLine("nothing at " + arg.Substring(0, colon)); return; }
			arg = arg.Substring(colon + 1);
		}
		string[] p = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (p.Length < 2) { Console.WriteLine("click [PATH:]TYPE METHOD [ARG …]"); return; }
		MonoBehaviour target = Array.Find(on != null ? on.GetComponents<MonoBehaviour>() : UnityEngine.Object.FindObjectsOfType<MonoBehaviour>(), b => b.GetType().Name == p[0]);
		if (target == null) { Console.WriteLine("no " + p[0] + (on != null ? " on " + on.name : " in the scene")); return; }
		int given = p.Length - 2;
		MethodInfo[] methods = Array.FindAll(target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic), m => m.Name == p[1]
			&& Array.FindAll(m.GetParameters(), a => !a.IsOptional).Length <= given && (given <= m.GetParameters().Length || m.GetParameters().Length > 0));
		MethodInfo method = Array.Find(methods, m => m.GetParameters().Length == given) ?? (methods.Length > 0 ? methods[0] : null);
		if (method == null) { Console.WriteLine(p[0] + " has no " + p[1] + " taking " + given + " arguments"); return; }
		try
		{
			ParameterInfo[] types = method.GetParameters();
			if (types.Length == 0) new EventDelegate(target, p[1]).Execute();
			else
			{
				object[] values = new object[types.Length];
				for (int i = 0; i < types.Length; i++)
				{
					if (i >= given) { values[i] = types[i].DefaultValue; continue; }
					string text = i == types.Length - 1 ? string.Join(" ", p, i + 2, p.Length - i - 2) : p[i + 2];
					Type t = types[i].ParameterType;
					if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
					{
						GameObject go = Engine.Lookup(text);
						if (go == null) { Console.WriteLine("nothing at " + text); return; }
						values[i] = t == typeof(GameObject) ? go : go.GetComponent(t);
					}
					else if (t == typeof(Vector3)) values[i] = FsmCommand.FromText(t, text);
					else values[i] = t.IsEnum ? Enum.Parse(t, text) : Convert.ChangeType(text, t, CultureInfo.InvariantCulture);
				}
				method.Invoke(target, values);
			}
		}
		catch (Exception e)
		{
			if (e is TargetInvocationException) e = e.InnerException;
			Console.WriteLine("exception: " + e.GetType().Name + ": " + e.Message);
		}
		Engine.Frame();
	}

	/// <summary>
	/// open NAME: what a scene button whose FSM opens popup NAME does, as gameMgr's load…PopupPrefab
	/// methods do: the prefab prefab/popup/NAME at the scene's top, at popupPoision, named NAME.
	/// </summary>
	public static void Open(string name)
	{
		GameObject at = GameObject.Find("/root/UI Root/popupPoision");
		GameObject prefab = name.Length == 0 || at == null ? null : Resources.Load("prefab/popup/" + name) as GameObject;
		if (prefab == null) { Console.WriteLine(at == null ? "no popupPoision in this scene" : "open NAME: NAME is a popup prefab's name"); return; }
		GameObject popup = (GameObject)UnityEngine.Object.Instantiate(prefab, at.transform.position, Quaternion.identity);
		popup.transform.name = prefab.name;
		Engine.Frame();
	}

	/// <summary>type PATH TEXT: the user types TEXT into the NGUI input at PATH (the longest leading part of the line naming an object); its label shows TEXT.</summary>
	public static void Type(string arg)
	{
		string[] words = arg.Split(' ');
		for (int n = words.Length; n > 0; n--)
		{
			GameObject go = Engine.Lookup(string.Join(" ", words, 0, n));
			if (go == null) continue;
			UILabel label = go.GetComponent<UILabel>();
			if (label == null) { Console.WriteLine("no input at " + go.name); return; }
			label.text = string.Join(" ", words, n, words.Length - n);
			Engine.Frame();
			return;
		}
		Console.WriteLine("type PATH TEXT: nothing at " + arg);
	}

	/// <summary>key NAME: the key (a KeyCode name, e.g. Escape) is down for one frame.</summary>
	public static void Key(string name)
	{
		if (!Enum.IsDefined(typeof(KeyCode), name)) { Console.WriteLine("key NAME: NAME is a KeyCode name, e.g. Escape"); return; }
		Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), name));
		Engine.Frame();
	}

	/// <summary>What an object shows: NGUI label text, sprite name (and fill), texture, bar value; a UnityEngine.UI Text's text, a Dropdown's options and choice.</summary>
	static string Widgets(GameObject go)
	{
		List<string> shows = new List<string>();
		// The components the object has: GetComponents<T> would add a T to a placeholder.
		foreach (UIWidget w in go.GetComponents<Component>().OfType<UIWidget>())
		{
			if (w is UILabel l && !string.IsNullOrEmpty(l.text)) shows.Add("\"" + l.text + "\"");
			else if (w is UISprite s && !string.IsNullOrEmpty(s.spriteName)) shows.Add("sprite " + s.spriteName + (s.fillAmount < 1f ? " fill " + Number(s.fillAmount) : ""));
			else if (w is UITexture t && t.mainTexture != null) shows.Add("texture " + t.mainTexture.name);
		}
		foreach (UIProgressBar b in go.GetComponents<Component>().OfType<UIProgressBar>())
			shows.Add("value " + Number(b.value));
		foreach (Component c in go.GetComponents<Component>())
			if (c is UnityEngine.UI.Text x && !string.IsNullOrEmpty(x.text)) shows.Add("\"" + x.text + "\"");
			else if (c is UnityEngine.UI.Dropdown d) shows.Add("options " + string.Join(" | ", d.options.Select(o => "\"" + o.text + "\"")) + "  choice " + d.value);
		return string.Join("  ", shows);
	}

	/// <summary>What an AudioSource plays: its clip while playing, and whether it is muted.</summary>
	static string Sound(GameObject go)
	{
		AudioSource a = go.GetComponents<Component>().OfType<AudioSource>().FirstOrDefault();
		if (a == null) return null;
		return (a.isPlaying && a.clip != null ? "playing " + a.clip.name : "") + (a.mute ? " muted" : "");
	}

	/// <summary>
	/// What look PATH adds for the object at PATH itself: its local position and rotation, its
	/// widget's colour (r,g,b), alpha and size, its AudioSource's volume; on the UI root, NGUI's
	/// sound volume (what NGUI plays the UI's sounds at).
	/// </summary>
	static string Details(GameObject go)
	{
		List<string> shows = new List<string> { "position " + Vector(go.transform.localPosition), "rotation " + Vector(go.transform.localEulerAngles) };
		foreach (UIWidget w in go.GetComponents<Component>().OfType<UIWidget>())
			shows.Add("colour " + Number(w.color.r) + "," + Number(w.color.g) + "," + Number(w.color.b) + "  alpha " + Number(w.alpha) + "  size " + w.width + "x" + w.height);
		foreach (AudioSource a in go.GetComponents<Component>().OfType<AudioSource>())
			shows.Add("volume " + Number(a.volume));
		if (go.GetComponents<Component>().OfType<UIRoot>().Any())
			shows.Add("sound volume " + Number(NGUITools.soundVolume));
		return string.Join("  ", shows);
	}

	static string Vector(Vector3 v) { return Number(v.x) + "," + Number(v.y) + "," + Number(v.z); }

	// Rounded first, so a -0.001 shows as 0, not -0.
	static string Number(float f) { return (Math.Round(f, 2) + 0.0).ToString("0.##", CultureInfo.InvariantCulture); }

	/// <summary>fsm ACTION [in=NAME] [field=value …]: an FSM on a new object (or an earlier one) runs the PlayMaker action (FsmCommand).</summary>
	public static PlayMakerFSM Fsm(string arg)
	{
		return FsmCommand.Run(arg);
	}

	/// <summary>look [PATH]: the active objects under PATH (default every root), indented by depth.</summary>
	public static void Look(string path)
	{
		if (path.Length == 0)
		{
			if (Engine.Roots.Count == 0) Console.WriteLine("(no objects)");
			foreach (GameObject root in Engine.Roots) Print(root, 0);
			return;
		}
		GameObject go = Engine.Lookup(path);
		if (go == null || !go.activeInHierarchy) Console.WriteLine("nothing at " + path);
		else Print(go, 0, true);
	}

	static void Print(GameObject go, int depth, bool itself = false)
	{
		if (!go.activeSelf) return;
		List<string> shows = new List<string>();
		// What the object shows: its widgets and its sound; for the object at PATH, its details too.
		foreach (string s in new[] { Widgets(go), Sound(go), itself ? Details(go) : null })
			if (!string.IsNullOrEmpty(s)) shows.Add(s);
		Console.WriteLine(new string(' ', depth * 2) + go.name + (shows.Count > 0 ? "  " + string.Join("  ", shows) : ""));
		foreach (Transform child in go.transform) Print(child.gameObject, depth + 1);
	}
}
