// Stand-in for the Unity engine: Resources, read from the project's Resources folder. A TextAsset is the file there,
// a ScriptableObject is filled from the JSON file of its name, a GameObject is a blank prefab, anything else a blank asset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type type)
		{
			var key = type.FullName + ":" + path;
			Object asset;
			if (_loaded.TryGetValue(key, out asset) && !Object.IsNull(asset)) return asset;
			asset = Make(path, type);
			if (asset != null) _loaded[key] = asset;
			return asset;
		}

		static string FindFile(string path)
		{
			var full = Path.Combine(Engine.ResourcesPath, path);
			var dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			var name = Path.GetFileName(full);
			return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta") && !f.EndsWith(".cs"));
		}

		static Object Make(string path, Type type)
		{
			var name = path.Split('/').Last();
			if (type == typeof(TextAsset) || type == typeof(Object))
			{
				var file = FindFile(path);
				if (file != null) return TextAsset.FromBytes(name, File.ReadAllBytes(file));
				if (type == typeof(TextAsset)) return null;
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
			{
				var file = FindFile(path);
				if (file == null) return null;
				var so = ScriptableObject.CreateInstance(type);
				so.name = name;
				JsonFields.Fill(so, File.ReadAllText(file));
				return so;
			}
			// A GameObject, a Component or another asset type is made for any path, whether or not
			// anything is there, whereas Unity's Resources.Load gives null when no asset is at the
			// path.
			if (type == typeof(GameObject) || type == typeof(Object)) return Prefab(path);
			if (typeof(Component).IsAssignableFrom(type)) return Prefab(path).FindOrAdd(type);
			return BlankAsset(type, path);
		}

		static GameObject Prefab(string path)
		{
			var prefab = BlankPrefab(path.Split('/').Last());
			Action<GameObject> build;
			if (Engine.Prefabs.TryGetValue(path, out build) || Engine.Prefabs.TryGetValue(path.Substring(0, path.LastIndexOf('/') + 1), out build)) build(prefab);
			return prefab;
		}

		/// <summary>A prefab that no file holds: asking it, or a copy of it, for a component it lacks adds that component.</summary>
		internal static GameObject BlankPrefab(string name)
		{
			return new GameObject(name, true) { _blankPrefab = true };
		}

		/// <summary>An asset that no file holds: blank, named; none of an abstract type.</summary>
		internal static Object BlankAsset(Type type, string name)
		{
			if (type.IsAbstract) return null;
			var blank = (Object)Activator.CreateInstance(type, true);
			blank.name = name;
			return blank;
		}
	}

	internal static class JsonFields
	{
		internal static void Fill(object target, string json)
		{
			using (var doc = JsonDocument.Parse(json)) Fill(target, doc.RootElement);
		}

		static void Fill(object target, JsonElement e)
		{
			if (e.ValueKind != JsonValueKind.Object) return;
			foreach (var p in e.EnumerateObject())
			{
				// A field of each JSON name is set whether it is public or private, with no check
				// for SerializeField or NonSerialized, unlike Unity's serializer, which sets only
				// fields it serializes.
				var f = target.GetType().GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null) f.SetValue(target, Convert(p.Value, f.FieldType));
			}
		}

		static object Convert(JsonElement e, Type t)
		{
			if (e.ValueKind == JsonValueKind.Null) return null;
			if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
			if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString()) : Enum.ToObject(t, e.GetInt64());
			if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.Number && e.GetInt32() != 0;
			if (t.IsPrimitive) return System.Convert.ChangeType(e.GetDouble(), t);
			if (t.IsArray)
			{
				var items = e.EnumerateArray().ToArray();
				var array = Array.CreateInstance(t.GetElementType(), items.Length);
				for (int i = 0; i < items.Length; i++) array.SetValue(Convert(items[i], t.GetElementType()), i);
				return array;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (System.Collections.IList)Activator.CreateInstance(t);
				foreach (var item in e.EnumerateArray()) list.Add(Convert(item, t.GetGenericArguments()[0]));
				return list;
			}
			// Fields that hold engine objects are left null here, whereas an asset loaded by Unity
			// keeps its references to other objects.
			if (typeof(Object).IsAssignableFrom(t)) return null;
			var obj = Activator.CreateInstance(t, true);
			Fill(obj, e);
			return obj;
		}
	}
}
