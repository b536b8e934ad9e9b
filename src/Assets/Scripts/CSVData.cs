using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The game's data tables, read from the csvs bundles (one bundle a table, named after it). Each table is a field
/// marked [Table("name")]: a List of rows, or a Dictionary of rows keyed by the table's first column. The nested
/// classes are the rows; the partial files CSVData.*.cs hold them by area.
/// </summary>
public partial class CSVData : Singleton.Normal<CSVData>
{
	[AttributeUsage(AttributeTargets.Field)]
	private sealed class TableAttribute : Attribute
	{
		public readonly string Name;

		/// <summary>False for a table that isn't in the bundles (the string table comes from Resources, through LanguageManager).</summary>
		public bool Bundled = true;

		public TableAttribute(string name)
		{
			Name = name;
		}
	}

	public class ConstantData
	{
		public string Key;
		public string AdditionalKey;
		public string Value;
	}

	[Table("constant")]
	private List<ConstantData> _constantDatas;

	private static IEnumerable<KeyValuePair<FieldInfo, TableAttribute>> Tables()
	{
		foreach (var field in typeof(CSVData).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			var table = (TableAttribute)field.GetCustomAttributes(typeof(TableAttribute), false).FirstOrDefault();
			if (table != null)
				yield return new KeyValuePair<FieldInfo, TableAttribute>(field, table);
		}
	}

	/// <summary>Reads every table of the csvs bundles.</summary>
	public void Initialize()
	{
		foreach (var table in Tables())
		{
			if (!table.Value.Bundled)
				continue;
			var asset = Singleton.MonoBehaviour<BundleManager>.Instance.GetResource<TextAsset>(BundleManager.BundleType.csvs, table.Value.Name, string.Empty, true);
			if (asset == null)
			{
				Debug.LogError("CSVData: no table " + table.Value.Name);
				continue;
			}
			Parse(table.Key, asset.text);
		}
	}

	/// <summary>Reads the text of the named table into it.</summary>
	public void Parsing(string name, string text)
	{
		Parse(Tables().First(t => t.Value.Name == name).Key, text);
	}

	private void Parse(FieldInfo table, string text)
	{
		var rowType = table.FieldType.GetGenericArguments().Last();
		var csv = new CSVTable(rowType, text);
		var data = Activator.CreateInstance(table.FieldType);
		var dictionary = data as IDictionary;
		for (int i = 0; i < csv.Rows.Count; i++)
		{
			if (dictionary != null)
				dictionary[CSVTable.Convert(csv.Keys[i], table.FieldType.GetGenericArguments()[0])] = csv.Rows[i];
			else
				((IList)data).Add(csv.Rows[i]);
		}
		table.SetValue(this, data);
	}

	/// <summary>The constant named key (and additionalKey, where the table splits it), as T.</summary>
	public T GetConstantValue<T>(string key, string additionalKey = "")
	{
		var constant = _constantDatas.FirstOrDefault(c => c.Key == key && (c.AdditionalKey ?? string.Empty) == (additionalKey ?? string.Empty));
		if (constant == null)
		{
			Debug.LogError("CSVData: no constant " + key + " " + additionalKey);
			return default(T);
		}
		return (T)CSVTable.Convert(constant.Value, typeof(T));
	}
}
