// Stand-in for the Unity engine: GameObject, its components, active state, tags and lookup.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> _components = new List<Component>();
		[NonSerialized] internal bool _activeSelf = true;
		[NonSerialized] internal bool _isAsset;
		[NonSerialized] internal bool _blankPrefab;
		[NonSerialized] internal bool _keepOnLoad;
		[NonSerialized] internal Transform _transform;

		public string tag { get; set; } = "Untagged";

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			_isAsset = asset;
			_transform = new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
			Engine.Register(this);
		}

		public Transform transform { get { return _transform; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (_destroyed || !_activeSelf) return false;
				var p = _transform._parent;
				return p == null ? !_isAsset : p.gameObject.activeInHierarchy;
			}
		}

		[Obsolete("use activeSelf / SetActive")]
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			_activeSelf = value;
			Engine.RefreshTree(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		/// <summary>Adds the component (and what it requires); a script gets its serialized fields as the loader leaves them,
		/// then Awake and OnEnable when the object is active.</summary>
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return null;
			if (type == typeof(RectTransform)) return _transform as RectTransform ?? ReplaceTransform();
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (FindOwn(req.m_Type0) == null && !req.m_Type0.IsAbstract) AddComponent(req.m_Type0);
			var c = (Component)Activator.CreateInstance(type, true);
			c._gameObject = this;
			_components.Add(c);
			if (c is MonoBehaviour) Serialized.Fill(c);
			Engine.Added(c);
			return c;
		}

		internal RectTransform ReplaceTransform()
		{
			var old = _transform;
			var rt = new RectTransform();
			rt._gameObject = this;
			rt.CopyLocal(old);
			rt._parent = old._parent;
			rt._children.AddRange(old._children);
			foreach (var child in rt._children) child._parent = rt;
			if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = rt;
			_components[0] = rt;
			_transform = rt;
			old._destroyed = true;
			return rt;
		}

		internal Component FindOwn(Type type)
		{
			foreach (var c in _components)
				if (!c._destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		/// <summary>A blank prefab, a copy of one, or an object the loader made for a field (the part of a prefab that
		/// isn't here), gets the component it is asked for.</summary>
		internal Component FindOrAdd(Type type)
		{
			var c = FindOwn(type);
			// Unity's GetComponent never adds a component; this one adds the asked type to a blank
			// prefab whose ancestors lack it, so such a lookup gives a new component instead of
			// null.
			if (c == null && _blankPrefab && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !AboveHas(type)) c = AddComponent(type);
			return c;
		}

		/// <summary>A part asked for a component that an object above it has: that is its owner's, not a new one's.</summary>
		bool AboveHas(Type type)
		{
			for (var t = _transform._parent; t != null; t = t._parent)
				if (t.gameObject.FindOwn(type) != null) return true;
			return false;
		}

		public T GetComponent<T>() { return (T)(object)FindOrAdd(typeof(T)); }

		public T[] GetComponents<T>() { return _components.Where(c => !c._destroyed && c is T).Cast<T>().ToArray(); }

		internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
		{
			if (!includeInactive && !_activeSelf) yield break;
			yield return this;
			foreach (var child in _transform._children.ToArray())
				foreach (var go in child.gameObject.SelfAndDescendants(includeInactive))
					yield return go;
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		/// <summary>The first T on this object or below it, depth first; inactive objects only when asked.</summary>
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy && !_isAsset) return default(T);
			foreach (var go in SelfAndDescendants(includeInactive || _isAsset))
			{
				var c = go.FindOwn(typeof(T));
				if (c != null) return (T)(object)c;
			}
			// When nothing below a blank prefab holds a T, this falls back to GetComponent, which
			// can add one; Unity's GetComponentInChildren would give null.
			return _blankPrefab ? GetComponent<T>() : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return SelfAndDescendants(includeInactive || _isAsset).SelectMany(go => go.GetComponents<T>()).ToArray();
		}

		/// <summary>Finds an active object by name, or by a path of names ("Main/Canvas"; a leading '/' starts at a root).</summary>
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool rooted = name.StartsWith("/");
			var parts = name.Trim('/').Split('/');
			return Engine.AllObjects().FirstOrDefault(g => g.activeInHierarchy && Matches(g.transform, parts, rooted));
		}

		static bool Matches(Transform t, string[] parts, bool rooted)
		{
			for (int i = parts.Length - 1; i >= 0; i--, t = t._parent)
				if (t == null || t.gameObject.name != parts[i]) return false;
			return !rooted || t == null;
		}

		public static GameObject FindWithTag(string tag)
		{
			// Any tag is accepted here, and one no object carries gives null; Unity throws a
			// UnityException for a tag that isn't defined.
			return Engine.AllObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject _gameObject;

		public GameObject gameObject { get { return _gameObject; } }

		public Transform transform { get { return _gameObject._transform; } }

		public override string name { get { return _gameObject != null ? _gameObject.name : base.name; } set { if (_gameObject != null) _gameObject.name = value; else base.name = value; } }

		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }

		public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }

		public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }

		public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		[NonSerialized] bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				Engine.Refresh(this);
			}
		}

		internal void SetEnabledSilently(bool value) { _enabled = value; }

		public bool isActiveAndEnabled { get { return _enabled && _gameObject != null && _gameObject.activeInHierarchy; } }
	}
}
