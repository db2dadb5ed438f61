/*
 * Serializable settings records for build post-processing: frameworks and libraries by name with
 * an optional flag, and plist entries with one value field per ISD_PlistValueTypes type.
 */
using UnityEngine;
using System;

[Serializable]
public class ISD_Framework
{  
	public string Name;
	public bool   IsOptional;
    public bool IsOpen = true;
}   

[Serializable]
public class ISD_Lib
{
    public string Name;
    public bool IsOptional;
    public bool IsOpen = true;
}   
[Serializable]
public class ISD_VariableListed
{
    public ISD_PlistValueTypes Type;
    public string DictKey = string.Empty;
    public int IntegerValue = 0;
    public string StringValue = string.Empty;
    public float FloatValue = 0f;
    public bool BooleanValue = true;
    public bool IsOpen = true;
}
