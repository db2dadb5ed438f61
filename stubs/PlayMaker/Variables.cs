// Stand-in for PlayMaker (HutongGames.PlayMaker): the FSM variable types. A variable has a name and
// a value; an action field set to "use variable" with no name is None. Plain values convert to
// variables implicitly, as in PlayMaker.
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	public abstract class NamedVariable
	{
		public string Name { get; set; }
		public bool UseVariable { get; set; }
		public bool IsNone { get { return UseVariable && string.IsNullOrEmpty(Name); } }
		public abstract object RawValue { get; set; }
	}

	public class FsmBool : NamedVariable
	{
		public bool Value { get; set; }
		public override object RawValue { get { return Value; } set { Value = (bool)value; } }
		public static implicit operator FsmBool(bool value) { return new FsmBool { Value = value }; }
	}

	public class FsmInt : NamedVariable
	{
		public int Value { get; set; }
		public override object RawValue { get { return Value; } set { Value = (int)value; } }
		public static implicit operator FsmInt(int value) { return new FsmInt { Value = value }; }
	}

	public class FsmFloat : NamedVariable
	{
		public float Value { get; set; }
		public override object RawValue { get { return Value; } set { Value = (float)value; } }
		public static implicit operator FsmFloat(float value) { return new FsmFloat { Value = value }; }
	}

	public class FsmString : NamedVariable
	{
		string value = "";
		public string Value { get { return value; } set { this.value = value; } }
		public override object RawValue { get { return value; } set { this.value = (string)value; } }
		public static implicit operator FsmString(string value) { return new FsmString { Value = value }; }
	}

	public class FsmGameObject : NamedVariable
	{
		public GameObject Value { get; set; }
		public override object RawValue { get { return Value; } set { Value = (GameObject)value; } }
	}

	public class FsmColor : NamedVariable
	{
		public Color Value { get; set; }
		public override object RawValue { get { return Value; } set { Value = (Color)value; } }
		public static implicit operator FsmColor(Color value) { return new FsmColor { Value = value }; }
	}

	public class FsmVector3 : NamedVariable
	{
		public Vector3 Value { get; set; }
		public override object RawValue { get { return Value; } set { Value = (Vector3)value; } }
	}

	public enum OwnerDefaultOption
	{
		UseOwner,
		SpecifyGameObject,
	}

	/// <summary>The action's target: the FSM's own object, or a given one.</summary>
	public class FsmOwnerDefault
	{
		public OwnerDefaultOption OwnerOption { get; set; }
		public FsmGameObject GameObject { get; set; } = new FsmGameObject();
	}

	public class FsmEvent
	{
		public string Name { get; set; }
		public FsmEvent(string name) { Name = name; }
	}

	/// <summary>A reference to a variable of any type; UpdateValue reads it into the typed fields.</summary>
	public class FsmVar
	{
		public NamedVariable NamedVar;
		public string stringValue;
		public int intValue;
		public float floatValue;
		public bool boolValue;
		public Color colorValue;
		public Vector3 vector3Value;
		public GameObject gameObjectValue;

		public void UpdateValue()
		{
			object v = NamedVar == null ? null : NamedVar.RawValue;
			if (v is string) stringValue = (string)v;
			else if (v is int) intValue = (int)v;
			else if (v is float) floatValue = (float)v;
			else if (v is bool) boolValue = (bool)v;
			else if (v is Color) colorValue = (Color)v;
			else if (v is Vector3) vector3Value = (Vector3)v;
			else if (NamedVar is FsmGameObject) gameObjectValue = (GameObject)v;
		}
	}

	/// <summary>The variables an FSM owns, found by name and type.</summary>
	public class FsmVariables
	{
		public static FsmVariables GlobalVariables { get; } = new FsmVariables();

		readonly List<NamedVariable> variables = new List<NamedVariable>();

		/// <summary>Stand-in hook: declares a variable (an FSM graph declares them in the editor).</summary>
		public void Add(NamedVariable variable)
		{
			variables.RemoveAll(v => v.Name == variable.Name);
			variables.Add(variable);
		}

		public NamedVariable FindVariable(string name) { return variables.Find(v => v.Name == name); }

		T Find<T>(string name) where T : NamedVariable { return FindVariable(name) as T; }

		public FsmBool FindFsmBool(string name) { return Find<FsmBool>(name); }
		public FsmInt FindFsmInt(string name) { return Find<FsmInt>(name); }
		public FsmFloat FindFsmFloat(string name) { return Find<FsmFloat>(name); }
		public FsmString FindFsmString(string name) { return Find<FsmString>(name); }
		public FsmColor FindFsmColor(string name) { return Find<FsmColor>(name); }
		public FsmGameObject FindFsmGameObject(string name) { return Find<FsmGameObject>(name); }
	}
}
