// Stand-in for the Unity engine's player loop: the objects of the scene, the life cycle calls,
// frames with their time step, coroutines, Invoke, deferred destruction, scene loading by name
// and the prefab registry that the start program (host/) fills.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction
	{
		internal virtual bool KeepWaiting { get { return false; } }
	}
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal bool doneValue;
		internal float progressValue;
		public bool isDone { get { return doneValue; } }
		public float progress { get { return doneValue ? 1f : progressValue; } }
		public bool allowSceneActivation { get; set; } = true;
		internal override bool KeepWaiting { get { return !doneValue; } }
	}

	/// <summary>The engine's side that the start program and the tests drive.</summary>
	public static class Engine
	{
		/// <summary>
		/// Each Step moves time forward by this fixed amount. In Unity, each frame's delta follows
		/// the real time the frame took, so it is not fixed.
		/// </summary>
		public const float FrameStep = 1f / 30f;

		static readonly List<GameObject> sceneObjects = new List<GameObject>();
		static readonly List<GameObject> pendingAwake = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<CoroutineState> coroutines = new List<CoroutineState>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<string> sceneNames = new List<string>();
		static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
		static int suspendDepth, assetDepth;
		static string pendingLevel;
		static AsyncOperation pendingOperation;
		static float fixedTime;

		public static event Action FrameEnded;
		public static event Action FixedStepped;
		/// <summary>After a scene's builder, before its objects wake: the start program adds what every scene holds.</summary>
		public static event Action SceneBuilt;
		public static bool QuitRequested { get; internal set; }
		public static string LoadedLevelName { get; private set; } = "";
		public static int LoadedLevel { get; private set; } = -1;

		internal static bool BuildingAsset { get { return assetDepth > 0; } }
		internal static IEnumerable<GameObject> SceneObjects() { return sceneObjects.Where(g => !g.destroyed).ToList(); }

		// ---- registry filled by the start program ----
		public static void RegisterScene(string name, Action build)
		{
			if (!sceneBuilders.ContainsKey(name)) sceneNames.Add(name);
			sceneBuilders[name] = build;
		}
		public static void RegisterPrefab(string path, Func<GameObject> build) { prefabBuilders[path] = build; prefabs.Remove(path); }
		public static IEnumerable<string> PrefabPaths { get { return prefabBuilders.Keys; } }
		internal static GameObject LoadPrefab(string path)
		{
			GameObject go;
			if (prefabs.TryGetValue(path, out go) && go != null) return go;
			Func<GameObject> build;
			if (!prefabBuilders.TryGetValue(path, out build)) return null;
			go = BuildAsset(build);
			prefabs[path] = go;
			return go;
		}
		/// <summary>Builds objects that are assets (prefabs): they get no life cycle calls.</summary>
		public static GameObject BuildAsset(Func<GameObject> build)
		{
			assetDepth++;
			try { return build(); }
			finally { assetDepth--; }
		}

		/// <summary>Clears everything: the tests start each case from here.</summary>
		public static void Reset()
		{
			// a teardown as when the program ends: every live object gets OnDisable and OnDestroy
			foreach (GameObject go in sceneObjects.ToList())
				if (!go.destroyed && go.transform.parent == null) DestroyGameObject(go);
			sceneObjects.Clear(); pendingAwake.Clear(); destroyQueue.Clear(); coroutines.Clear(); invokes.Clear();
			sceneNames.Clear(); sceneBuilders.Clear(); prefabBuilders.Clear(); prefabs.Clear();
			suspendDepth = 0; assetDepth = 0; pendingLevel = null; pendingOperation = null; fixedTime = 0f;
			QuitRequested = false; LoadedLevelName = ""; LoadedLevel = -1;
			FrameEnded = null; FixedStepped = null; SceneBuilt = null;
			Time.ResetClock();
			Input.Clear();
			Physics.Reset();
			GUI.Reset();
		}

		internal static void Register(GameObject go)
		{
			if (go.isAsset) return;
			sceneObjects.Add(go);
			if (suspendDepth > 0) pendingAwake.Add(go);
		}

		internal static Type FindType(string name)
		{
			Type found;
			if (typeCache.TryGetValue(name, out found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				found = types.FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
				if (found != null) break;
			}
			if (found != null) typeCache[name] = found;
			return found;
		}
		static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

		// ---- life cycle ----
		internal static void ComponentAdded(Component c)
		{
			GameObject go = c.owner;
			if (go.isAsset || suspendDepth > 0 || !go.activeInHierarchy) return;
			Awaken(c);
		}

		static void Awaken(Component c)
		{
			if (c.awoken || c.destroyed) return;
			c.awoken = true;
			Messages.CallLifeCycle(c, "Awake");
			if (c is Behaviour b && b.enabledRaw && !c.destroyed && c.owner.activeInHierarchy) Messages.CallLifeCycle(c, "OnEnable");
		}

		internal static void ActiveChanged(GameObject go, bool wasActive)
		{
			if (go.isAsset || go.destroyed || suspendDepth > 0) return;
			bool now = go.activeInHierarchy;
			if (now == wasActive) return;
			foreach (Transform t in go.transform.AllDescendants())
			{
				if (!SelfActiveUpTo(t, go.transform)) continue;
				foreach (Component c in t.gameObject.components.ToList())
				{
					if (now)
					{
						if (!c.awoken) Awaken(c);
						else if (c is Behaviour b && b.enabledRaw) Messages.CallLifeCycle(c, "OnEnable");
					}
					else
					{
						if (c.awoken && c is Behaviour b && b.enabledRaw) Messages.CallLifeCycle(c, "OnDisable");
						if (c is MonoBehaviour mb) StopCoroutines(mb);
					}
				}
			}
		}
		static bool SelfActiveUpTo(Transform t, Transform top)
		{
			for (; t != null && t != top; t = t.parent) if (!t.gameObject.activeSelf) return false;
			return true;
		}

		/// <summary>Holds back Awake/OnEnable while a scene or a copy is put together, as Unity does while it loads.</summary>
		internal static void Suspend() { suspendDepth++; }
		internal static void Resume()
		{
			if (--suspendDepth > 0) return;
			List<GameObject> batch = pendingAwake.ToList();
			pendingAwake.Clear();
			foreach (GameObject go in batch)
				if (!go.destroyed && go.activeInHierarchy)
					foreach (Component c in go.components.ToList()) Awaken(c);
		}

		// ---- destruction ----
		internal static void QueueDestroy(Object obj, float delay) { destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay)); }

		internal static void DestroyGameObject(GameObject go)
		{
			bool wasActive = go.activeInHierarchy;
			foreach (Transform t in go.transform.AllDescendants().Reverse().ToList())
			{
				GameObject g = t.gameObject;
				bool active = wasActive && SelfActiveUpTo(t, go.transform);
				foreach (Component c in g.components.ToList())
				{
					if (active && c.awoken && c is Behaviour b && b.enabledRaw) Messages.CallLifeCycle(c, "OnDisable");
					if (c.awoken) Messages.CallLifeCycle(c, "OnDestroy");
					Forget(c);
					c.destroyed = true;
				}
				g.destroyed = true;
				sceneObjects.Remove(g);
			}
			Transform p = go.transform.parentValue;
			if (p != null) p.children.Remove(go.transform);
			go.transform.parentValue = null;
		}

		internal static void DestroyComponent(Component c)
		{
			if (c.awoken && c.owner.activeInHierarchy && c is Behaviour b && b.enabledRaw) Messages.CallLifeCycle(c, "OnDisable");
			if (c.awoken) Messages.CallLifeCycle(c, "OnDestroy");
			Forget(c);
			c.destroyed = true;
			c.owner.components.Remove(c);
		}

		static void Forget(Component c)
		{
			if (c is MonoBehaviour mb) { StopCoroutines(mb); invokes.RemoveAll(i => i.owner == mb); }
		}

		// ---- Instantiate ----
		internal static GameObject Clone(GameObject source, Action<Transform> place)
		{
			var map = new Dictionary<Object, Object>();
			Suspend();
			GameObject copy;
			try
			{
				copy = CopyHierarchy(source, null, map);
				copy.name = source.name + "(Clone)";
				if (place != null) place(copy.transform);
				foreach (var pair in map.ToList())
					if (pair.Key is Component from && !(from is Transform)) Fields.CopySerialized(from, (Component)pair.Value, map);
			}
			finally { Resume(); }
			return copy;
		}

		static GameObject CopyHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag; copy.layer = source.layer; copy.activeSelfValue = source.activeSelfValue;
			copy.transform.CopyLocalFrom(source.transform);
			if (parent != null) { copy.transform.parentValue = parent; parent.children.Add(copy.transform); }
			map[source] = copy; map[source.transform] = copy.transform;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.AttachComponent(n);
				map[c] = n;
			}
			foreach (Transform child in source.transform.children.ToList())
				CopyHierarchy(child.gameObject, copy.transform, map);
			return copy;
		}

		// ---- coroutines ----
		class CoroutineState
		{
			public Coroutine handle;
			public Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public float waitUntil = float.MinValue;
			public YieldInstruction waitOn;
			public Coroutine waitCoroutine;
			public bool endOfFrame;
			public int resumeFrame;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var handle = new Coroutine { owner = owner };
			if (routine == null) { handle.done = true; return handle; }
			var state = new CoroutineState { handle = handle };
			state.stack.Push(routine);
			coroutines.Add(state);
			Advance(state);
			return handle;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (CoroutineState s in coroutines.ToList())
			{
				if (s.handle.owner != owner) continue;
				s.handle.done = true;
				coroutines.Remove(s);
			}
		}

		static void Advance(CoroutineState s)
		{
			while (true)
			{
				if (s.handle.done) return;
				IEnumerator top = s.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Finish(s); return; }
				if (!moved)
				{
					s.stack.Pop();
					if (s.stack.Count == 0) { Finish(s); return; }
					continue;
				}
				object y = top.Current;
				s.waitOn = null; s.waitCoroutine = null; s.endOfFrame = false; s.waitUntil = float.MinValue;
				s.resumeFrame = Time.frameCount + 1;
				if (y is IEnumerator nested) { s.stack.Push(nested); continue; }
				if (y is WaitForSeconds w) s.waitUntil = Time.time + w.seconds;
				else if (y is WaitForEndOfFrame) { s.endOfFrame = true; s.resumeFrame = Time.frameCount; }
				else if (y is Coroutine c) s.waitCoroutine = c;
				else if (y is YieldInstruction yi) s.waitOn = yi;
				return;
			}
		}

		static void Finish(CoroutineState s)
		{
			s.handle.done = true;
			coroutines.Remove(s);
		}

		static bool Ready(CoroutineState s, bool endOfFrame)
		{
			if (s.handle.done || s.endOfFrame != endOfFrame || Time.frameCount < s.resumeFrame) return false;
			MonoBehaviour owner = s.handle.owner;
			if (owner == null || !owner.gameObject.activeInHierarchy) return false;
			if (Time.time < s.waitUntil) return false;
			if (s.waitCoroutine != null && !s.waitCoroutine.done) return false;
			if (s.waitOn != null && s.waitOn.KeepWaiting) return false;
			return true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (CoroutineState s in coroutines.ToList())
			{
				if (s.handle.owner == null) { Finish(s); continue; }
				if (Ready(s, endOfFrame)) Advance(s);
			}
		}

		// ---- Invoke ----
		class InvokeEntry { public MonoBehaviour owner; public string name; public float due; public float repeat; }

		internal static void Invoke(MonoBehaviour owner, string name, float delay, float repeat)
		{
			invokes.Add(new InvokeEntry { owner = owner, name = name, due = Time.time + delay, repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour owner, string name) { invokes.RemoveAll(i => i.owner == owner && (name == null || i.name == name)); }

		static void RunInvokes()
		{
			foreach (InvokeEntry e in invokes.Where(i => i.due <= Time.time).OrderBy(i => i.due).ToList())
			{
				if (!invokes.Contains(e)) continue;
				if (e.owner == null) { invokes.Remove(e); continue; }
				if (e.repeat > 0f) e.due += e.repeat; else invokes.Remove(e);
				MethodInfo m = Messages.FindMethod(e.owner.GetType(), e.name, null);
				if (m == null) { Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called."); continue; }
				Messages.Call(e.owner, m, null);
			}
		}

		// ---- frames ----
		static List<Behaviour> LiveBehaviours()
		{
			var list = new List<Behaviour>();
			foreach (GameObject go in sceneObjects.ToList())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components)
					if (c is Behaviour b && c.awoken && !c.destroyed && b.enabledRaw) list.Add(b);
			}
			return list;
		}

		static void CallAll(string method, List<Behaviour> list)
		{
			foreach (Behaviour b in list)
				if (!b.destroyed && b.enabledRaw && b.owner.activeInHierarchy) Messages.CallLifeCycle(b, method);
		}

		/// <summary>Runs one frame: fixed steps, Start, Update, Invoke, coroutines, LateUpdate, OnGUI, end of frame.</summary>
		public static void Step()
		{
			Time.Advance(FrameStep);
			Input.BeginFrame();
			// Fixed steps catch up here with no upper bound. Unity limits how much time one frame
			// can feed into fixed steps through Time.maximumDeltaTime.
			while (fixedTime + Time.fixedDeltaTime <= Time.time && Time.timeScale > 0f)
			{
				fixedTime += Time.fixedDeltaTime;
				// Here the physics step runs before FixedStepped and FixedUpdate. In Unity,
				// FixedUpdate runs first and the physics simulation follows it within the same
				// fixed step.
				Physics.Step();
				if (FixedStepped != null) FixedStepped();
				CallAll("FixedUpdate", LiveBehaviours());
			}
			List<Behaviour> live = LiveBehaviours();
			foreach (Behaviour b in live)
			{
				if (b.started || b.destroyed || !b.enabledRaw || !b.owner.activeInHierarchy) continue;
				b.started = true;
				Messages.CallLifeCycle(b, "Start");
			}
			CallAll("Update", live.Where(b => b.started).ToList());
			RunInvokes();
			RunCoroutines(false);
			CallAll("LateUpdate", LiveBehaviours().Where(b => b.started).ToList());
			GUI.BeginFrame();
			// OnGUI is called once a frame here. Unity calls it at least twice a frame, once for
			// layout and once for repaint, and again for each input event.
			CallAll("OnGUI", LiveBehaviours().Where(b => b.started).ToList());
			GUI.EndFrame();
			RunCoroutines(true);
			EndOfFrame();
		}

		static void EndOfFrame()
		{
			foreach (var entry in destroyQueue.Where(e => e.Value <= Time.time).ToList())
			{
				destroyQueue.Remove(entry);
				if (entry.Key) entry.Key.DestroyNow();
			}
			if (pendingOperation != null && pendingOperation.allowSceneActivation)
			{
				AsyncOperation op = pendingOperation;
				pendingOperation = null;
				LoadNow(pendingLevel);
				op.doneValue = true;
			}
			else if (pendingOperation != null) pendingOperation.progressValue = 0.9f;
			else if (pendingLevel != null) LoadNow(pendingLevel);
			if (FrameEnded != null) FrameEnded();
			Input.EndFrame();
		}

		// ---- scenes ----
		internal static string SceneName(int index) { return index >= 0 && index < sceneNames.Count ? sceneNames[index] : null; }

		internal static void RequestLoad(string name)
		{
			if (name == null || !sceneBuilders.ContainsKey(name)) { Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings."); return; }
			pendingLevel = name;
		}
		internal static AsyncOperation RequestLoadAsync(string name)
		{
			var op = new AsyncOperation();
			if (name == null || !sceneBuilders.ContainsKey(name)) { Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings."); op.doneValue = true; return op; }
			pendingLevel = name;
			pendingOperation = op;
			return op;
		}

		/// <summary>Loads a scene at once: every object not kept by DontDestroyOnLoad goes, the scene's builder makes the new ones.</summary>
		public static void LoadNow(string name)
		{
			pendingLevel = null;
			foreach (GameObject go in sceneObjects.ToList())
				if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad) go.DestroyNow();
			destroyQueue.RemoveAll(e => !e.Key);
			LoadedLevelName = name;
			LoadedLevel = sceneNames.IndexOf(name);
			Time.LevelLoaded();
			Suspend();
			try { sceneBuilders[name](); if (SceneBuilt != null) SceneBuilt(); }
			finally { Resume(); }
			foreach (Behaviour b in LiveBehaviours()) Messages.Call(b, Messages.FindMethod(b.GetType(), "OnLevelWasLoaded", LoadedLevel), LoadedLevel);
		}

		internal static void Quit()
		{
			foreach (Behaviour b in LiveBehaviours()) Messages.CallLifeCycle(b, "OnApplicationQuit");
			QuitRequested = true;
		}
	}
}
