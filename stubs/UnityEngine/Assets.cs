// Stand-in for the Unity engine: assets and scene-level components - Resources (text assets from
// Resources/ in the output folder, blank placeholders for everything else), TextAsset, AudioClip,
// Texture, AudioSource, Camera (orthographic), Renderer, TextMesh, 2D colliders, WWW (served from
// www/ in the output folder), AsyncOperation and SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text { get; private set; }
		public byte[] bytes { get { return Encoding.UTF8.GetBytes(text ?? ""); } }
		public TextAsset() { text = ""; }
		public TextAsset(string text) { this.text = text; }
	}

	public class AudioClip : Object
	{
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		/// <summary>Resources/PATH.json or .txt as a TextAsset; anything else not written is a blank placeholder.</summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = systemTypeInstance.FullName + ":" + path;
			Object found;
			if (cache.TryGetValue(key, out found) && found) return found;
			string name = Path.GetFileName(path);
			foreach (string ext in new[] { ".json", ".txt" })
			{
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
				if (File.Exists(file) && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
					return cache[key] = new TextAsset(File.ReadAllText(file)) { name = name };
			}
			found = Engine.BlankAsset(systemTypeInstance == typeof(Object) ? typeof(GameObject) : systemTypeInstance, name);
			if (found is object)
			{
				cache[key] = found;
				GameObject prefab = found as GameObject ?? (found as Component)?.gameObject;
				if (prefab is object) Engine.PrefabMade?.Invoke(path, prefab);
			}
			return found;
		}
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public bool mute { get; set; }
		public bool loop { get; set; }
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = clip is object; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public class Renderer : Component
	{
		public int sortingOrder { get; set; }
	}

	public class MeshRenderer : Renderer { }

	public class TextMesh : Component
	{
		public string text { get; set; }
	}

	/// <summary>An orthographic camera looking down +z; viewport (0..1) spans 2*orthographicSize high.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5;
		public float nearClipPlane { get; set; } = 0.3f;
		public float aspect { get { return (float)Screen.width / Screen.height; } }


		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - 0.5f) * 2 * orthographicSize * aspect, c.y + (p.y - 0.5f) * 2 * orthographicSize, c.z + p.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / (2 * orthographicSize * aspect) + 0.5f, (p.y - c.y) / (2 * orthographicSize) + 0.5f, p.z - c.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.forward);
		}
	}

	/// <summary>A 2D collider is a box around its object's position (a unit box unless BoxCollider2D.size says otherwise).</summary>
	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }
		internal virtual Vector2 Size { get { return Vector2.one; } }
		internal bool Overlaps(Collider2D o)
		{
			Vector3 s1 = Vector3.Scale(Size, transform.lossyScale), s2 = Vector3.Scale(o.Size, o.transform.lossyScale);
			Vector3 d = (transform.position + (Vector3)offset) - (o.transform.position + (Vector3)o.offset);
			return Math.Abs(d.x) * 2 <= Math.Abs(s1.x) + Math.Abs(s2.x) && Math.Abs(d.y) * 2 <= Math.Abs(s1.y) + Math.Abs(s2.y);
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		internal override Vector2 Size { get { return size; } }
	}

	/// <summary>
	/// Serves scheme://host/some/path.ext from the file www/some/path.ext in the app's folder, done on
	/// the next frame; a missing file gives error "404 Not Found".
	/// </summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly int doneFrame;
		public string url { get; private set; }
		public byte[] bytes { get; private set; }
		string err;
		public WWW(string url)
		{
			this.url = url;
			doneFrame = Time.frameCount + 1;
			string path = Uri.UnescapeDataString(new Uri(url).AbsolutePath).TrimStart('/');
			string file = Path.Combine(AppContext.BaseDirectory, "www", path);
			if (path.Length > 0 && File.Exists(file)) bytes = File.ReadAllBytes(file);
			else { bytes = new byte[0]; err = "404 Not Found"; }
		}
		public string text { get { return isDone ? Encoding.UTF8.GetString(bytes) : ""; } }
		public bool isDone { get { return Time.frameCount >= doneFrame; } }
		public override bool keepWaiting { get { return !isDone; } }
		public void Dispose() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
	}
}

namespace UnityEngine.SceneManagement
{
	/// <summary>Loads a scene with the builder the player registered (Engine.RegisterScene), after the current frame.</summary>
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName, null); }
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.LoadScene(sceneName, op);
			return op;
		}
	}
}
