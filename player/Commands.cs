// The player's commands, one a line: wait S, tap PATH, click TYPE METHOD [ARG …], fsm ACTION [field=value …], key NAME, look [PATH], quit.
using System;
using System.Collections.Generic;
using System.Globalization;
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
			case "quit": Engine.Quit(); break;
			default: Console.WriteLine("unknown command: " + parts[0] + " (wait S, tap PATH, click TYPE METHOD [ARG …], fsm ACTION [field=value …], pause S, key NAME, look [PATH], quit)"); break;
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
	/// click TYPE METHOD [ARG …]: what a button wired in the scene does: an EventDelegate to METHOD of
	/// the scene's TYPE component, with the arguments the button's inspector would give it.
	/// </summary>
	public static void Click(string arg)
	{
		string[] p = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (p.Length < 2) { Console.WriteLine("click TYPE METHOD [ARG …]"); return; }
		MonoBehaviour target = Array.Find(UnityEngine.Object.FindObjectsOfType<MonoBehaviour>(), b => b.GetType().Name == p[0]);
		if (target == null) { Console.WriteLine("no " + p[0] + " in the scene"); return; }
		try
		{
			if (p.Length == 2) new EventDelegate(target, p[1]).Execute();
			else
			{
				MethodInfo method = Array.Find(target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic),
					m => m.Name == p[1] && m.GetParameters().Length == p.Length - 2);
				if (method == null) { Console.WriteLine(p[0] + " has no " + p[1] + " taking " + (p.Length - 2) + " arguments"); return; }
				ParameterInfo[] types = method.GetParameters();
				object[] values = new object[types.Length];
				for (int i = 0; i < types.Length; i++)
					values[i] = types[i].ParameterType.IsEnum ? Enum.Parse(types[i].ParameterType, p[i + 2])
						: Convert.ChangeType(p[i + 2], types[i].ParameterType, CultureInfo.InvariantCulture);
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

	/// <summary>key NAME: the key (a KeyCode name, e.g. Escape) is down for one frame.</summary>
	public static void Key(string name)
	{
		if (!Enum.IsDefined(typeof(KeyCode), name)) { Console.WriteLine("key NAME: NAME is a KeyCode name, e.g. Escape"); return; }
		Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), name));
		Engine.Frame();
	}

	/// <summary>What an NGUI object shows: label text, sprite name (and fill), texture, bar value.</summary>
	static string Widgets(GameObject go)
	{
		List<string> shows = new List<string>();
		foreach (UIWidget w in go.GetComponents<UIWidget>())
		{
			if (w is UILabel l && !string.IsNullOrEmpty(l.text)) shows.Add("\"" + l.text + "\"");
			else if (w is UISprite s && !string.IsNullOrEmpty(s.spriteName)) shows.Add("sprite " + s.spriteName + (s.fillAmount < 1f ? " fill " + Number(s.fillAmount) : ""));
			else if (w is UITexture t && t.mainTexture != null) shows.Add("texture " + t.mainTexture.name);
		}
		foreach (UIProgressBar b in go.GetComponents<UIProgressBar>())
			shows.Add("value " + Number(b.value));
		return string.Join("  ", shows);
	}

	/// <summary>What an AudioSource plays: its clip while playing, and whether it is muted.</summary>
	static string Sound(GameObject go)
	{
		AudioSource a = go.GetComponents<AudioSource>().Length > 0 ? go.GetComponents<AudioSource>()[0] : null;
		if (a == null) return null;
		return (a.isPlaying && a.clip != null ? "playing " + a.clip.name : "") + (a.mute ? " muted" : "");
	}

	static string Number(float f) { return f.ToString("0.##", CultureInfo.InvariantCulture); }

	/// <summary>fsm ACTION [field=value …]: an FSM on a new object runs the PlayMaker action (FsmCommand).</summary>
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
		else Print(go, 0);
	}

	static void Print(GameObject go, int depth)
	{
		if (!go.activeSelf) return;
		List<string> shows = new List<string>();
		// What the object shows: its widgets and its sound.
		foreach (string s in new[] { Widgets(go), Sound(go) })
			if (!string.IsNullOrEmpty(s)) shows.Add(s);
		Console.WriteLine(new string(' ', depth * 2) + go.name + (shows.Count > 0 ? "  " + string.Join("  ", shows) : ""));
		foreach (Transform child in go.transform) Print(child.gameObject, depth + 1);
	}
}
