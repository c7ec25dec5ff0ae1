// Stands in for Unity's player loop: message dispatch, coroutines, Destroy, Instantiate's copy, and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Unity's Time also has timeScale and unscaled clocks, but this stub has none, so
	/// WaitForSeconds below is measured against time as it stands.
	/// </summary>
	public static class Time
	{
		internal static double _time;
		public static float deltaTime { get; internal set; }
		public static float time => (float)_time;
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour _owner;
		internal IEnumerator _root;
		internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		internal object _wait;
		internal double _resumeAt;
		internal int _yieldFrame;
		internal bool _done;
	}

	/// <summary>The engine's loop as the Player drives it: one call of Frame is one rendered frame.</summary>
	public static class EngineLoop
	{
		public const float FrameTime = 1f / 60f;
		internal static readonly List<GameObject> roots = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly List<(Object obj, double at)> delayedDestroy = new List<(Object, double)>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Called with every exception a game method throws; default: Debug.LogException.</summary>
		public static Action<Exception> ExceptionHandler { get; set; } = Debug.LogException;

		public static IReadOnlyList<GameObject> RootObjects => roots;

		/// <summary>Empties the world: every scene object, behaviour, coroutine, the clock and the input.</summary>
		public static void Reset()
		{
			foreach (GameObject r in roots.ToArray())
				foreach (GameObject g in r.Subtree()) { g._destroyed = true; g._inScene = false; foreach (Component c in g._components) c._destroyed = true; }
			roots.Clear();
			behaviours.Clear();
			coroutines.Clear();
			pendingDestroy.Clear();
			delayedDestroy.Clear();
			Time._time = 0;
			Time.frameCount = 0;
			Time.deltaTime = 0;
			Time.realtimeSinceStartup = 0;
			Input.Reset();
			Resources.ResetCache();
			PlayerPrefs.Reload();
			Social.Active = null;
			UnityEngine.Analytics.Analytics.Events.Clear();
		}

		public static void Frame()
		{
			// realtimeSinceStartup and deltaTime grow by a fixed 1/60 second per Frame call here,
			// whereas Unity reads the wall clock, so every frame counts as one sixtieth of a
			// second however long it takes.
			Time.realtimeSinceStartup += FrameTime;
			Time.deltaTime = FrameTime;
			Time._time += Time.deltaTime;
			Time.frameCount++;
			RunStarts();
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb._started && !mb._destroyed && mb.isActiveAndEnabled) Call(mb, "Update", null);
			RunCoroutines();
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb._started && !mb._destroyed && mb.isActiveAndEnabled) Call(mb, "LateUpdate", null);
			Flush();
			Input.EndFrame();
			PlayerPrefs.SaveIfDirty();
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 16; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in behaviours.ToArray())
				{
					if (mb._started || mb._destroyed || !mb.isActiveAndEnabled) continue;
					mb._started = true;
					any = true;
					Call(mb, "Start", null);
				}
				if (!any) break;
			}
		}

		/// <summary>Sends an application message (OnApplicationPause, OnApplicationFocus, OnApplicationQuit) to every active behaviour.</summary>
		public static void SendApplicationMessage(string message, object arg)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb._destroyed && mb.isActiveAndEnabled) Call(mb, message, arg);
			Flush();
			PlayerPrefs.SaveIfDirty();
		}

		/// <summary>Carries out the Destroy calls made so far (Unity does this at the end of the frame).</summary>
		public static void Flush()
		{
			for (int i = 0; i < delayedDestroy.Count; i++)
				if (delayedDestroy[i].at <= Time._time + 1e-9) { pendingDestroy.Add(delayedDestroy[i].obj); delayedDestroy.RemoveAt(i--); }
			while (pendingDestroy.Count > 0)
			{
				Object o = pendingDestroy[0];
				pendingDestroy.RemoveAt(0);
				DestroyNow(o);
			}
		}

		internal static MethodInfo FindMethod(Type t, string name)
		{
			if (methods.TryGetValue((t, name), out MethodInfo m)) return m;
			for (Type b = t; b != null && m == null && b != typeof(MonoBehaviour); b = b.BaseType)
				foreach (MethodInfo c in b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (c.Name == name && c.GetParameters().Length <= 1 && !c.IsGenericMethodDefinition) { m = c; break; }
			return methods[(t, name)] = m;
		}

		internal static void Call(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null) return;
			try
			{
				object r = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null);
				if (r is IEnumerator e) StartCoroutine(mb, e);
			}
			catch (Exception e) { ExceptionHandler?.Invoke(e); }
		}

		internal static void Register(MonoBehaviour mb, bool wake)
		{
			if (mb._registered) return;
			mb._registered = true;
			behaviours.Add(mb);
			if (wake && mb._go.activeInHierarchy) Wake(mb);
		}

		static void Wake(MonoBehaviour mb)
		{
			if (!mb._awoken) { mb._awoken = true; Call(mb, "Awake", null); }
			if (mb._enabled && !mb._destroyed) Call(mb, "OnEnable", null);
		}

		internal static void EnterScene(GameObject g)
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject n in g.Subtree())
			{
				n._inScene = true;
				foreach (Component c in n._components) if (c is MonoBehaviour mb) { Register(mb, false); list.Add(mb); }
			}
			foreach (MonoBehaviour mb in list) if (!mb._destroyed && mb._go.activeInHierarchy) Wake(mb);
		}

		internal static void ActiveChanged(GameObject g, bool active)
		{
			var list = new List<MonoBehaviour>();
			Collect(g, true, list);
			foreach (MonoBehaviour mb in list)
			{
				if (mb._destroyed) continue;
				if (active) Wake(mb);
				else
				{
					coroutines.RemoveAll(c => c._owner == mb);
					if (mb._awoken && mb._enabled) Call(mb, "OnDisable", null);
				}
			}
		}
		static void Collect(GameObject g, bool top, List<MonoBehaviour> list)
		{
			if (!top && !g._activeSelf) return;
			foreach (Component c in g._components) if (c is MonoBehaviour mb && mb._registered) list.Add(mb);
			foreach (Transform t in g._transform._children.ToArray()) Collect(t._go, false, list);
		}

		internal static void EnabledChanged(MonoBehaviour mb, bool enabled)
		{
			if (enabled) Wake(mb);
			else if (mb._awoken) Call(mb, "OnDisable", null);
		}

		internal static void DestroyLater(Object o, float t)
		{
			if (t > 0) delayedDestroy.Add((o, Time._time + t));
			else if (!o._pendingDestroy) { o._pendingDestroy = true; pendingDestroy.Add(o); }
		}

		internal static void DestroyNow(Object o)
		{
			if (o._destroyed) return;
			if (o is GameObject g)
			{
				var list = new List<(MonoBehaviour mb, bool on)>();
				foreach (GameObject n in g.Subtree())
					foreach (Component c in n._components) if (c is MonoBehaviour mb) list.Add((mb, mb._awoken && mb.isActiveAndEnabled));
				Transform t = g._transform;
				if (t._parent != null) t._parent._children.Remove(t); else roots.Remove(g);
				foreach (var (mb, on) in list) Retire(mb, on);
				foreach (GameObject n in g.Subtree()) { n._destroyed = true; n._inScene = false; foreach (Component c in n._components) c._destroyed = true; }
			}
			else if (o is Transform) Debug.LogError("Can't destroy Transform component. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
			else if (o is Component c)
			{
				bool on = c is MonoBehaviour m && m._awoken && m.isActiveAndEnabled;
				c._go?._components.Remove(c);
				if (c is MonoBehaviour mb) Retire(mb, on);
				c._destroyed = true;
			}
			else o._destroyed = true;
		}

		static void Retire(MonoBehaviour mb, bool on)
		{
			coroutines.RemoveAll(c => c._owner == mb);
			if (on) Call(mb, "OnDisable", null);
			if (mb._awoken) Call(mb, "OnDestroy", null);
			behaviours.Remove(mb);
			mb._registered = false;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (owner._go != null && owner._go._inScene && !owner._go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { _owner = owner, _root = routine };
			co._stack.Push(routine);
			Step(co);
			if (!co._done) coroutines.Add(co);
			return co;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co._done) continue;
				if (co._owner._destroyed || co._owner._go != null && co._owner._go._inScene && !co._owner._go.activeInHierarchy) { co._done = true; coroutines.Remove(co); continue; }
				if (!Ready(co)) continue;
				Step(co);
				if (co._done) coroutines.Remove(co);
			}
		}

		static bool Ready(Coroutine co)
		{
			object w = co._wait;
			if (w is Coroutine c) return c._done;
			if (w is CustomYieldInstruction y) return !y.keepWaiting;
			if (Time.frameCount <= co._yieldFrame) return false;
			if (w is WaitForSeconds) return Time._time + 1e-6 >= co._resumeAt;
			if (w is WWW www) return www.isDone;
			return true;
		}

		static void Step(Coroutine co)
		{
			while (true)
			{
				IEnumerator top = co._stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { co._done = true; ExceptionHandler?.Invoke(e); return; }
				if (!moved)
				{
					co._stack.Pop();
					if (co._stack.Count == 0) { co._done = true; return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co._stack.Push(nested); continue; }
				co._wait = y;
				co._yieldFrame = Time.frameCount;
				if (y is WaitForSeconds ws) co._resumeAt = Time._time + ws.m_Seconds;
				return;
			}
		}
	}

	static class Cloner
	{
		internal static Object Clone(Object original, Transform parent, bool worldStays)
		{
			if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject g) return CloneGameObject(g, parent, worldStays);
			if (original is Component c)
			{
				GameObject ng = CloneGameObject(c._go, parent, worldStays);
				return ng._components[c._go._components.IndexOf(c)];
			}
			Object o = original.CloneAsset();
			o.name = original.name + "(Clone)";
			return o;
		}

		static GameObject CloneGameObject(GameObject src, Transform parent, bool worldStays)
		{
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = Build(src, map);
			root._name = src._name + "(Clone)";
			foreach (KeyValuePair<object, object> p in map)
				if (p.Key is Component c && !(c is Transform)) CopyFields(c, (Component)p.Value, map);
			Transform rt = root._transform;
			bool inScene = true;
			if (parent != null)
			{
				rt._parent = parent;
				parent._children.Add(rt);
				inScene = parent._go._inScene;
				if (worldStays) { rt.position = src._transform.position; rt.rotation = src._transform.rotation; }
			}
			else EngineLoop.roots.Add(root);
			if (inScene) EngineLoop.EnterScene(root);
			return root;
		}

		static GameObject Build(GameObject src, Dictionary<object, object> map)
		{
			var g = new GameObject(src._name, false) { tag = src.tag, layer = src.layer };
			g._activeSelf = src._activeSelf;
			map[src] = g;
			RectTransform st = (RectTransform)src._transform, dt = (RectTransform)g._transform;
			map[st] = dt;
			dt._localPosition = st._localPosition;
			dt._localRotation = st._localRotation;
			dt._localScale = st._localScale;
			dt._anchorMin = st._anchorMin;
			dt._anchorMax = st._anchorMax;
			dt._pivot = st._pivot;
			dt._sizeDelta = st._sizeDelta;
			foreach (Component c in src._components)
			{
				if (c is Transform || c._destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n._go = g;
				if (c is Behaviour b) ((Behaviour)n)._enabled = b._enabled;
				g._components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in st._children)
			{
				GameObject cg = Build(child._go, map);
				cg._transform._parent = dt;
				dt._children.Add(cg._transform);
			}
			return g;
		}

		static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

		/// <summary>
		/// Copies every instance field declared below the engine base classes, private and
		/// non-serialized ones too, whereas Unity's Instantiate copies only serialized fields and
		/// leaves the rest at their defaults. Through Remap, references to the source's own objects
		/// and components point at their clones, and arrays and List&lt;&gt; are copied. Any other
		/// object, such as a dictionary or a plain class, stays shared between original and clone,
		/// where Unity would deep-copy a serializable class.
		/// </summary>
		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && Array.IndexOf(engineBases, t) < 0; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(dst, Remap(f.GetValue(src), map));
		}

		static object Remap(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			if (map.TryGetValue(v, out object m)) return m;
			// Gives a fresh, empty event, so listeners added with AddListener are not carried
			// over, as in Unity. This stub has no Inspector-set listeners, which Unity would copy.
			if (v is UnityEngine.Events.UnityEventBase) return Activator.CreateInstance(v.GetType(), true);
			if (v is Array a)
			{
				var na = (Array)a.Clone();
				if (!a.GetType().GetElementType().IsValueType)
					for (int i = 0; i < na.Length; i++) na.SetValue(Remap(na.GetValue(i), map), i);
				return na;
			}
			Type vt = v.GetType();
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(vt);
				foreach (object e in (IList)v) nl.Add(Remap(e, map));
				return nl;
			}
			return v;
		}
	}
}
