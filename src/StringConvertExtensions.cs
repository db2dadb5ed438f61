using System.Globalization;

/// <summary>
/// Number parsing for strings read from JSON paths (invariant culture); text that is not a number
/// gives 0.
/// </summary>
public static class StringConvertExtensions
{
	public static int toInt(this string value) {
		int result;
		return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
	}

	public static float toFloat(this string value) {
		float result;
		return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0f;
	}
}
