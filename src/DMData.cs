using System.Globalization;

/// <summary>
/// Conversions of the DM framework between the text of JSON values and plain values.
/// </summary>
public static class DMData
{
	/// <summary>
	/// The value a text stands for: an int, else a float, else a bool ("true"/"false"), else the
	/// text itself.
	/// </summary>
	public static object String2Object( string value ) {
		int i;
		float f;
		bool b;
		if( int.TryParse( value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i ) ) {
			return i;
		}
		if( float.TryParse( value, NumberStyles.Float, CultureInfo.InvariantCulture, out f ) ) {
			return f;
		}
		if( bool.TryParse( value, out b ) ) {
			return b;
		}
		return value;
	}

	static object Plain( object value ) {
		string text = value as string;
		return text != null ? String2Object( text ) : value;
	}

	public static float toFloat( object value ) {
		object v = Plain( value );
		if( v is bool ) {
			return (bool)v ? 1f : 0f;
		}
		return v is int ? (int)v : v is float ? (float)v : 0f;
	}

	public static int toInt( object value ) {
		object v = Plain( value );
		return v is int ? (int)v : (int)toFloat( v );
	}

	public static bool toBool( object value ) {
		object v = Plain( value );
		return v is bool ? (bool)v : toFloat( v ) != 0f;
	}
}
