// Stand-in for PlayMaker (HutongGames.PlayMaker): the attributes actions put on their classes and
// fields. In PlayMaker they only guide the action editor; here they carry their arguments.
using System;

namespace HutongGames.PlayMaker
{
	/// <summary>
	/// Only three of PlayMaker's hints are defined here; PlayMaker's UIHint has many more members.
	/// </summary>
	public enum UIHint
	{
		None = 0,
		Script = 3,
		Variable = 10,
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActionCategoryAttribute : Attribute
	{
		public readonly string Category;
		public ActionCategoryAttribute(string category) { Category = category; }
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class TooltipAttribute : Attribute
	{
		public readonly string Text;
		public TooltipAttribute(string text) { Text = text; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RequiredFieldAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class UIHintAttribute : Attribute
	{
		public readonly UIHint Hint;
		public UIHintAttribute(UIHint hint) { Hint = hint; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class CheckForComponentAttribute : Attribute
	{
		public readonly Type Type0;
		public CheckForComponentAttribute(Type type0) { Type0 = type0; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class CompoundArrayAttribute : Attribute
	{
		public readonly string Name, FirstArrayName, SecondArrayName;
		public CompoundArrayAttribute(string name, string firstArrayName, string secondArrayName)
		{
			Name = name;
			FirstArrayName = firstArrayName;
			SecondArrayName = secondArrayName;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HasFloatSliderAttribute : Attribute
	{
		public readonly float MinValue, MaxValue;
		public HasFloatSliderAttribute(float minValue, float maxValue)
		{
			MinValue = minValue;
			MaxValue = maxValue;
		}
	}
}
