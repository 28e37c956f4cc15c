// Stand-in for the Unity engine: the frame loop, messages, timers, coroutines, scenes and time.
// The host (the example, the tests) drives it through the Engine class, which Unity does not have.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 0.02f;
		public static TextWriter Output = Console.Out;
		public static bool QuitRequested;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<string> sceneOrder = new List<string>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		static int building;
		static string pendingScene;
		static AsyncOperation pendingAsync;
		static float fixedAccumulator;
		internal static bool inFixedUpdate;

		class Invocation { public MonoBehaviour target; public string method; public float time, repeat; }

		// ---- host side ----
		public static void RegisterScene(string name, int buildIndex, Action build)
		{
			while (sceneOrder.Count <= buildIndex) sceneOrder.Add(null);
			sceneOrder[buildIndex] = name;
			scenes[name] = build;
		}
		public static string SceneName(int index) { return index >= 0 && index < sceneOrder.Count ? sceneOrder[index] : null; }

		/// <summary>Loads a scene at once (the start of a run).</summary>
		public static void LoadScene(string name) { pendingScene = name; DoSceneLoad(); }

		/// <summary>Builds objects as a scene does: Awake and OnEnable run once the whole build is done.</summary>
		public static void Build(Action build)
		{
			building++;
			try { build(); }
			finally { building--; }
			if (building == 0) foreach (MonoBehaviour m in behaviours.ToList()) Wake(m);
		}

		/// <summary>Forgets every object, timer and scene: a fresh engine for a test.</summary>
		public static void Reset()
		{
			objects.Clear(); behaviours.Clear(); invokes.Clear(); coroutines.Clear(); destroys.Clear(); scenes.Clear(); sceneOrder.Clear();
			pendingScene = null; pendingAsync = null; fixedAccumulator = 0; QuitRequested = false; building = 0;
			Time.Reset(); Input.Reset(); Physics.Reset(); AudioSource.all.Clear(); Random.InitState(12345); Application.loadedLevel = 0; Application.loadedLevelName = null;
		}

		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds / FrameTime);
			for (int i = 0; i < frames && !QuitRequested; i++) Step();
		}

		public static void Step()
		{
			Time.BeginFrame();
			StartPending();
			fixedAccumulator += Time.deltaTime;
			while (fixedAccumulator >= FrameTime - 1e-5f)
			{
				fixedAccumulator -= FrameTime;
				inFixedUpdate = true;
				Send("FixedUpdate");
				Physics.Step(FrameTime);
				inFixedUpdate = false;
				StartPending();
			}
			Send("Update");
			RunInvokes();
			RunCoroutines(false);
			Send("LateUpdate");
			Send("OnGUI");
			RunDestroys();
			RunCoroutines(true);
			AudioSource.Advance(Time.unscaledDeltaTime);
			Input.EndFrame();
			if (pendingAsync != null) pendingAsync.Advance();
			if (pendingScene != null) DoSceneLoad();
		}

		/// <summary>Sends a message to every live behaviour on the scene's objects (e.g. OnApplicationPause).</summary>
		public static void Broadcast(string message, params object[] args)
		{
			foreach (MonoBehaviour m in behaviours.ToList()) if (Ready(m)) Call(m, message, args);
		}

		public static IEnumerable<GameObject> Live() { return objects.Where(g => !g.destroyed).ToList(); }

		// ---- objects ----
		internal static void Register(GameObject g) { objects.Add(g); }

		internal static IEnumerable<Object> Find(Type type)
		{
			foreach (GameObject g in Live())
			{
				if (!g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) yield return g;
				foreach (Component c in g.components.ToList()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static void Added(Component c)
		{
			if (c is MonoBehaviour m) { behaviours.Add(m); if (building == 0) Wake(m); }
			Physics.Added(c);
		}

		static void Wake(MonoBehaviour m)
		{
			if (m.destroyed || !m.gameObject.activeInHierarchy) return;
			if (!m.awoken) { m.awoken = true; Call(m, "Awake"); }
			if (m.enabled && !m.onEnableSent && !m.destroyed) { m.onEnableSent = true; Call(m, "OnEnable"); }
		}

		internal static void ActivationChanged(GameObject g, bool wasActive)
		{
			if (building > 0 || wasActive == g.activeInHierarchy) return;
			List<MonoBehaviour> inTree = behaviours.Where(m => !m.destroyed && IsUnder(m.transform, g.transform)).ToList();
			if (g.activeInHierarchy) { foreach (MonoBehaviour m in inTree) Wake(m); }
			else
			{
				coroutines.RemoveAll(c => inTree.Contains(c.owner));
				foreach (MonoBehaviour m in inTree) if (m.onEnableSent) { m.onEnableSent = false; Call(m, "OnDisable"); }
			}
		}

		internal static void EnabledChanged(MonoBehaviour m)
		{
			if (building > 0 || !m.gameObject.activeInHierarchy) return;
			if (m.enabled) Wake(m);
			else if (m.onEnableSent) { m.onEnableSent = false; Call(m, "OnDisable"); }
		}

		static bool IsUnder(Transform t, Transform top)
		{
			for (; t != null; t = t.parent) if (t == top) return true;
			return false;
		}

		internal static void ScheduleDestroy(Object obj, float t) { destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

		static void RunDestroys()
		{
			foreach (var d in destroys.Where(d => d.Value <= Time.time).ToList())
			{
				destroys.Remove(d);
				DestroyNow(d.Key);
			}
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject g)
			{
				g.destroyed = true;
				foreach (Transform child in g.transform.children.ToList()) DestroyNow(child.gameObject);
				foreach (Component c in g.components.ToList()) DestroyNow(c);
				g.transform.parent?.children.Remove(g.transform);
				return;
			}
			if (obj is Transform t && !t.gameObject.destroyed) { DestroyNow(t.gameObject); return; }
			if (obj is MonoBehaviour m)
			{
				if (m.onEnableSent) Call(m, "OnDisable");
				if (m.awoken) Call(m, "OnDestroy");
				behaviours.Remove(m);
				invokes.RemoveAll(i => i.target == m);
				coroutines.RemoveAll(c => c.owner == m);
			}
			obj.destroyed = true;
		}

		/// <summary>Instantiate: clones the hierarchy, pointing references inside it at the clones.</summary>
		internal static Object Clone(Object original, Action<Transform> place)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>();
			building++;
			GameObject copy;
			try
			{
				copy = CloneTree(source, map);
				foreach (var pair in map.ToList()) if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
				copy.name = source.name + "(Clone)";
				if (place != null) place(copy.transform);
			}
			finally { building--; }
			if (building == 0 && copy.activeInHierarchy) foreach (MonoBehaviour m in copy.transform.ComponentsInTree<MonoBehaviour>()) Wake(m);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(source.name);
			map[source] = copy;
			copy.tag = source.tag; copy.layer = source.layer;
			if (!source.activeSelf) copy.SetActive(false);
			map[source.transform] = copy.transform;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType());
				copy.Attach(cc);
				map[c] = cc;
				if (c is Behaviour b) ((Behaviour)cc).enabled = b.enabled;
			}
			foreach (Transform child in source.transform.children)
			{
				if (child.destroyed) continue;
				GameObject cc = CloneTree(child.gameObject, map);
				cc.transform.SetParent(copy.transform, false);
			}
			foreach (Component c in source.components) if (map.TryGetValue(c, out object cc) && !(c is Transform)) Added((Component)cc);
			return copy;
		}

		static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}

		static object Remap(object value, Dictionary<object, object> map)
		{
			if (value == null) return null;
			if (map.TryGetValue(value, out object mapped)) return mapped;
			if (value is Array a && !(value is string))
			{
				Array copy = (Array)a.Clone();
				for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
				return copy;
			}
			return value;
		}

		// ---- messages ----
		static bool Ready(MonoBehaviour m) { return !m.destroyed && m.enabled && m.awoken && m.gameObject.activeInHierarchy; }

		static void StartPending()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (MonoBehaviour m in behaviours.ToList())
				{
					if (m.started || !Ready(m)) continue;
					m.started = true; any = true;
					object r = Call(m, "Start");
					if (r is IEnumerator e) StartCoroutine(m, e);
				}
			}
		}

		static void Send(string message)
		{
			foreach (MonoBehaviour m in behaviours.ToList()) if (m.started && Has(m, message) && Ready(m)) Call(m, message);
		}

		internal static object Call(MonoBehaviour m, string name, params object[] args)
		{
			MethodInfo mi = Method(m.GetType(), name);
			if (mi == null) return null;
			ParameterInfo[] ps = mi.GetParameters();
			object[] pass = ps.Length == 0 ? null : ps.Select((p, i) => i < args.Length ? args[i] : (p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null)).ToArray();
			try { return mi.Invoke(m, pass); }
			catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); return null; }
		}

		internal static bool Has(MonoBehaviour m, string name) { return Method(m.GetType(), name) != null; }

		static MethodInfo Method(Type type, string name)
		{
			if (!methods.TryGetValue(type, out var byName)) methods[type] = byName = new Dictionary<string, MethodInfo>();
			if (byName.TryGetValue(name, out MethodInfo mi)) return mi;
			for (Type t = type; t != null && mi == null; t = t.BaseType)
				mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
			return byName[name] = mi;
		}

		// ---- invokes and coroutines ----
		internal static void AddInvoke(MonoBehaviour m, string method, float time, float repeat)
		{
			invokes.Add(new Invocation { target = m, method = method, time = Time.time + time, repeat = repeat });
		}
		internal static void CancelInvokes(MonoBehaviour m, string method) { invokes.RemoveAll(i => i.target == m && (method == null || i.method == method)); }

		static void RunInvokes()
		{
			foreach (Invocation i in invokes.OrderBy(i => i.time).ToList())
			{
				if (i.time > Time.time + 1e-5f || !invokes.Contains(i)) continue;
				if (i.target.destroyed) { invokes.Remove(i); continue; }
				if (i.repeat >= 0) i.time += Math.Max(i.repeat, FrameTime); else invokes.Remove(i);
				Call(i.target, i.method);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour m, IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = m, routine = routine };
			coroutines.Add(c);
			Advance(c);
			return c;
		}
		internal static void StopCoroutines(MonoBehaviour m) { coroutines.RemoveAll(c => c.owner == m); }

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToList())
			{
				if (!coroutines.Contains(c)) continue;
				object w = c.routine.Current;
				bool due = endOfFrame ? w is WaitForEndOfFrame
					: w is WaitForSeconds s ? Time.time >= s.until - 1e-5f
					: w is Coroutine inner ? inner.done
					: !(w is WaitForEndOfFrame) && c.frame < Time.frameCount;
				if (due) Advance(c);
			}
		}

		static void Advance(Coroutine c)
		{
			c.frame = Time.frameCount;
			if (c.owner.destroyed || !c.routine.MoveNext()) { c.done = true; coroutines.Remove(c); return; }
			if (c.routine.Current is WaitForSeconds s) s.until = Time.time + s.seconds;
		}

		// ---- scenes ----
		internal static void RequestLoad(string name) { pendingScene = name; }
		internal static void RequestAsync(AsyncOperation op) { pendingAsync = op; }
		internal static void FinishAsync(AsyncOperation op) { pendingAsync = null; RequestLoad(op.scene); }

		static void DoSceneLoad()
		{
			string name = pendingScene;
			pendingScene = null;
			if (!scenes.TryGetValue(name, out Action build)) throw new ArgumentException("No scene named " + name);
			foreach (GameObject g in Live()) if (g.transform.parent == null && !g.keepOnLoad) DestroyNow(g);
			objects.RemoveAll(g => g.destroyed);
			invokes.RemoveAll(i => i.target.destroyed);
			Application.loadedLevel = sceneOrder.IndexOf(name);
			Application.loadedLevelName = name;
			Build(build);
		}
	}

	public class Coroutine { internal MonoBehaviour owner; internal IEnumerator routine; internal int frame; internal bool done; }
	public class WaitForSeconds { internal float seconds, until; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public class WaitForEndOfFrame { }

	public static class Time
	{
		public static float timeScale = 1f;
		static float scaledDelta;
		public static float deltaTime { get { return Engine.inFixedUpdate ? fixedDeltaTime : scaledDelta; } }
		public static float fixedDeltaTime = Engine.FrameTime;
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static int frameCount { get; private set; }
		internal static void BeginFrame()
		{
			frameCount++;
			unscaledDeltaTime = Engine.FrameTime;
			unscaledTime += Engine.FrameTime;
			scaledDelta = Engine.FrameTime * timeScale;
			time += scaledDelta;
		}
		internal static void Reset() { timeScale = 1; scaledDelta = 0; unscaledDeltaTime = 0; time = 0; unscaledTime = 0; frameCount = 0; }
	}

	public class AsyncOperation
	{
		internal string scene;
		public float progress { get; private set; }
		public bool isDone { get; private set; }
		public bool allowSceneActivation = true;
		internal void Advance()
		{
			progress = Math.Min(0.9f, progress + 0.3f);
			if (progress >= 0.9f && allowSceneActivation) { progress = 1; isDone = true; Engine.FinishAsync(this); }
		}
	}

	public static class Application
	{
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; }
		public static bool isPlaying { get { return true; } }
		public static void LoadLevel(string name) { Engine.RequestLoad(name); }
		public static void LoadLevel(int index) { Engine.RequestLoad(Engine.SceneName(index)); }
		public static AsyncOperation LoadLevelAsync(int index)
		{
			AsyncOperation op = new AsyncOperation { scene = Engine.SceneName(index) };
			Engine.RequestAsync(op);
			return op;
		}
		public static void Quit() { Engine.QuitRequested = true; Engine.Output.WriteLine("[app] quit"); }
		public static void OpenURL(string url) { Engine.Output.WriteLine("[app] open " + url); }
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Output.WriteLine(message); }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string name) { UnityEngine.Application.LoadLevel(name); }
	}
}
