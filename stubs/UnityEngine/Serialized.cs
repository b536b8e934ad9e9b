// Stand-in for the Unity engine: what the scene and prefab loader would give a component's serialized fields,
// and Instantiate's copy of a hierarchy (serialized fields copied, references inside the copy pointed at the copies).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Serialized
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> _cache = new Dictionary<Type, FieldInfo[]>();
		static readonly Assembly EngineAssembly = typeof(Object).Assembly;

		/// <summary>The fields Unity would serialize: public or [SerializeField], not static, readonly or [NonSerialized], of a type it can keep.
		/// The engine's own components keep all their fields but the [NonSerialized] ones.</summary>
		internal static FieldInfo[] Of(Type type)
		{
			FieldInfo[] result;
			if (_cache.TryGetValue(type, out result)) return result;
			var list = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(Fields))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (t.Assembly == EngineAssembly ? typeof(Delegate).IsAssignableFrom(f.FieldType) : !((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Keepable(f.FieldType))) continue;
					list.Add(f);
				}
			return _cache[type] = list.ToArray();
		}

		static bool Keepable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && Keepable(t.GetElementType()) && !t.GetElementType().IsArray;
			if (IsList(t)) return Keepable(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsSerializableValue(t);
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		static bool IsSerializableValue(Type t)
		{
			if (t.Assembly == EngineAssembly) return t.IsValueType || typeof(Events.UnityEventBase).IsAssignableFrom(t) || t.IsDefined(typeof(SerializableAttribute), false);
			if (typeof(Events.UnityEventBase).IsAssignableFrom(t)) return !t.IsAbstract;
			// Unity keeps the project's own [Serializable] classes and structs; not the framework's (Dictionary), nor generic ones.
			return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !t.IsGenericType
				&& !t.IsAbstract && !t.IsGenericTypeDefinition && !typeof(Delegate).IsAssignableFrom(t) && !t.IsInterface;
		}

		/// <summary>Fills a new component's fields as Unity's loader leaves them: "" strings, empty arrays and lists, new [Serializable]
		/// values, for each Component field the component of that type the object already has (one it requires) or else a
		/// child object carrying one, a child object for each GameObject field, a blank asset for each asset field.</summary>
		internal static void Fill(Component c)
		{
			var outer = _making;
			_making = new HashSet<Type>(outer ?? new HashSet<Type>()) { c.GetType() };
			try { FillObject(c, c, _making); }
			finally { _making = outer; }
		}

		[ThreadStatic] static HashSet<Type> _making;

		static void FillObject(object target, Component owner, HashSet<Type> chain)
		{
			foreach (var f in Of(target.GetType()))
			{
				if (f.DeclaringType.Assembly == EngineAssembly || f.GetValue(target) != null) continue;
				var value = Make(f.FieldType, f.Name, owner, chain);
				if (value != null) f.SetValue(target, value);
			}
		}

		static object Make(Type t, string fieldName, Component owner, HashSet<Type> chain)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (IsList(t)) return Activator.CreateInstance(t);
			if (t == typeof(GameObject))
			{
				var go = new GameObject(fieldName) { _blankPrefab = true };
				go.transform.SetParent(owner.transform, false);
				return go;
			}
			if (typeof(Component).IsAssignableFrom(t))
			{
				if (t.IsAbstract || chain.Contains(t) || t.ContainsGenericParameters) return null;
				var own = typeof(Transform).IsAssignableFrom(t) ? null : owner.gameObject.FindOwn(t);
				if (own != null) return own;
				var go = new GameObject(fieldName) { _blankPrefab = true };
				go.transform.SetParent(owner.transform, false);
				if (t == typeof(Transform)) return go.transform;
				return go.AddComponent(t);
			}
			if (typeof(Object).IsAssignableFrom(t)) return Resources.BlankAsset(t, fieldName);
			if (t.IsValueType) return null;
			if (!t.IsAbstract && IsSerializableValue(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				if (chain.Contains(t)) return null;
				var value = Activator.CreateInstance(t, true);
				FillObject(value, owner, new HashSet<Type>(chain) { t });
				return value;
			}
			return null;
		}

		/// <summary>Copies a serialized value for Instantiate: objects inside the copied hierarchy become their copies.</summary>
		internal static object Copy(object value, Type type, Dictionary<Object, Object> map, int depth = 0)
		{
			if (value == null) return null;
			var obj = value as Object;
			if (!ReferenceEquals(obj, null))
			{
				Object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : obj;
			}
			if (value is string || type.IsPrimitive || type.IsEnum) return value;
			var unityEvent = value as Events.UnityEventBase;
			if (unityEvent != null)
			{
				var copy = (Events.UnityEventBase)Activator.CreateInstance(value.GetType(), true);
				foreach (var call in unityEvent._persistent)
					copy._persistent.Add(new KeyValuePair<Object, MethodInfo>((Object)Copy(call.Key, call.Key.GetType(), map), call.Value));
				foreach (var call in unityEvent._persistentWithArgument)
					copy._persistentWithArgument.Add(Tuple.Create((Object)Copy(call.Item1, call.Item1.GetType(), map), call.Item2, (Object)Copy(call.Item3, call.Item3.GetType(), map)));
				return copy;
			}
			var array = value as Array;
			if (array != null)
			{
				var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), array.GetType().GetElementType(), map, depth), i);
				return copy;
			}
			if (IsList(value.GetType()))
			{
				var list = (IList)Activator.CreateInstance(value.GetType());
				var el = value.GetType().GetGenericArguments()[0];
				foreach (var item in (IList)value) list.Add(Copy(item, el, map, depth));
				return list;
			}
			if (depth > 7 || !IsSerializableValue(value.GetType())) return value.GetType().IsValueType ? value : null;
			var result = value.GetType().IsValueType ? value : Activator.CreateInstance(value.GetType(), true);
			foreach (var f in Of(value.GetType())) f.SetValue(result, Copy(f.GetValue(value), f.FieldType, map, depth + 1));
			return result;
		}
	}

	internal static class Cloner
	{
		internal static Object Instantiate(Object original, Tuple<Vector3, Quaternion> placement)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			var srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				foreach (var f in Serialized.Of(original.GetType())) f.SetValue(copy, Serialized.Copy(f.GetValue(original), f.FieldType, new Dictionary<Object, Object>()));
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			var root = CopyTree(srcGo, map);
			root.name = srcGo.name + "(Clone)";
			foreach (var pair in map)
			{
				var src = pair.Key as Component;
				if (src == null) continue;
				foreach (var f in Serialized.Of(src.GetType())) f.SetValue(pair.Value, Serialized.Copy(f.GetValue(src), f.FieldType, map));
				var b = src as Behaviour;
				if (b != null) ((Behaviour)pair.Value).SetEnabledSilently(b.enabled);
			}
			if (placement != null)
			{
				root.transform.position = placement.Item1;
				root.transform.rotation = placement.Item2;
			}
			root._isAsset = false;
			Engine.Activate(root);
			return original is GameObject ? (Object)root : map[original];
		}

		/// <summary>Makes the objects and components of the copy, still switched off from the frame loop.</summary>
		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, true);
			go._activeSelf = src._activeSelf;
			go._blankPrefab = src._blankPrefab;
			go.tag = src.tag;
			map[src] = go;
			foreach (var c in src._components.ToArray())
			{
				if (c._destroyed) continue;
				if (c is Transform)
				{
					if (c is RectTransform) go.ReplaceTransform();
					go.transform.CopyLocal((Transform)c);
					map[c] = go.transform;
					continue;
				}
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy._gameObject = go;
				go._components.Add(copy);
				map[c] = copy;
			}
			foreach (var child in src.transform._children.ToArray())
			{
				if (child._destroyed) continue;
				var cgo = CopyTree(child.gameObject, map);
				cgo._isAsset = false;
				cgo.transform._parent = go.transform;
				go.transform._children.Add(cgo.transform);
			}
			return go;
		}
	}
}
