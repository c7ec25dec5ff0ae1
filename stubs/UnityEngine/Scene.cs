// Stands in for Unity's scene graph: Object, GameObject, Component, Transform, RectTransform, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool _destroyed, _pendingDestroy;
		internal string _name = "";
		static int _nextId;
		int _id = ++_nextId;

		public string name
		{
			get => this is Component c && c._go != null ? c._go._name : _name;
			set { if (this is Component c && c._go != null) c._go._name = value; else _name = value ?? ""; }
		}
		internal Object CloneAsset() { var o = (Object)MemberwiseClone(); o._id = ++_nextId; return o; }
		public override string ToString() => name + " (" + GetType().FullName + ")";
		public override bool Equals(object o) => ReferenceEquals(this, o) || (o is Object b && IsNull(this) && IsNull(b));
		public override int GetHashCode() => _id;

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;
		public static implicit operator bool(Object o) => !IsNull(o);
		public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) => !(a == b);

		public static void Destroy(Object obj) { if (!IsNull(obj)) EngineLoop.DestroyLater(obj, 0); }
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) EngineLoop.DestroyNow(obj); }

		public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, true);
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true, _inScene;
		internal Transform _transform;

		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool inScene)
		{
			_name = name ?? "";
			_inScene = inScene;
			// Every GameObject gets a RectTransform, where Unity gives a plain Transform to
			// objects outside UI. Code that tests for RectTransform therefore always succeeds
			// here.
			_transform = new RectTransform { _go = this };
			_components.Add(_transform);
			if (inScene) EngineLoop.roots.Add(this);
		}

		public Transform transform => _transform;
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool activeSelf => _activeSelf;
		public bool activeInHierarchy
		{
			get { for (Transform t = _transform; t != null; t = t._parent) if (!t._go._activeSelf) return false; return true; }
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			bool was = activeInHierarchy;
			_activeSelf = value;
			if (was != activeInHierarchy && _inScene) EngineLoop.ActiveChanged(this, !was);
		}

		internal IEnumerable<GameObject> Subtree()
		{
			yield return this;
			foreach (Transform c in _transform._children.ToArray())
				foreach (GameObject g in c._go.Subtree()) yield return g;
		}

		/// <summary>
		/// When no component of that type is found, one is added, where Unity's GetComponent gives
		/// null. Interfaces, abstract types and non-Component types still give null.
		/// </summary>
		public Component GetComponent(Type type) => GetComponent(type, true);
		internal Component GetComponent(Type type, bool add)
		{
			foreach (Component c in _components) if (!c._destroyed && type.IsInstanceOfType(c)) return c;
			if (!add || type.IsInterface || type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) return null;
			return AddComponent(type);
		}
		// Scene content is not written, so a missing component is added blank.
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T), true);
		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in _components) if (!c._destroyed && c is T t) list.Add(t);
			return list.ToArray();
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			foreach (GameObject g in Subtree())
			{
				if (!includeInactive && !g.activeInHierarchy) continue;
				list.AddRange(g.GetComponents<T>());
			}
			return list.ToArray();
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return _transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c._go = this;
			_components.Add(c);
			foreach (Attribute a in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(((RequireComponent)a).m_Type0, false) == null) AddComponent(((RequireComponent)a).m_Type0);
			if (_inScene && c is MonoBehaviour mb) EngineLoop.Register(mb, true);
			return c;
		}

		// A path with a leading "/" starts at a root object; any other path may start at any object.
		// Missing objects along the path are created, and inactive ones are found too.
		public static GameObject Find(string name)
		{
			// Unity's GameObject.Find gives null when no active object matches and never returns
			// inactive ones, so callers here never see null for a non-empty path.
			string[] parts = name.Split('/', StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) return null;
			GameObject root = FindRoot(parts[0]);
			if (root != null && Walk(root._transform, parts, false) is Transform found) return found._go;
			if (!name.StartsWith("/"))
				foreach (GameObject r in EngineLoop.roots.ToArray())
					foreach (GameObject g in r.Subtree())
						if (g._name == parts[0] && Walk(g._transform, parts, false) is Transform t) return t._go;
			root ??= new GameObject(parts[0]);
			return Walk(root._transform, parts, true)._go;
		}
		static GameObject FindRoot(string n)
		{
			foreach (GameObject g in EngineLoop.roots) if (g._name == n && !g._destroyed) return g;
			return null;
		}
		internal static Transform Walk(Transform t, string[] parts, bool create)
		{
			for (int i = 1; i < parts.Length && t != null; i++) t = t.FindChild(parts[i], create);
			return t;
		}
		/// <summary>
		/// A tag that no object carries gives null here, and any string is accepted. Unity instead
		/// throws for a tag that is not defined.
		/// </summary>
		public static GameObject FindWithTag(string tag)
		{
			foreach (GameObject r in EngineLoop.roots.ToArray())
				foreach (GameObject g in r.Subtree()) if (g.tag == tag && g.activeInHierarchy) return g;
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject _go;
		public GameObject gameObject => _go;
		public Transform transform => _go?._transform;
		public T GetComponent<T>() => _go.GetComponent<T>();
		public T[] GetComponents<T>() => _go.GetComponents<T>();
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		public bool enabled
		{
			get => _enabled;
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (this is MonoBehaviour mb && _go != null && _go._inScene && _go.activeInHierarchy) EngineLoop.EnabledChanged(mb, value);
			}
		}
		public bool isActiveAndEnabled => _enabled && _go != null && _go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool _registered, _awoken, _started;

		public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine);
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();
		internal Vector3 _localPosition;
		internal Quaternion _localRotation = Quaternion.identity;
		internal Vector3 _localScale = Vector3.one;

		public Transform parent { get => _parent; set => SetParent(value, true); }
		public int childCount => _children.Count;

		public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
		public Vector3 localScale { get => _localScale; set => _localScale = value; }
		public Quaternion rotation
		{
			get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
			set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
		}
		public Vector3 position
		{
			get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
			set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
		}
		public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

		public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
		public Vector3 InverseTransformPoint(Vector3 p) => Div(Quaternion.Inverse(rotation) * (p - position), lossyScale);
		static Vector3 Div(Vector3 a, Vector3 s) => new Vector3(s.x != 0 ? a.x / s.x : 0, s.y != 0 ? a.y / s.y : 0, s.z != 0 ? a.z / s.z : 0);

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, this) || ReferenceEquals(p, _parent)) return;
			for (Transform a = p; a != null; a = a._parent) if (ReferenceEquals(a, this)) throw new InvalidOperationException("A transform cannot be parented to its own child.");
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			bool wasActive = _go.activeInHierarchy;
			if (_parent != null) _parent._children.Remove(this); else EngineLoop.roots.Remove(_go);
			_parent = p;
			if (p != null) p._children.Add(this);
			bool inScene = p == null ? _go._inScene : p._go._inScene;
			if (p == null && inScene) EngineLoop.roots.Add(_go);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				_localScale = p == null ? ws : Div(ws, p.lossyScale);
			}
			if (inScene && !_go._inScene) EngineLoop.EnterScene(_go);
			else if (_go._inScene && wasActive != _go.activeInHierarchy) EngineLoop.ActiveChanged(_go, !wasActive);
		}

		// Children that the scene would hold appear blank on first use.
		public Transform GetChild(int index)
		{
			// Unity throws for any index at or past childCount. This stub throws only for negative
			// indices and adds blank children named "GameObject" until the index exists.
			if (index < 0) throw new UnityException("Transform child out of bounds");
			while (_children.Count <= index) NewChild("GameObject");
			return _children[index];
		}
		public Transform Find(string n)
		{
			string[] parts = ("x/" + n).Split('/', StringSplitOptions.RemoveEmptyEntries);
			// Missing children along the path are created, so this never gives null, unlike
			// Unity's Transform.Find, which gives null when nothing matches.
			return parts.Length == 1 ? this : GameObject.Walk(this, parts, true);
		}
		internal Transform FindChild(string n, bool create)
		{
			foreach (Transform c in _children) if (c._go._name == n && !c._destroyed && !c._go._destroyed) return c;
			return create ? NewChild(n) : null;
		}
		Transform NewChild(string n)
		{
			var g = new GameObject(n, false);
			g._transform._parent = this;
			_children.Add(g._transform);
			if (_go._inScene) EngineLoop.EnterScene(g);
			return g._transform;
		}

		public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();
	}

	public class RectTransform : Transform
	{
		internal Vector2 _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f), _pivot = new Vector2(0.5f, 0.5f), _sizeDelta;

		// Unity keeps anchoredPosition when anchors or pivot change, so the object moves.
		public Vector2 anchorMin { get => _anchorMin; set { Vector2 a = anchoredPosition; _anchorMin = value; anchoredPosition = a; } }
		public Vector2 anchorMax { get => _anchorMax; set { Vector2 a = anchoredPosition; _anchorMax = value; anchoredPosition = a; } }
		public Vector2 sizeDelta { get => _sizeDelta; set => _sizeDelta = value; }

		Rect ParentRect => _parent is RectTransform p ? p.rect : Rect.zero;
		// The parent rect point that anchoredPosition is measured from, as in Unity's layout.
		Vector2 AnchorReference
		{
			get
			{
				Rect pr = ParentRect;
				var a = new Vector2(_anchorMin.x + (_anchorMax.x - _anchorMin.x) * _pivot.x, _anchorMin.y + (_anchorMax.y - _anchorMin.y) * _pivot.y);
				return pr.position + Vector2.Scale(a, pr.size);
			}
		}
		public Vector2 anchoredPosition
		{
			get => (Vector2)_localPosition - AnchorReference;
			set { Vector2 p = AnchorReference + value; _localPosition = new Vector3(p.x, p.y, _localPosition.z); }
		}
		public Vector3 anchoredPosition3D
		{
			get { Vector2 a = anchoredPosition; return new Vector3(a.x, a.y, _localPosition.z); }
			set { anchoredPosition = value; _localPosition.z = value.z; }
		}
		public Rect rect
		{
			get
			{
				Vector2 size = _sizeDelta + Vector2.Scale(_anchorMax - _anchorMin, ParentRect.size);
				return new Rect(-Vector2.Scale(size, _pivot), size);
			}
		}
		public Vector2 offsetMin
		{
			get => anchoredPosition - Vector2.Scale(_sizeDelta, _pivot);
			set
			{
				Vector2 o = value - offsetMin;
				_sizeDelta -= o;
				anchoredPosition += Vector2.Scale(o, Vector2.one - _pivot);
			}
		}
		public Vector2 offsetMax
		{
			get => anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot);
			set
			{
				Vector2 o = value - offsetMax;
				_sizeDelta += o;
				anchoredPosition += Vector2.Scale(o, _pivot);
			}
		}
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type t) { m_Type0 = t; }
	}
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class PropertyAttribute : Attribute { }
	public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
	public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
}
