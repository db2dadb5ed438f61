// The player's `fsm ACTION [in=NAME] [field=value …]` command: a PlayMaker FSM on a new object (or
// the one an earlier line named) runs one action of src's HutongGames.PlayMaker.Actions, as a state
// of a scene's FSM graph would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using HutongGames.PlayMaker;
using UnityEngine;

public static class FsmCommand
{
	/// <summary>
	/// Reset, then the fields as PlayMaker's loader leaves them (no null variable), then the given
	/// fields (text: a number, word, path, "x,y,z", array items split by ';'), then OnEnter and
	/// OnUpdate each frame while the action runs (up to 10 s); prints the variables it stores. The
	/// FSM is named after the action, or NAME with in=NAME (its object "NAME (fsm)"); in=NAME of an
	/// FSM an earlier line made runs the action as its next state, so its variables and /JS/ store
	/// carry over. Returns the FSM, or null when the action or a field is unknown.
	/// </summary>
	public static PlayMakerFSM Run(string arg)
	{
		List<string> words = new List<string>(arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
		Type type = words.Count == 0 ? null : typeof(NGuiPlaymakerEvent).Assembly.GetType("HutongGames.PlayMaker.Actions." + words[0]);
		if (type == null || !typeof(FsmStateAction).IsAssignableFrom(type)) { Console.WriteLine("fsm ACTION [in=NAME] [field=value …]: no action " + (words.Count == 0 ? "given" : words[0])); return null; }

		FsmStateAction action = (FsmStateAction)Activator.CreateInstance(type);
		action.Reset();
		foreach (FieldInfo f in type.GetFields())
			f.SetValue(action, Loaded(f.FieldType, f.GetValue(action)));

		// A value may hold spaces ("/root/UI Root/x"): a word without '=' continues the one before.
		List<string> pairs = new List<string>();
		for (int i = 1; i < words.Count; i++)
			if (words[i].Contains("=") || pairs.Count == 0) pairs.Add(words[i]);
			else pairs[pairs.Count - 1] += " " + words[i];
		string name = words[0];
		int named = pairs.FindIndex(p => p.StartsWith("in="));
		if (named >= 0) { name = pairs[named].Substring(3); pairs.RemoveAt(named); }
		foreach (string pair in pairs)
		{
			int eq = pair.IndexOf('=');
			FieldInfo f = eq > 0 ? type.GetField(pair.Substring(0, eq)) : null;
			if (f == null) { Console.WriteLine(words[0] + " has no field " + pair); return null; }
			try { f.SetValue(action, FromText(f.FieldType, pair.Substring(eq + 1))); }
			catch (FormatException) { Console.WriteLine(words[0] + "." + f.Name + " (" + f.FieldType.Name + ") can't be " + pair.Substring(eq + 1)); return null; }
		}

		// The FSM's object is kept under the root "fsm", apart from the scene's top, where popupMgr
		// would take an object named "…Popup…" for a popup, and named "NAME (fsm)", so that an
		// action's GameObject.Find of a scene object never finds it. The latest FSM of that name an
		// earlier line made, else a new one.
		GameObject holder = GameObject.Find("/fsm") ?? new GameObject("fsm");
		PlayMakerFSM fsm = holder.GetComponentsInChildren<PlayMakerFSM>().LastOrDefault(f => f.FsmName == name);
		if (fsm == null)
		{
			GameObject owner = new GameObject(name + " (fsm)");
			owner.transform.SetParent(holder.transform, false);
			fsm = owner.AddComponent<PlayMakerFSM>();
			fsm.FsmName = name;
		}
		// Each variable field is bound to an FSM variable of its name, as the graph binds them.
		foreach (FieldInfo f in type.GetFields())
		{
			NamedVariable v = f.GetValue(action) as NamedVariable;
			if (v == null || v.UseVariable) continue;
			if (string.IsNullOrEmpty(v.Name)) v.Name = f.Name;
			fsm.FsmVariables.Add(v);
		}
		try { fsm.Fsm.EnterState(action); }
		catch (Exception e) { Console.WriteLine("exception: " + e.GetType().Name + ": " + e.Message + " (" + e.StackTrace.Split('\n')[0].Trim() + ")"); }
		for (int i = 0; i < 300 && fsm.Fsm.IsRunning && !Engine.quit; i++)
			Engine.Frame();
		// What a get action stored: its variable fields.
		foreach (FieldInfo f in type.GetFields())
			if (f.GetValue(action) is NamedVariable v && !v.IsNone && f.GetCustomAttribute<UIHintAttribute>()?.Hint == UIHint.Variable)
				Console.WriteLine(v.Name + " = " + Convert.ToString(v.RawValue is float n ? Math.Round(n, 4) : v.RawValue, CultureInfo.InvariantCulture));
		return fsm;
	}

	/// <summary>A field as PlayMaker loads a saved action: no null variable, array or array item.</summary>
	static object Loaded(Type t, object value)
	{
		if (t.IsArray)
		{
			Array a = (Array)value ?? Array.CreateInstance(t.GetElementType(), 0);
			for (int i = 0; i < a.Length; i++) a.SetValue(Loaded(t.GetElementType(), a.GetValue(i)), i);
			return a;
		}
		if (value == null && (typeof(NamedVariable).IsAssignableFrom(t) || t == typeof(FsmOwnerDefault)))
			return Activator.CreateInstance(t);
		return value;
	}

	internal static object FromText(Type t, string text)
	{
		CultureInfo inv = CultureInfo.InvariantCulture;
		if (t.IsArray)
		{
			string[] items = text.Split(';');
			Array a = Array.CreateInstance(t.GetElementType(), items.Length);
			for (int i = 0; i < items.Length; i++) a.SetValue(FromText(t.GetElementType(), items[i]), i);
			return a;
		}
		if (typeof(NamedVariable).IsAssignableFrom(t))
		{
			NamedVariable v = (NamedVariable)Activator.CreateInstance(t);
			v.RawValue = FromText(t.GetProperty("Value").PropertyType, text);
			return v;
		}
		if (t == typeof(FsmOwnerDefault))
			return new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = new FsmGameObject { Value = Find(text) } };
		if (t == typeof(FsmEvent)) return new FsmEvent(text);
		if (t == typeof(string)) return text;
		if (t == typeof(bool)) return bool.Parse(text);
		if (t == typeof(int)) return int.Parse(text, inv);
		if (t == typeof(float)) return float.Parse(text, inv);
		if (t.IsEnum) return Enum.Parse(t, text);
		if (t == typeof(GameObject)) return Find(text);
		if (typeof(Component).IsAssignableFrom(t)) { GameObject go = Find(text); return go == null ? null : go.GetComponent(t); }
		float[] n = Array.ConvertAll(text.Split(','), s => float.Parse(s, inv));
		if (t == typeof(Vector3)) return new Vector3(n[0], n[1], n[2]);
		if (t == typeof(Color)) return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1f);
		throw new FormatException();
	}

	static GameObject Find(string path)
	{
		GameObject go = path.Length == 0 ? null : GameObject.Find(path);
		if (go == null && path.Length > 0) Console.WriteLine("no object " + path);
		return go;
	}
}
