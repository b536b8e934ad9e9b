// Stand-in for the Unity engine: Transform and RectTransform, a hierarchy with plain position values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform _parent;
		[NonSerialized] internal readonly List<Transform> _children = new List<Transform>();
		Vector3 _localPosition;
		Quaternion _localRotation = Quaternion.identity;
		Vector3 _localScale = Vector3.one;

		internal Transform() { }

		internal virtual void CopyLocal(Transform other)
		{
			_localPosition = other._localPosition;
			_localRotation = other._localRotation;
			_localScale = other._localScale;
		}

		public Transform parent { get { return _parent; } set { SetParent(value, true); } }

		internal Transform root { get { var t = this; while (t._parent != null) t = t._parent; return t; } }

		public int childCount { get { return _children.Count; } }

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= _children.Count) throw new UnityException("Transform child out of bounds");
			return _children[index];
		}

		public IEnumerator GetEnumerator() { return _children.ToList().GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == _parent) return;
			for (var a = p; a != null; a = a._parent) if (a == this) return;
			var pos = position; var rot = rotation; var scale = lossyScale;
			if (p == null) gameObject._keepOnLoad = root.gameObject._keepOnLoad;
			if (_parent != null) _parent._children.Remove(this);
			_parent = p;
			if (p != null) p._children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				var ps = p != null ? p.lossyScale : Vector3.one;
				_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Engine.RefreshTree(gameObject);
		}

		static float Div(float a, float b) { return b == 0 ? a : a / b; }

		public Transform Find(string n)
		{
			var t = this;
			foreach (var part in n.Split('/'))
			{
				t = t._children.FirstOrDefault(c => !c._destroyed && c.gameObject.name == part);
				if (t == null) return null;
			}
			return t;
		}

		void SetSiblingIndex(int index)
		{
			if (_parent == null) return;
			_parent._children.Remove(this);
			_parent._children.Insert(Mathf.Clamp(index, 0, _parent._children.Count), this);
		}

		public void SetAsFirstSibling() { SetSiblingIndex(0); }

		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public void DetachChildren() { foreach (var c in _children.ToArray()) c.SetParent(null); }

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }

		public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }

		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

		public Vector3 position
		{
			get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 up { get { return rotation * Vector3.up; } }

		internal Vector3 lossyScale { get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); } }

		internal Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			var s = lossyScale;
			var v = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
		}

	}

	public sealed class RectTransform : Transform
	{
		Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
		Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
		Vector2 _sizeDelta = new Vector2(100, 100);
		Vector2 _pivot = new Vector2(0.5f, 0.5f);

		internal RectTransform() { }

		internal override void CopyLocal(Transform other)
		{
			base.CopyLocal(other);
			var rt = other as RectTransform;
			if (rt == null) return;
			_anchorMin = rt._anchorMin; _anchorMax = rt._anchorMax; _sizeDelta = rt._sizeDelta; _pivot = rt._pivot;
		}

		public Vector2 anchorMin { get { return _anchorMin; } set { _anchorMin = value; } }
		public Vector2 anchorMax { get { return _anchorMax; } set { _anchorMax = value; } }
		public Vector2 sizeDelta { get { return _sizeDelta; } set { _sizeDelta = value; } }
		public Vector2 pivot { get { return _pivot; } set { _pivot = value; } }

		/// <summary>
		/// Here the anchored position is just the local position's x and y. In Unity it is the
		/// pivot's offset from the anchors' reference point, which equals the local position only
		/// when the anchors meet at the parent's pivot.
		/// </summary>
		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }

		Vector2 ParentSize
		{
			get { var p = parent as RectTransform; return p == null ? Vector2.zero : p.rect.size; }
		}

		public Rect rect
		{
			get
			{
				var ps = ParentSize;
				var size = new Vector2((_anchorMax.x - _anchorMin.x) * ps.x + _sizeDelta.x, (_anchorMax.y - _anchorMin.y) * ps.y + _sizeDelta.y);
				return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
			}
		}

		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(_sizeDelta, _pivot); }
			set
			{
				var offset = value - offsetMin;
				_sizeDelta -= offset;
				anchoredPosition += Vector2.Scale(offset, Vector2.one - _pivot);
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot); }
			set
			{
				var offset = value - offsetMax;
				_sizeDelta += offset;
				anchoredPosition += Vector2.Scale(offset, _pivot);
			}
		}
	}
}
