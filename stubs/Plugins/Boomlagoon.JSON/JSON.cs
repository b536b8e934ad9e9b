// Stand-in for the Boomlagoon JSON plugin (Boomlagoon.JSON): a real JSON object model. Parsing is handed on to
// System.Text.Json; ToString prints JSON that Parse reads back. A missing key or a text that isn't JSON is logged as an
// error and answered with null (NaN for a number, false for a boolean).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace Boomlagoon.JSON
{
	public enum JSONValueType { String, Number, Object, Array, Boolean, Null }

	public class JSONValue
	{
		public JSONValueType Type { get; private set; }
		public string Str { get; set; }
		public double Number { get; set; } = double.NaN;
		public JSONObject Obj { get; set; }
		public JSONArray Array { get; set; }
		public bool Boolean { get; set; }

		public JSONValue(string str)
		{
			Type = str == null ? JSONValueType.Null : JSONValueType.String;
			Str = str;
		}

		public JSONValue(double number) { Type = JSONValueType.Number; Number = number; }

		public JSONValue(bool boolean) { Type = JSONValueType.Boolean; Boolean = boolean; }

		public JSONValue(JSONObject obj) { Type = obj == null ? JSONValueType.Null : JSONValueType.Object; Obj = obj; }

		public JSONValue(JSONArray array) { Type = array == null ? JSONValueType.Null : JSONValueType.Array; Array = array; }

		JSONValue() { Type = JSONValueType.Null; }

		internal static readonly JSONValue Null = new JSONValue();

		public static implicit operator JSONValue(string str) { return new JSONValue(str); }
		public static implicit operator JSONValue(double number) { return new JSONValue(number); }
		public static implicit operator JSONValue(bool boolean) { return new JSONValue(boolean); }
		public static implicit operator JSONValue(JSONObject obj) { return new JSONValue(obj); }
		public static implicit operator JSONValue(JSONArray array) { return new JSONValue(array); }

		internal static JSONValue From(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object: return new JSONValue(JSONObject.From(e));
				case JsonValueKind.Array: return new JSONValue(JSONArray.From(e));
				case JsonValueKind.String: return new JSONValue(e.GetString());
				case JsonValueKind.Number: return new JSONValue(e.GetDouble());
				case JsonValueKind.True: return new JSONValue(true);
				case JsonValueKind.False: return new JSONValue(false);
				default: return new JSONValue();
			}
		}

		internal void Write(StringBuilder sb)
		{
			switch (Type)
			{
				case JSONValueType.String: sb.Append(JsonSerializer.Serialize(Str)); break;
				case JSONValueType.Number:
					sb.Append(double.IsNaN(Number) || double.IsInfinity(Number) ? "null" : Number.ToString("R", CultureInfo.InvariantCulture));
					break;
				case JSONValueType.Object: Obj.Write(sb); break;
				case JSONValueType.Array: Array.Write(sb); break;
				case JSONValueType.Boolean: sb.Append(Boolean ? "true" : "false"); break;
				default: sb.Append("null"); break;
			}
		}

		public override string ToString()
		{
			var sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}
	}

	public class JSONObject : IEnumerable<KeyValuePair<string, JSONValue>>
	{
		readonly List<KeyValuePair<string, JSONValue>> _values = new List<KeyValuePair<string, JSONValue>>();

		int IndexOf(string key) { return _values.FindIndex(p => p.Key == key); }

		public JSONValue this[string key]
		{
			get { var i = IndexOf(key); return i < 0 ? null : _values[i].Value; }
			set
			{
				var i = IndexOf(key);
				if (i < 0) _values.Add(new KeyValuePair<string, JSONValue>(key, value));
				else _values[i] = new KeyValuePair<string, JSONValue>(key, value);
			}
		}

		/// <summary>Adds the value under the key; a key already there takes the new value.</summary>
		public void Add(string key, JSONValue value) { this[key] = value ?? JSONValue.Null; }

		public bool ContainsKey(string key) { return IndexOf(key) >= 0; }

		public void Clear() { _values.Clear(); }

		public JSONValue GetValue(string key)
		{
			var value = this[key];
			if (value == null) UnityEngine.Debug.LogError("JSON: no key \"" + key + "\"");
			return value;
		}

		public string GetString(string key) { var v = GetValue(key); return v == null ? null : v.Str; }

		public double GetNumber(string key) { var v = GetValue(key); return v == null ? double.NaN : v.Number; }

		public bool GetBoolean(string key) { var v = GetValue(key); return v != null && v.Boolean; }

		public JSONObject GetObject(string key) { var v = GetValue(key); return v == null ? null : v.Obj; }

		public JSONArray GetArray(string key) { var v = GetValue(key); return v == null ? null : v.Array; }

		public IEnumerator<KeyValuePair<string, JSONValue>> GetEnumerator() { return _values.GetEnumerator(); }

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		/// <summary>The object the text holds; null, with an error logged, when it isn't a JSON object.</summary>
		public static JSONObject Parse(string jsonString)
		{
			var e = Json.Read(jsonString, JsonValueKind.Object);
			return e.HasValue ? From(e.Value) : null;
		}

		internal static JSONObject From(JsonElement e)
		{
			var obj = new JSONObject();
			foreach (var p in e.EnumerateObject()) obj[p.Name] = JSONValue.From(p.Value);
			return obj;
		}

		internal void Write(StringBuilder sb)
		{
			sb.Append('{');
			for (int i = 0; i < _values.Count; i++)
			{
				if (i > 0) sb.Append(',');
				sb.Append(JsonSerializer.Serialize(_values[i].Key)).Append(':');
				_values[i].Value.Write(sb);
			}
			sb.Append('}');
		}

		public override string ToString()
		{
			var sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}
	}

	public class JSONArray : IEnumerable<JSONValue>
	{
		readonly List<JSONValue> _values = new List<JSONValue>();

		public JSONValue this[int index] { get { return _values[index]; } set { _values[index] = value; } }

		public int Length { get { return _values.Count; } }

		public void Add(JSONValue value) { _values.Add(value ?? JSONValue.Null); }

		public void Remove(int index) { if (index >= 0 && index < _values.Count) _values.RemoveAt(index); }

		public IEnumerator<JSONValue> GetEnumerator() { return _values.GetEnumerator(); }

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		/// <summary>The array the text holds; null, with an error logged, when it isn't a JSON array.</summary>
		public static JSONArray Parse(string jsonString)
		{
			var e = Json.Read(jsonString, JsonValueKind.Array);
			return e.HasValue ? From(e.Value) : null;
		}

		internal static JSONArray From(JsonElement e)
		{
			var array = new JSONArray();
			foreach (var item in e.EnumerateArray()) array.Add(JSONValue.From(item));
			return array;
		}

		internal void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < _values.Count; i++)
			{
				if (i > 0) sb.Append(',');
				_values[i].Write(sb);
			}
			sb.Append(']');
		}

		public override string ToString()
		{
			var sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}
	}

	static class Json
	{
		internal static JsonElement? Read(string text, JsonValueKind kind)
		{
			try
			{
				using (var doc = JsonDocument.Parse(text ?? ""))
					if (doc.RootElement.ValueKind == kind) return doc.RootElement.Clone();
			}
			catch (JsonException)
			{
			}
			UnityEngine.Debug.LogError("JSON: not a JSON " + kind.ToString().ToLowerInvariant() + ": " + text);
			return null;
		}
	}
}
