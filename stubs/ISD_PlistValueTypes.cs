// Stand-in for Stan's Assets IOS Deploy (ISD): the type of an Info.plist value in its build settings.
public enum ISD_PlistValueTypes
{
	String,
	Integer,
	Float,
	Boolean,
	Array,
	Dictionary
}
