// The player's commands, one a line: wait S, look [PATH], fsm ACTION [field=value …], quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Commands
{
	/// <summary>
	/// What an object shows, for `look`: each describer returns a short text or null. The NGUI
	/// stand-in adds its label text, sprite name, texture and slider value here.
	/// </summary>
	public static readonly List<Func<GameObject, string>> Describers = new List<Func<GameObject, string>>();

	public static void Run(string line)
	{
		string[] parts = line.Trim().Split(new[] { ' ' }, 2);
		string arg = parts.Length > 1 ? parts[1].Trim() : "";
		switch (parts[0])
		{
			case "wait": Wait(arg); break;
			case "look": Look(arg); break;
			case "fsm": Fsm(arg); break;
			case "quit": Engine.Quit(); break;
			default: Console.WriteLine("unknown command: " + parts[0] + " (wait S, look [PATH], fsm ACTION [field=value …], quit)"); break;
		}
	}

	/// <summary>wait S: runs S seconds of game time.</summary>
	public static void Wait(string arg)
	{
		float s;
		if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out s) || s < 0) { Console.WriteLine("wait S: S is a number of seconds"); return; }
		Engine.Run(s);
	}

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
		foreach (Func<GameObject, string> d in Describers)
		{
			string s = d(go);
			if (!string.IsNullOrEmpty(s)) shows.Add(s);
		}
		Console.WriteLine(new string(' ', depth * 2) + go.name + (shows.Count > 0 ? "  " + string.Join("  ", shows) : ""));
		foreach (Transform child in go.transform) Print(child.gameObject, depth + 1);
	}
}
