// Stand-in for the Unity engine: PlayerPrefs, kept in one JSON file (the Player sets its path; tests use their own).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Keeps the values in memory, each an int, float or string, and writes them all as one JSON
	/// object (each key mapped to a type tag and value) only when Flush finds a change and a path;
	/// Open drops every value held and loads the file's. A read of a key holding another type gives
	/// the default.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> _values = new Dictionary<string, object>();
		internal static string _path;
		static bool _dirty;

		/// <summary>Reads the file at path (if any) and keeps the values there from now on.</summary>
		internal static void Open(string path)
		{
			_path = path;
			_values = new Dictionary<string, object>();
			_dirty = false;
			if (path == null || !File.Exists(path)) return;
			using (var doc = JsonDocument.Parse(File.ReadAllText(path)))
				foreach (var p in doc.RootElement.EnumerateObject())
				{
					var kind = p.Value.GetProperty("t").GetString();
					var v = p.Value.GetProperty("v");
					_values[p.Name] = kind == "int" ? v.GetInt32() : kind == "float" ? v.GetSingle() : (object)v.GetString();
				}
		}

		internal static void Flush()
		{
			if (!_dirty || _path == null) return;
			_dirty = false;
			var dir = Path.GetDirectoryName(Path.GetFullPath(_path));
			Directory.CreateDirectory(dir);
			var doc = new Dictionary<string, Dictionary<string, object>>();
			foreach (var p in _values)
				doc[p.Key] = new Dictionary<string, object> { { "t", p.Value is int ? "int" : p.Value is float ? "float" : "string" }, { "v", p.Value } };
			File.WriteAllText(_path, JsonSerializer.Serialize(doc));
		}

		static void Set(string key, object value) { _values[key] = value; _dirty = true; }

		static T Get<T>(string key, T defaultValue)
		{
			object v;
			return _values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static bool HasKey(string key) { return _values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (_values.Remove(key)) _dirty = true; }
		public static void DeleteAll() { _values.Clear(); _dirty = true; }
		public static void Save() { _dirty = true; Flush(); }
	}
}
