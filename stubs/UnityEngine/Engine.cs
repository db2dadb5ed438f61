// Stand-in for the Unity engine: the player loop (frames in game time, lifecycle messages,
// coroutines, Invoke, Destroy, 2D trigger contacts), scene loading through registered builders, and
// blank placeholders. `Engine` itself is not Unity API: it is the hook the console player drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float Step = 1f / 30f;
		const int MaxFillDepth = 3;

		/// <summary>Each scene load: its name and whether a builder was registered for it.</summary>
		public static Action<string, bool> SceneLoaded;
		/// <summary>A blank prefab just made for a Resources path: the player gives it what the prefab carries.</summary>
		public static Action<string, GameObject> PrefabMade;
		/// <summary>Set by Application.Quit (and Engine.Quit).</summary>
		public static bool quit;
		/// <summary>The last exception a game message, coroutine or builder threw (it was printed too).</summary>
		public static Exception LastException;
		public static string sceneName;

		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
		static List<Component> pending = new List<Component>();
		static HashSet<long> contacts = new HashSet<long>();
		static readonly Dictionary<string, MethodInfo[]> methods = new Dictionary<string, MethodInfo[]>();
		static int building;
		static bool fillAll, quitSent;
		internal static bool inFrame;
		static string pendingScene;
		static AsyncOperation pendingOp;
		/// <summary>How long a LoadSceneAsync takes to reach 90% in game time, as a phone's background load would.</summary>
		public const float AsyncLoadSeconds = 5f;

		internal class InvokeEntry { public MonoBehaviour owner; public string method; public double due; }

		public static IReadOnlyList<GameObject> Roots { get { return roots.ToArray(); } }

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		/// <summary>Clears every object, scene, timer, input and cached PlayerPrefs; old objects read as destroyed.</summary>
		public static void Reset()
		{
			foreach (GameObject g in AllObjects(false))
			{
				g.destroyed = true;
				foreach (Component c in g.comps) c.destroyed = true;
			}
			roots.Clear(); scenes.Clear(); routines.Clear(); invokes.Clear(); destroyQueue.Clear();
			pending.Clear(); contacts.Clear();
			building = 0; fillAll = quitSent = quit = inFrame = false;
			pendingScene = null; pendingOp = null; sceneName = null;
			SceneLoaded = null; PrefabMade = null; LastException = null;
			Time.Reset(); Input.Reset(); PlayerPrefs.Reset(); Resources.cache.Clear(); Screen.Reset(); Random.Reset();
		}

		/// <summary>One frame: 1/30 s of real time, Step * Time.timeScale of game time.</summary>
		public static void Frame()
		{
			inFrame = true;
			Time.Advance(Step);
			Input.BeginFrame();
			List<MonoBehaviour> all = LiveBehaviours();
			foreach (MonoBehaviour b in all)
			{
				if (b.started || b.destroyed || !b.isActiveAndEnabled) continue;
				b.started = true;
				Call(b, "OnApplicationPause", false, false);
				if (Call(b, "Start", null, false) is IEnumerator e) StartCoroutine(b, e, null);
			}
			Triggers();
			foreach (MonoBehaviour b in all) if (b.started && !b.destroyed && b.isActiveAndEnabled) Call(b, "Update", null, false);
			foreach (InvokeEntry i in invokes.ToArray())
			{
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (Time.t + 1e-6 < i.due) continue;
				invokes.Remove(i);
				Call(i.owner, i.method, null, false);
			}
			foreach (Coroutine co in routines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed) co.done = true;
				else if (Ready(co)) Resume(co);
			}
			routines.RemoveAll(co => co.done);
			foreach (MonoBehaviour b in all) if (b.started && !b.destroyed && b.isActiveAndEnabled) Call(b, "LateUpdate", null, false);
			foreach (KeyValuePair<Object, double> d in destroyQueue.ToArray())
			{
				if (Time.t + 1e-6 < d.Value) continue;
				destroyQueue.Remove(d);
				DestroyNow(d.Key);
			}
			if (pendingScene != null)
			{
				if (pendingOp != null && pendingOp.progress < 0.9f) pendingOp.progress = Math.Min(0.9f, pendingOp.progress + Time.unscaledDeltaTime * 0.9f / AsyncLoadSeconds);
				else
				{
					string name = pendingScene;
					AsyncOperation op = pendingOp;
					pendingScene = null; pendingOp = null;
					LoadNow(name);
					if (op != null) { op.progress = 1; op.isDone = true; }
				}
			}
			Input.EndFrame();
			inFrame = false;
			if (quit) Quit();
		}

		/// <summary>Runs frames until `seconds` of game time have passed (30 frames a second when paused).</summary>
		public static void Run(float seconds)
		{
			double end = Time.t + seconds;
			int idle = 0;
			while (!quit && Time.t + 1e-6 < end)
			{
				if (Time.timeScale <= 0 && ++idle > seconds / Step) break;
				Frame();
			}
		}

		/// <summary>
		/// The app goes to the background and comes back after `seconds`: OnApplicationPause(true) to
		/// every script, no frame meanwhile while real time (realtimeSinceStartup) moves on, then
		/// OnApplicationPause(false).
		/// </summary>
		public static void Pause(float seconds)
		{
			foreach (MonoBehaviour b in LiveBehaviours()) Call(b, "OnApplicationPause", true, false);
			Time.ut += seconds;
			foreach (MonoBehaviour b in LiveBehaviours()) Call(b, "OnApplicationPause", false, false);
		}

		/// <summary>Ends the run as the Unity player does: OnApplicationQuit to every script, PlayerPrefs saved.</summary>
		public static void Quit()
		{
			quit = true;
			if (quitSent) return;
			quitSent = true;
			foreach (MonoBehaviour b in LiveBehaviours()) Call(b, "OnApplicationQuit", null, false);
			PlayerPrefs.Save();
		}

		/// <summary>An existing object by path from a root ("/root/UI Root/x" or "root/UI Root/x"), else, without a leading '/', as GameObject.Find finds it ("optionPopup/info"); creates nothing.</summary>
		public static GameObject Lookup(string path)
		{
			string[] segs = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			if (segs.Length == 0) return null;
			foreach (GameObject r in roots.ToArray())
			{
				if (r.name != segs[0]) continue;
				Transform t = FindPath(r.tr, string.Join("/", segs, 1, segs.Length - 1), false);
				if (t is object) return t.go;
			}
			return path.StartsWith("/") ? null : Find(path, false);
		}

		// ---- scenes ----

		internal static void LoadScene(string name, AsyncOperation op)
		{
			// Outside a frame the scene is torn down and built at once, before this call returns,
			// while Unity's SceneManager.LoadScene finishes only in the next frame. Inside a
			// frame, the load waits for the end of the current Frame, and so does every async
			// load.
			if (inFrame || op != null) { pendingScene = name; pendingOp = op; }
			else LoadNow(name);
		}

		static void LoadNow(string name)
		{
			foreach (GameObject r in roots.ToArray()) if (!r.kept) DestroyNow(r);
			destroyQueue.RemoveAll(d => d.Key.destroyed);
			sceneName = name;
			Action build;
			if (!scenes.TryGetValue(name, out build)) { SceneLoaded?.Invoke(name, false); return; }
			building++;
			fillAll = true;
			try { build(); }
			catch (Exception e) { Report(e); }
			finally { fillAll = false; building--; }
			if (building == 0) Settle();
			SceneLoaded?.Invoke(name, true);
		}

		// ---- lifecycle ----

		internal static List<GameObject> AllObjects(bool activeOnly)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject r in roots.ToArray()) Walk(r.tr, activeOnly, list);
			return list;
		}
		static void Walk(Transform t, bool activeOnly, List<GameObject> list)
		{
			if (activeOnly && !t.go.active) return;
			list.Add(t.go);
			foreach (Transform c in t.children.ToArray()) Walk(c, activeOnly, list);
		}
		static List<MonoBehaviour> LiveBehaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject g in AllObjects(true))
				foreach (Component c in g.comps) if (c is MonoBehaviour m && !c.pending) list.Add(m);
			return list;
		}

		internal static bool CanAdd(Type t)
		{
			return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters
				&& t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour);
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == typeof(Transform)) return go.tr;
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = go;
			go.comps.Add(c);
			if (go.asset) return c;
			c.pending = true;
			c.fill = fillAll || go.isPlaceholder;
			pending.Add(c);
			if (building == 0) Settle();
			return c;
		}

		// Serialized fields are filled before Awake, as a scene or prefab would have set them.
		static void Settle()
		{
			building++;
			for (int i = 0; i < pending.Count; i++)
				if (pending[i].fill && pending[i] is MonoBehaviour && !pending[i].destroyed) Fill(pending[i]);
			building--;
			List<Component> list = pending;
			pending = new List<Component>();
			foreach (Component c in list) c.pending = c.fill = false;
			foreach (Component c in list) Activate(c);
		}

		static void Activate(Component c)
		{
			if (c.pending || c.destroyed || !c.go.activeInHierarchy) return;
			if (!c.awoke) { c.awoke = true; Call(c, "Awake", null, false); }
			if (c is Behaviour b && b.m_enabled && !b.onEnabled && !c.destroyed && c.go.activeInHierarchy)
			{
				b.onEnabled = true;
				Call(c, "OnEnable", null, false);
			}
		}

		static void Deactivate(Component c)
		{
			if (c is Behaviour b && b.onEnabled) { b.onEnabled = false; Call(c, "OnDisable", null, false); }
			if (c is MonoBehaviour m) StopCoroutines(m, co => true);
		}

		internal static void SetActive(GameObject go, bool value)
		{
			if (go.active == value) return;
			bool was = go.activeInHierarchy;
			go.active = value;
			ActiveChanged(go, was);
		}

		internal static void ActiveChanged(GameObject go, bool was)
		{
			bool now = go.activeInHierarchy;
			if (was != now) Toggle(go.tr, now, true);
		}
		static void Toggle(Transform t, bool now, bool top)
		{
			if (!top && !t.go.active) return;
			foreach (Component c in t.go.comps.ToArray()) if (now) Activate(c); else Deactivate(c);
			foreach (Transform child in t.children.ToArray()) Toggle(child, now, false);
		}

		internal static void SetEnabled(Behaviour b, bool value)
		{
			if (b.m_enabled == value) return;
			b.m_enabled = value;
			if (b.go is null || b.pending) return;
			if (value) Activate(b);
			else if (b.onEnabled) { b.onEnabled = false; Call(b, "OnDisable", null, false); }
		}

		internal static void Destroy(Object obj, float t)
		{
			if (obj is null || obj.destroyed) return;
			destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.t + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is null || obj.destroyed) return;
			if (obj is GameObject g)
			{
				List<GameObject> tree = new List<GameObject>();
				Walk(g.tr, false, tree);
				foreach (GameObject x in tree) foreach (Component c in x.comps.ToArray()) Deactivate(c);
				foreach (GameObject x in tree) foreach (Component c in x.comps.ToArray()) Drop(c);
				if (g.tr.m_parent is object) g.tr.m_parent.children.Remove(g.tr);
				else roots.Remove(g);
				foreach (GameObject x in tree) x.destroyed = true;
			}
			else if (obj is Transform) Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
			else if (obj is Component c)
			{
				Deactivate(c);
				Drop(c);
				c.go.comps.Remove(c);
			}
			else obj.destroyed = true;
		}
		static void Drop(Component c)
		{
			if (c.awoke && !c.destroyed) Call(c, "OnDestroy", null, false);
			c.destroyed = true;
			if (c is MonoBehaviour m)
			{
				StopCoroutines(m, co => true);
				invokes.RemoveAll(i => i.owner == (object)m);
			}
		}

		// ---- messages ----

		static MethodInfo[] Methods(Type type, string name)
		{
			string key = type.AssemblyQualifiedName + ":" + name;
			MethodInfo[] found;
			if (methods.TryGetValue(key, out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters) list.Add(m);
			return methods[key] = list.ToArray();
		}

		/// <summary>Calls the method of that name (0 or 1 parameter, any access) as Unity sends a message.</summary>
		internal static object Call(Component target, string name, object arg, bool required)
		{
			MethodInfo[] ms = Methods(target.GetType(), name);
			if (ms.Length == 0)
			{
				if (required) Debug.LogError("Coroutine '" + name + "' couldn't be started!");
				return null;
			}
			MethodInfo m = ms[0];
			foreach (MethodInfo x in ms) if (x.GetParameters().Length == (arg != null ? 1 : 0)) { m = x; break; }
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
				args = new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Report(e.InnerException); }
			catch (ArgumentException e) { Report(e); }
			return null;
		}

		internal static bool SendMessage(GameObject go, string name, object value)
		{
			if (!go.activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in go.comps.ToArray())
			{
				if (!(c is MonoBehaviour) || c.destroyed || Methods(c.GetType(), name).Length == 0) continue;
				any = true;
				Call(c, name, value, false);
			}
			return any;
		}

		internal static void Report(Exception e)
		{
			LastException = e;
			string at = e.StackTrace == null ? "" : e.StackTrace.Split('\n')[0].Trim();
			Console.WriteLine("exception: " + e.GetType().Name + ": " + e.Message + (at.Length > 0 ? " (" + at + ")" : ""));
		}

		// ---- coroutines and Invoke ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, it = routine, method = method };
			routines.Add(co);
			Resume(co);
			return co;
		}

		static void Resume(Coroutine co)
		{
			co.wait = null;
			bool more;
			try { more = co.it.MoveNext(); }
			catch (Exception e) { Report(e); more = false; }
			if (!more || co.done) { co.done = true; return; }
			object y = co.it.Current;
			co.frame = Time.frameCount;
			if (y is WaitForSeconds w) co.resumeAt = Time.t + w.seconds;
			else if (y is IEnumerator e && !(y is CustomYieldInstruction)) y = StartCoroutine(co.owner, e, null);
			co.wait = y;
		}

		static bool Ready(Coroutine co)
		{
			if (Time.frameCount <= co.frame) return false;
			if (co.wait is Coroutine c) return c.done;
			if (co.wait is WaitForSeconds) return Time.t + 1e-6 >= co.resumeAt;
			if (co.wait is CustomYieldInstruction y) return !y.keepWaiting;
			if (co.wait is AsyncOperation a) return a.isDone;
			return true;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine co in routines) if (co.owner == (object)owner && which(co)) co.done = true;
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time)
		{
			invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.t + time });
		}

		// ---- 2D trigger contacts: two colliders' boxes start to overlap ----

		static void Triggers()
		{
			// Any two enabled Collider2D on different objects whose boxes overlap send
			// OnTriggerEnter2D to both objects. Unlike Unity, this loop consults no Rigidbody2D
			// and no layer collision matrix. Only the enter message is sent, once per new overlap,
			// and never OnTriggerStay2D or OnTriggerExit2D.
			List<Collider2D> cols = new List<Collider2D>();
			foreach (GameObject g in AllObjects(true))
				foreach (Component c in g.comps) if (c is Collider2D col && col.m_enabled && !c.pending) cols.Add(col);
			HashSet<long> now = new HashSet<long>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
				{
					Collider2D a = cols[i], b = cols[j];
					if (a.go == (object)b.go || !a.Overlaps(b)) continue;
					long key = ((long)a.GetInstanceID() << 32) | (uint)b.GetInstanceID();
					now.Add(key);
					if (contacts.Contains(key)) continue;
					SendMessage(a.go, "OnTriggerEnter2D", b);
					SendMessage(b.go, "OnTriggerEnter2D", a);
				}
			contacts = now;
		}

		// ---- object lookups ----

		internal static GameObject Find(string name, bool create)
		{
			if (name.IndexOf('/') < 0)
			{
				foreach (GameObject g in AllObjects(true)) if (g.name == name) return g;
				return null;
			}
			string[] segs = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			if (segs.Length == 0) return null;
			string rest = string.Join("/", segs, 1, segs.Length - 1);
			List<GameObject> starts = roots.FindAll(r => r.active && r.name == segs[0]);
			if (!name.StartsWith("/")) starts.AddRange(AllObjects(true).FindAll(g => g.name == segs[0] && !starts.Contains(g)));
			foreach (GameObject s in starts)
			{
				// A path from an active object also reaches inactive children, as Unity's Find does.
				Transform t = FindPath(s.tr, rest, create);
				if (t is object) return t.go;
			}
			return null;
		}

		internal static Transform FindPath(Transform from, string path, bool create)
		{
			Transform t = from;
			foreach (string seg in path.Split('/'))
			{
				if (seg.Length == 0) continue;
				Transform next = t.children.Find(c => c.go.name == seg && !c.destroyed);
				if (next is null)
				{
					if (!create || !t.go.isPlaceholder) return null;
					next = Placeholder(seg, t, t.go.depth).tr;
				}
				t = next;
			}
			return t;
		}

		// ---- placeholders ----

		static GameObject Placeholder(string name, Transform parent, int depth)
		{
			GameObject g = new GameObject(name);
			g.isPlaceholder = true;
			g.depth = depth;
			if (parent is object) g.tr.SetParent(parent, false);
			return g;
		}

		static void Fill(Component c)
		{
			if (c.go.depth >= MaxFillDepth) return;
			for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Serialized(f)) continue;
					if (f.GetValue(c) != null) continue;
					object v = Blank(f.FieldType, f.Name, c.go);
					if (v != null) f.SetValue(c, v);
				}
		}

		static bool Serialized(FieldInfo f)
		{
			return !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
		}

		// The field types Unity serializes: primitives, enums, strings, engine structs, Objects,
		// [Serializable] classes and structs, and arrays or Lists of them.
		static bool Serializable(Type t)
		{
			// An array of arrays or a List of Lists passes this recursion. Unity does not
			// serialize such nested containers.
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| t.IsValueType && t.Namespace == "UnityEngine"
				|| t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		static object Blank(Type t, string name, GameObject owner)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray) return t.GetArrayRank() == 1 ? Array.CreateInstance(t.GetElementType(), 0) : null;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			// Unity leaves an unassigned object reference null after loading. Here an unset
			// GameObject field gets a new placeholder child named after the field. The same goes
			// for engine component fields and for other concrete Object types just below, up to
			// MaxFillDepth levels of nesting. Blank strings, arrays and Lists match what Unity
			// deserializes.
			if (t == typeof(GameObject)) return Placeholder(name, owner.tr, owner.depth + 1);
			// A game script field is left to the scene builder: it links a scene singleton or is set at run time.
			if (typeof(Component).IsAssignableFrom(t))
				return t.Assembly == typeof(Object).Assembly && (CanAdd(t) || t == typeof(Transform)) ? Placeholder(name, owner.tr, owner.depth + 1).GetComponent(t) : null;
			if (typeof(Object).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(Object) && t != typeof(TextAsset))
			{
				Object o = (Object)Activator.CreateInstance(t, true);
				o.name = name;
				return o;
			}
			return null;
		}

		/// <summary>A blank prefab or asset, not in any scene (Resources.Load of something not written).</summary>
		internal static Object BlankAsset(Type t, string name)
		{
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				GameObject g = new GameObject(name, true);
				g.isPlaceholder = true;
				return t == typeof(GameObject) ? g : CanAdd(t) || t == typeof(Transform) ? g.GetComponent(t) : null;
			}
			if (t.IsAbstract || t == typeof(TextAsset) || !typeof(Object).IsAssignableFrom(t)) return null;
			Object o = (Object)Activator.CreateInstance(t, true);
			o.name = name;
			return o;
		}

		// ---- Instantiate: a copy of the hierarchy and its components, references inside it remapped ----

		internal static Object Instantiate(Object original, Vector3 pos, Quaternion rot, bool setPos)
		{
			if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject og = original as GameObject ?? (original as Component)?.go;
			if (og is null)
			{
				Object o = original.CloneRaw();
				o.name = original.name + "(Clone)";
				return o;
			}
			building++;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(og, null, map);
			copy.name = og.name + "(Clone)";
			Dictionary<object, object> seen = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			// A stand-in component is copied whole; a game script, as Unity does, is a new instance
			// (field initializers) with its serialized fields copied.
			foreach (KeyValuePair<Object, Object> p in new List<KeyValuePair<Object, Object>>(map))
			{
				if (!(p.Value is Component c) || c is Transform) continue;
				bool stub = c.GetType().Assembly == typeof(Object).Assembly;
				for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsInitOnly && (stub || Serialized(f) && Serializable(f.FieldType)))
							f.SetValue(c, CopyValue(f.GetValue(stub ? c : p.Key), map, seen));
			}
			Transform ct = copy.tr, ot = og.tr;
			if (setPos) { ct.position = pos; ct.rotation = rot; }
			else { ct.position = ot.position; ct.rotation = ot.rotation; }
			building--;
			if (building == 0) Settle();
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(src.name);
			if (parent is object)
			{
				roots.Remove(g);
				g.tr.m_parent = parent;
				parent.children.Add(g.tr);
			}
			g.active = src.active; g.tag = src.tag; g.layer = src.layer;
			g.isPlaceholder = src.isPlaceholder; g.depth = src.depth;
			g.tr.localPosition = src.tr.localPosition; g.tr.localRotation = src.tr.localRotation; g.tr.localScale = src.tr.localScale;
			map[src] = g;
			map[src.tr] = g.tr;
			foreach (Component c in src.comps)
			{
				if (c is Transform || c.destroyed) continue;
				Component cc = c.GetType().Assembly == typeof(Object).Assembly ? (Component)c.CloneRaw() : (Component)Activator.CreateInstance(c.GetType(), true);
				cc.go = g;
				cc.awoke = cc.started = false;
				cc.pending = cc.fill = true;
				if (cc is Behaviour b) b.onEnabled = false;
				g.comps.Add(cc);
				pending.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in src.tr.children) CopyTree(child.go, g.tr, map);
			return g;
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, Dictionary<object, object> seen)
		{
			if (v == null || v is string || v is Delegate || v.GetType().IsValueType) return v;
			if (v is Object o) { Object r; return map.TryGetValue(o, out r) ? r : o; }
			object done;
			if (seen.TryGetValue(v, out done)) return done;
			Type t = v.GetType();
			if (v is Array a)
			{
				Array na = (Array)a.Clone();
				seen[v] = na;
				Type et = t.GetElementType();
				if (!et.IsValueType && et != typeof(string) && a.Rank == 1)
					for (int i = 0; i < na.Length; i++) na.SetValue(CopyValue(na.GetValue(i), map, seen), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList nl = (IList)Activator.CreateInstance(t);
				seen[v] = nl;
				foreach (object x in (IList)v) nl.Add(CopyValue(x, map, seen));
				return nl;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System")))
			{
				object n = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
				seen[v] = n;
				for (Type k = t; k != null && k != typeof(object); k = k.BaseType)
					foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsInitOnly) f.SetValue(n, CopyValue(f.GetValue(n), map, seen));
				return n;
			}
			return v;
		}
	}
}
