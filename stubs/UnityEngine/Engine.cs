// Stand-in for the Unity player loop (Unity engine): the Engine frame loop the start drives, the life cycle, 2D trigger contacts, Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		const float Dt = 1f / 30f;
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<(Object obj, double due)> destroys = new List<(Object, double)>();
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		internal static readonly List<Collider2D> colliders = new List<Collider2D>();
		static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
		internal static int frame;
		internal static double time, unscaledTime;

		public static event Action TweenUpdate;
		public static event Action OnReset;
		public static string PersistentDataPath { get; set; } = "save";
		public static string StreamingAssetsPath { get; set; } = "StreamingAssets";
		public static string ResourcesRoot { get; set; } = "Resources";
		public static bool QuitRequested { get; internal set; }
		public static List<GameObject> SceneObjects => all.Where(g => !g.destroyed && !g.IsAsset).ToList();

		public static void Frame()
		{
			frame++;
			unscaledTime += Dt;
			time += Dt * Time.timeScale;
			Input.BeginFrame();
			foreach (var b in behaviours.ToArray())
				if (!b.started && b.onEnabled && !b.destroyed)
				{
					b.started = true;
					if (Call(b, Methods.Of(b).Start) is IEnumerator e && b.go.Live) b.StartCoroutine(e);
				}
			foreach (var b in behaviours.ToArray())
			{
				var update = Methods.Of(b).Update;
				if (update != null && b.started && b.onEnabled && !b.destroyed) Call(b, update);
			}
			Contacts();
			foreach (var co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.go.Live) { co.done = true; continue; }
				if (co.waitingFor != null ? !co.waitingFor.done : frame < co.readyFrame || time + 1e-6 < co.readyTime) continue;
				Step(co);
			}
			coroutines.RemoveAll(c => c.done);
			TweenUpdate?.Invoke();
			foreach (var d in destroys.ToArray())
				if (d.due <= time + 1e-6) { destroys.Remove(d); DestroyNow(d.obj); }
			behaviours.RemoveAll(b => b.destroyed);
			Input.EndFrame();
		}

		public static void Run(float seconds)
		{
			for (int n = (int)Math.Ceiling(seconds / Dt - 1e-4); n > 0 && !QuitRequested; n--) Frame();
		}

		public static void Reset()
		{
			foreach (var go in all) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
			foreach (var a in assets.Values) a.destroyed = true;
			all.Clear(); behaviours.Clear(); coroutines.Clear(); destroys.Clear(); assets.Clear(); colliders.Clear(); contacts.Clear();
			Resources.Clear();
			PlayerPrefs.Clear();
			Input.Clear();
			frame = 0; time = unscaledTime = 0; Time.timeScale = 1;
			QuitRequested = false;
			OnReset?.Invoke();
		}

		// 2D trigger contacts: two enabled colliders on live objects touch while their distance is under the sum of their
		// sizes; each behaviour on both objects gets OnTriggerEnter2D(the other) on the frame the contact begins.
		static void Contacts()
		{
			colliders.RemoveAll(c => c.destroyed);
			var live = colliders.Where(c => c.enabled && c.go.Live).ToList();
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < live.Count; i++)
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider2D a = live[i], b = live[j];
					if (((Vector2)a.transform.position - (Vector2)b.transform.position).magnitude >= a.size + b.size) continue;
					now.Add((a, b));
					if (!contacts.Contains((a, b))) { TriggerEnter(a, b); TriggerEnter(b, a); }
				}
			contacts = now;
		}

		static void TriggerEnter(Collider2D self, Collider2D other)
		{
			foreach (var c in self.go.components.ToArray())
				if (c is MonoBehaviour b && b.awoken && !b.destroyed) Call(b, Methods.Of(b).OnTriggerEnter2D, other);
		}

		public static void RegisterAsset(string path, Object asset)
		{
			assets[Resources.Norm(path)] = asset;
			if (asset is GameObject go)
			{
				go.transform.Attach(null, false);
				go.assetRoot = true;
				Refresh(go);
			}
		}

		public static void Touch(Vector2 screenPos) => Input.pending = screenPos;

		public static void SendApplicationPause(bool paused) => Send("OnApplicationPause", paused);
		public static void SendApplicationQuit() => Send("OnApplicationQuit");

		static void Send(string message, params object[] args)
		{
			foreach (var b in behaviours.ToArray())
				if (!b.destroyed && b.go.Live)
				{
					var m = message == "OnApplicationQuit" ? Methods.Of(b).OnApplicationQuit : Methods.Of(b).OnApplicationPause;
					if (m != null) Call(b, m, args);
				}
		}

		// The object and its descendants in hierarchy order (depth first), the order in which they wake.
		internal static List<GameObject> Hierarchy(GameObject go)
		{
			var list = new List<GameObject> { go };
			foreach (var t in go.transform.children.ToArray()) list.AddRange(Hierarchy(t.gameObject));
			return list;
		}

		// Brings every behaviour of the hierarchy in line with its object's state: Awake, OnEnable or OnDisable.
		internal static void Refresh(GameObject root)
		{
			foreach (var go in Hierarchy(root))
				foreach (var c in go.components.ToArray())
					if (c is MonoBehaviour b) Refresh(b);
		}

		internal static void Refresh(MonoBehaviour b)
		{
			if (b.destroyed) return;
			if (b.go.Live && !b.awoken)
			{
				b.awoken = true;
				behaviours.Add(b);
				Call(b, Methods.Of(b).Awake);
				if (b.destroyed) return;
			}
			bool on = b.go.Live && b.enabled && b.awoken;
			if (on && !b.onEnabled) { b.onEnabled = true; Call(b, Methods.Of(b).OnEnable); }
			else if (!on && b.onEnabled) { b.onEnabled = false; Call(b, Methods.Of(b).OnDisable); }
			if (!b.go.Live) StopCoroutines(b);
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			if (obj is GameObject go)
			{
				var list = Hierarchy(go);
				foreach (var g in list) g.dying = true;
				Refresh(go);
				foreach (var g in list)
					foreach (var c in g.components.ToArray())
						if (c is MonoBehaviour b && b.awoken && !b.destroyed) Call(b, Methods.Of(b).OnDestroy);
				foreach (var g in list) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
				go.transform.parentT?.children.Remove(go.transform);
				all.RemoveAll(g => g.destroyed);
			}
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
			else if (obj is Component c)
			{
				if (c is MonoBehaviour b)
				{
					if (b.onEnabled) { b.onEnabled = false; Call(b, Methods.Of(b).OnDisable); }
					StopCoroutines(b);
					if (b.awoken) Call(b, Methods.Of(b).OnDestroy);
				}
				c.destroyed = true;
				c.go.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		internal static void StopCoroutines(MonoBehaviour b)
		{
			foreach (var co in coroutines) if (co.owner == b) co.done = true;
		}

		// Runs a coroutine up to its next yield and notes what it waits for.
		internal static void Step(Coroutine co)
		{
			if (co.done) return;
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (co.done) return;
			if (!more)
			{
				co.done = true;
				var p = co.parent;
				if (p != null && !p.done && p.waitingFor == co) { p.waitingFor = null; Step(p); }
				return;
			}
			co.waitingFor = null;
			co.readyFrame = frame + 1;
			co.readyTime = 0;
			switch (co.routine.Current)
			{
				case WaitForSeconds w: co.readyTime = time + w.seconds; break;
				case Coroutine inner when !inner.done: co.waitingFor = inner; inner.parent = co; break;
				case IEnumerator e:
					var nested = new Coroutine(co.owner, e) { parent = co };
					co.waitingFor = nested;
					coroutines.Add(nested);
					Step(nested);
					break;
			}
		}

		internal static object Call(MonoBehaviour b, MethodInfo m, params object[] args)
		{
			if (m == null) return null;
			try { return m.Invoke(b, m.GetParameters().Length == 0 ? null : args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		// The message methods a behaviour type declares (private and inherited too), looked up once per type.
		sealed class Methods
		{
			static readonly Dictionary<Type, Methods> cache = new Dictionary<Type, Methods>();
			public MethodInfo Awake, OnEnable, Start, Update, OnDisable, OnDestroy, OnApplicationPause, OnApplicationQuit, OnTriggerEnter2D;

			public static Methods Of(MonoBehaviour b)
			{
				var t = b.GetType();
				if (cache.TryGetValue(t, out var m)) return m;
				return cache[t] = new Methods
				{
					Awake = Find(t, "Awake"), OnEnable = Find(t, "OnEnable"), Start = Find(t, "Start"), Update = Find(t, "Update"),
					OnDisable = Find(t, "OnDisable"), OnDestroy = Find(t, "OnDestroy"),
					OnApplicationPause = Find(t, "OnApplicationPause", typeof(bool)), OnApplicationQuit = Find(t, "OnApplicationQuit"),
					OnTriggerEnter2D = Find(t, "OnTriggerEnter2D", typeof(Collider2D)),
				};
			}

			static MethodInfo Find(Type t, string name, params Type[] args)
			{
				for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					var m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
					if (m != null) return m;
				}
				return null;
			}
		}
	}

	public static class Time
	{
		public static float deltaTime => 1f / 30f * timeScale;
		public static float time => (float)Engine.time;
		public static float unscaledTime => (float)Engine.unscaledTime;
		public static float timeScale { get; set; } = 1;
	}
}
