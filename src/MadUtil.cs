using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace Mad
{
	/// <summary>
	/// The maker's helper library: JSON for the request and response classes, and the device id.
	/// The two JSON names are swapped: jsonStrToJsonObj writes a JSON string, jsonObjToJsonStr reads
	/// one into T (public fields included).
	/// </summary>
	public class MadUtil
	{
		private static MadUtil _instance;
		public static MadUtil instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new MadUtil();
				}
				return _instance;
			}
		}

		public string jsonStrToJsonObj(IDictionary<string, object> obj)
		{
			return JsonSerializer.Serialize(obj);
		}

		public T jsonObjToJsonStr<T>(string json)
		{
			return JsonUtility.FromJson<T>(json);
		}

		public string getDeviceUniqueId()
		{
			return SystemInfo.deviceUniqueIdentifier;
		}
	}
}
