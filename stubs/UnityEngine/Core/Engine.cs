// Stand-in for Unity's player loop (engine stand-in): the hosting API, lifecycle calls, messages, Destroy, scenes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Engine
	{
		public static Action<string> SceneBuilder;
		public static List<string> BuildScenes = new List<string>();
		public static TextWriter Out = Console.Out;
		public static string PrefsFile;
		public static string ResourcesDir = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static bool QuitRequested;
		public static bool Verbose;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
		static readonly List<KeyValuePair<string, bool>> loadQueue = new List<KeyValuePair<string, bool>>();
		static int deferDepth;   // > 0 while a scene is being built: Awake/OnEnable wait until it is done

		static partial void PhysicsStep();
		static partial void GuiBeginFrame();
		static partial void GuiEndFrame();
		static partial void ResetSubsystems();
		static partial void NetworkStep();
		static partial void NetworkScene(string name, bool additive);

		public static IEnumerable<GameObject> AllObjects { get { return objects.FindAll(g => !g.destroyed); } }

		public static GameObject CreatePrefab(string name)
		{
			var g = new GameObject(name);
			MakeAsset(g);
			return g;
		}

		internal static void MakeAsset(GameObject root)
		{
			foreach (GameObject g in Subtree(root)) { g.asset = true; objects.Remove(g); }
		}

		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray()) if (g.tr.parent == null) DestroyNow(g);
			objects.Clear();
			destroyQueue.Clear();
			loadQueue.Clear();
			routines.Clear();
			invokes.Clear();
			deferDepth = 0;
			inStep = false;
			fixedSteps = 0;
			fixedAccum = 0;
			QuitRequested = false;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.ResetCache();
			Resources.cache.Clear();
			Application.Reset();
			Screen.Reset();
			QualitySettings.level = 3;
			ResetSubsystems();
		}

		public static void LoadFirstScene(string name) { LoadNow(name, false); }

		static bool inStep;

		public static void Step()
		{
			inStep = true;
			Time.BeginFrame();
			Input.BeginFrame();
			RunStarts();
			NetworkStep();
			if (Time.timeScale > 0f)
			{
				fixedAccum += Time.deltaTime;
				// At most 20 fixed steps run in one frame in this stub; Unity instead limits
				// catch-up through Time.maximumDeltaTime.
				for (int n = 0; n < 20 && Time.fixedDeltaTime > 0f && fixedAccum >= Time.fixedDeltaTime - 1e-6; n++)
				{
					fixedAccum -= Time.fixedDeltaTime;
					fixedSteps++;
					Time.inFixed = true;
					CallAll("FixedUpdate");
					PhysicsStep();
					RunRoutines(WaitFixed);
					Time.inFixed = false;
				}
			}
			CallAll("Update");
			RunRoutines(WaitFrame);
			RunInvokes();
			CallAll("LateUpdate");
			GuiBeginFrame();
			CallAll("OnGUI");
			GuiEndFrame();
			RunRoutines(WaitEndOfFrame);
			RunDestroys();
			while (loadQueue.Count > 0)
			{
				var l = loadQueue[0];
				loadQueue.RemoveAt(0);
				LoadNow(l.Key, l.Value);
			}
			PlayerPrefs.Flush();
			Time.frame++;
			inStep = false;
		}

		static double fixedAccum;
		static int fixedSteps;

		// ---- lifecycle ----

		internal static IEnumerable<GameObject> Subtree(GameObject root)
		{
			var list = new List<GameObject> { root };
			for (int i = 0; i < list.Count; i++) foreach (Transform c in list[i].tr.children) list.Add(c.go);
			return list;
		}

		// After creation, activation or reparenting: Awake what is newly active, then OnEnable/OnDisable to match.
		internal static void Refresh(GameObject root)
		{
			if (deferDepth > 0 || root.asset || root.destroyed) return;
			foreach (GameObject g in Subtree(root))
				foreach (Component c in g.comps.ToArray())
				{
					if (!c.awoken && !c.destroyed && !c.dying && g.activeInHierarchy)
					{
						c.awoken = true;
						Message(c, "Awake");
					}
					Sync(c);
				}
		}

		internal static void Sync(Component c)
		{
			GameObject g = c.go;
			bool want = c.awoken && !c.destroyed && !c.dying && !g.asset && g.activeInHierarchy
				&& (!(c is Behaviour) || ((Behaviour)c).enabled);
			if (want == c.live || (deferDepth > 0 && want)) return;
			c.live = want;
			if (!want && c is MonoBehaviour && (!g.activeInHierarchy || c.dying)) StopRoutines((MonoBehaviour)c, r => true);
			Message(c, want ? "OnEnable" : "OnDisable");
		}

		static void RunStarts()
		{
			var list = new List<Component>();
			foreach (GameObject g in objects) foreach (Component c in g.comps) if (!c.started && c.live) list.Add(c);
			foreach (Component c in list)
			{
				if (c.started || !c.live) continue;
				c.started = true;
				MethodInfo m = Lifecycle(c.GetType(), "Start");
				if (m == null) continue;
				var it = Call(c, m, null) as System.Collections.IEnumerator;
				if (it != null && c is MonoBehaviour) StartRoutine((MonoBehaviour)c, it, null);
			}
		}

		static void CallAll(string msg)
		{
			var list = new List<KeyValuePair<Component, MethodInfo>>();
			foreach (GameObject g in objects)
				if (g.activeInHierarchy)
					foreach (Component c in g.comps)
					{
						if (!c.started) continue;
						MethodInfo m = Lifecycle(c.GetType(), msg);
						if (m != null) list.Add(new KeyValuePair<Component, MethodInfo>(c, m));
					}
			foreach (var p in list) if (p.Key.live) Call(p.Key, p.Value, null);
		}

		// ---- messages by name (reflection, private methods too, 0 or 1 argument) ----

		static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
		static readonly Dictionary<(Type, string), MethodInfo> lifecycleCache = new Dictionary<(Type, string), MethodInfo>();
		const BindingFlags AnyMethod = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// Methods of that name with 0 or 1 parameter, most derived class first.
		static MethodInfo[] Candidates(Type type, string name)
		{
			var key = (type, name);
			MethodInfo[] found;
			if (!methodCache.TryGetValue(key, out found))
			{
				var list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(AnyMethod))
						if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
				methodCache[key] = found = list.ToArray();
			}
			return found;
		}

		// A parameterless instance method (Awake, Update, ...), or null.
		static MethodInfo Lifecycle(Type type, string name)
		{
			var key = (type, name);
			MethodInfo found;
			if (!lifecycleCache.TryGetValue(key, out found))
			{
				foreach (MethodInfo m in Candidates(type, name)) if (!m.IsStatic && m.GetParameters().Length == 0) { found = m; break; }
				lifecycleCache[key] = found;
			}
			return found;
		}

		// As SendMessage picks: the one-parameter method that takes the value, else the parameterless one.
		internal static MethodInfo FindMethod(Type type, string name, object arg, bool hasArg)
		{
			MethodInfo[] found = Candidates(type, name);
			if (hasArg)
				foreach (MethodInfo m in found)
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) return m;
				}
			foreach (MethodInfo m in found) if (m.GetParameters().Length == 0) return m;
			if (!hasArg) foreach (MethodInfo m in found) if (!m.GetParameters()[0].ParameterType.IsValueType) return m;
			return null;
		}

		internal static object Call(Component c, MethodInfo m, object arg)
		{
			try
			{
				return m.Invoke(m.IsStatic ? null : c, m.GetParameters().Length == 0 ? null : new[] { arg });
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}

		static void Message(Component c, string name)
		{
			MethodInfo m = Lifecycle(c.GetType(), name);
			if (m != null) Call(c, m, null);
		}

		internal static bool Deliver(Component c, string name, object value)
		{
			MethodInfo m = FindMethod(c.GetType(), name, value, value != null);
			if (m == null) return false;
			Call(c, m, value);
			return true;
		}

		static void SendToAll(string name, object value)
		{
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.activeInHierarchy)
					foreach (Component c in g.comps.ToArray())
						if (c is MonoBehaviour && c.awoken && !c.destroyed) Deliver(c, name, value);
		}

		// ---- Destroy ----

		internal static void QueueDestroy(Object o, float t)
		{
			destroyQueue.Add(new KeyValuePair<Object, double>(o, Time.t + Math.Max(0f, t)));
		}

		static void RunDestroys()
		{
			for (int guard = 0; guard < 100; guard++)
			{
				var due = destroyQueue.FindAll(p => p.Value <= Time.t + 1e-6);
				if (due.Count == 0) break;
				destroyQueue.RemoveAll(p => p.Value <= Time.t + 1e-6);
				foreach (var p in due) DestroyNow(p.Key);
			}
		}

		internal static void DestroyNow(Object o)
		{
			// Destroying a Transform is silently ignored in this stub; Unity logs an error and
			// tells the caller to destroy the game object instead.
			if (o.destroyed || o.dying || o is Transform) return;
			var g = o as GameObject;
			var c = o as Component;
			if (g == null && c == null) { o.destroyed = true; return; }
			var gos = g != null ? new List<GameObject>(Subtree(g)) : new List<GameObject>();
			var cs = new List<Component>();
			if (c != null) cs.Add(c);
			foreach (GameObject x in gos) { x.dying = true; cs.AddRange(x.comps); }
			foreach (Component x in cs) { x.dying = true; Sync(x); }
			foreach (Component x in cs) if (x.awoken) Message(x, "OnDestroy");
			foreach (Component x in cs) { x.destroyed = true; x.go.comps.Remove(x); }
			if (g != null)
			{
				if (g.tr.m_parent != null) g.tr.m_parent.children.Remove(g.tr);
				foreach (GameObject x in gos) { x.destroyed = true; objects.Remove(x); }
			}
		}

		// ---- scenes ----

		internal static void QueueLoad(string name, bool additive)
		{
			loadQueue.Add(new KeyValuePair<string, bool>(name, additive));
		}
		internal static bool LoadPending { get { return loadQueue.Count > 0; } }

		static void LoadNow(string name, bool additive)
		{
			if (!additive)
			{
				foreach (GameObject g in objects.ToArray())
					if (!g.destroyed && g.tr.parent == null && !g.keep) DestroyNow(g);
				Application.level = BuildScenes != null ? BuildScenes.IndexOf(name) : -1;
				Application.levelName = name;
				Time.levelLoad = Time.t;
			}
			Out.WriteLine("[scene] " + name);
			NetworkScene(name, additive);
			deferDepth++;
			try { if (SceneBuilder != null) SceneBuilder(name); }
			catch (Exception e) { Debug.LogException(e); }
			finally { deferDepth--; }
			foreach (GameObject g in objects.ToArray()) if (g.tr.parent == null) Refresh(g);
			if (!additive) SendToAll("OnLevelWasLoaded", Application.level);
			RunDestroys();   // what the new scene destroyed in Awake goes before its first Start
		}

		internal static void Quit()
		{
			// Only sets QuitRequested and sends OnApplicationQuit, and Step keeps working
			// afterwards, so the host has to check the flag; Unity's player closes the
			// application.
			if (QuitRequested) return;
			Out.WriteLine("[Quit]");
			QuitRequested = true;
			SendToAll("OnApplicationQuit", null);
			PlayerPrefs.Flush();
		}
	}
}
