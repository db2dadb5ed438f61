// Stand-in for the Unity engine: Time (game time, never the wall clock), Input (set by the player
// for one frame), Application, Screen, SystemInfo, QualitySettings, PlayerPrefs (a file under
// Application.persistentDataPath), Debug (one line on stdout), JsonUtility, TextEditor and the
// Android Java bridge (the Java classes a plugin stand-in provides answer; other calls return defaults).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		internal static double t, ut;
		static float dt, udt;
		public static float timeScale = 1;
		public static float time { get { return (float)t; } }
		public static float deltaTime { get { return dt; } }
		public static float unscaledDeltaTime { get { return udt; } }
		public static float realtimeSinceStartup { get { return (float)ut; } }
		public static int frameCount { get; private set; }

		internal static void Advance(float step)
		{
			frameCount++;
			udt = step;
			dt = step * timeScale;
			ut += udt;
			t += dt;
		}
		internal static void Reset() { t = ut = 0; dt = udt = 0; timeScale = 1; frameCount = 0; }
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		Menu = 319, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	public static class Input
	{
		static Touch[] next = new Touch[0], now = new Touch[0];
		static HashSet<KeyCode> nextKeys = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();

		/// <summary>Not Unity API: a touch at this screen position, begun in the next frame only.</summary>
		public static void SetTouch(Vector2 position) { next = new[] { new Touch { position = position, phase = TouchPhase.Began, tapCount = 1 } }; }
		/// <summary>Not Unity API: this key goes down in the next frame only.</summary>
		public static void SetKey(KeyCode key) { nextKeys.Add(key); }

		internal static void BeginFrame() { now = next; next = new Touch[0]; keys = nextKeys; nextKeys = new HashSet<KeyCode>(); }
		internal static void EndFrame() { now = new Touch[0]; keys = new HashSet<KeyCode>(); }
		internal static void Reset() { next = now = new Touch[0]; nextKeys = new HashSet<KeyCode>(); keys = new HashSet<KeyCode>(); }

		public static int touchCount { get { return now.Length; } }
		public static Touch[] touches { get { return (Touch[])now.Clone(); } }
		public static Touch GetTouch(int index) { return now[index]; }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
		LinuxPlayer = 13, LinuxEditor = 16
	}

	public enum SystemLanguage
	{
		Afrikaans = 0, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
		Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
		Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
		Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
		ChineseTraditional, Unknown
	}

	public static class Application
	{
		/// <summary>The folder named by PERSISTENT_DATA_PATH, else data/ under the working directory.</summary>
		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Directory.GetCurrentDirectory(), "data");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		/// <summary>
		/// A fixed value: always Android, while Unity reports the platform the player runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		/// <summary>SYSTEM_LANGUAGE (a SystemLanguage name), else English.</summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				SystemLanguage l;
				return Enum.TryParse(Environment.GetEnvironmentVariable("SYSTEM_LANGUAGE"), out l) ? l : SystemLanguage.English;
			}
		}
		public static void Quit() { if (Engine.inFrame) Engine.quit = true; else Engine.Quit(); }
		/// <summary>
		/// Prints the URL instead of opening it as Unity does.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("open url: " + url); }
	}

	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

	public static class Screen
	{
		public static int width { get; private set; } = 720;
		public static int height { get; private set; } = 1280;
		public static bool fullScreen { get; set; } = true;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		/// <summary>
		/// The new size shows at once, while Unity applies a resolution change when the current
		/// frame ends.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
		internal static void Reset() { width = 720; height = 1280; orientation = ScreenOrientation.Portrait; }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// A fixed value, unlike Unity, which reports the device's memory in megabytes.
		/// </summary>
		public static int systemMemorySize { get { return 3072; } }
		/// <summary>The same for one data folder (the stand-in's device): a hash of its path.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				byte[] path = System.Text.Encoding.UTF8.GetBytes(Path.GetFullPath(Application.persistentDataPath));
				return Convert.ToHexString(System.Security.Cryptography.MD5.HashData(path)).ToLowerInvariant();
			}
		}
	}

	public static class QualitySettings
	{
		static int level = 3;
		/// <summary>
		/// A fixed list of six levels, unlike Unity, which returns the levels set up in the
		/// project; SetQualityLevel only clamps into this range.
		/// </summary>
		public static string[] names { get { return new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" }; } }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { level = Mathf.Clamp(index, 0, names.Length - 1); }
	}

	/// <summary>Kept in PlayerPrefs.json under Application.persistentDataPath, written by Save (and at quit).</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string[]> prefs;
		static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		static Dictionary<string, string[]> Prefs
		{
			get
			{
				if (prefs == null)
					prefs = System.IO.File.Exists(File)
						? JsonSerializer.Deserialize<Dictionary<string, string[]>>(System.IO.File.ReadAllText(File))
						: new Dictionary<string, string[]>();
				return prefs;
			}
		}
		internal static void Reset() { prefs = null; }
		static string Get(string key, string type) { string[] v; return Prefs.TryGetValue(key, out v) && v[0] == type ? v[1] : null; }

		public static void SetInt(string key, int value) { Prefs[key] = new[] { "int", value.ToString() }; }
		public static void SetFloat(string key, float value) { Prefs[key] = new[] { "float", value.ToString("R", System.Globalization.CultureInfo.InvariantCulture) }; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { string v = Get(key, "int"); return v != null ? int.Parse(v) : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0); }
		public static float GetFloat(string key, float defaultValue) { string v = Get(key, "float"); return v != null ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : defaultValue; }
		public static void Save() { if (prefs != null) System.IO.File.WriteAllText(File, JsonSerializer.Serialize(prefs)); }
	}

	/// <summary>Each log call prints one line on standard output.</summary>
	public static class Debug
	{
		/// <summary>
		/// Always false, while Unity gives true in the editor and in development builds.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }
		public static void Log(object message) { Console.WriteLine(message == null ? "Null" : message.ToString()); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Log("warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Log("error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0, bool depthTest = true) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0, bool depthTest = true) { }
	}

	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
		/// <summary>
		/// With IncludeFields, System.Text.Json fills public fields and properties but no private
		/// fields, unlike Unity, which fills private [SerializeField] fields and ignores
		/// properties.
		/// </summary>
		public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
	}

	public class GUIContent
	{
		public string text;
		public GUIContent() { text = ""; }
		public GUIContent(string text) { this.text = text; }
	}

	public static class GUIUtility
	{
		/// <summary>The device clipboard.</summary>
		public static string systemCopyBuffer { get; set; } = "";
	}

	public class TextEditor
	{
		public GUIContent content = new GUIContent();
		public string text { get { return content.text; } set { content.text = value; } }
		public void OnFocus() { }
		/// <summary>
		/// Copies the whole text, unlike Unity, which copies only the selection.
		/// </summary>
		public void Copy() { GUIUtility.systemCopyBuffer = content.text; }
	}

	/// <summary>The Android Java bridge: no Java here. The Java classes a plugin stand-in provides
	/// (Stubs.JavaObject) answer Call and GetStatic; other calls do nothing and return default values.</summary>
	public class AndroidJavaObject : IDisposable
	{
		readonly Stubs.JavaObject java;
		public AndroidJavaObject(string className, params object[] args) { java = Stubs.JavaObject.Create(className, args); }
		public void Call(string methodName, params object[] args) { if (java != null) java.Call(methodName, args); }
		public ReturnType Call<ReturnType>(string methodName, params object[] args) { return default; }
		public FieldType GetStatic<FieldType>(string fieldName) { return java != null && java.GetStatic(fieldName) is FieldType v ? v : default; }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
