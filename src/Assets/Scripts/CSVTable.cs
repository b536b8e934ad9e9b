using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

/// <summary>
/// A CSV table read into rows of a type: a column fills the row's field or property of the same name (case and underscores aside); a column the row lacks is
/// left alone (notes for the data's authors). Numbers are invariant; an empty cell is the type's default; arrays and lists
/// are quoted comma lists ("a,b,c"); enums are matched by name, case aside.
/// </summary>
public class CSVTable : CSVParser
{
	private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	private readonly Type _rowType;
	private readonly string _text;
	private Action<object, string>[] _setters;

	public List<object> Rows { get; private set; }

	/// <summary>Each row's first cell: its key.</summary>
	public List<string> Keys { get; private set; }

	public CSVTable(Type rowType, string text)
	{
		_rowType = rowType;
		_text = text;
		Rows = new List<object>();
		Keys = new List<string>();
		LoadFileData();
	}

	public override void LoadFileData()
	{
		LoadText(_text, true, false);
	}

	public override void Parse(string[] inputData)
	{
		if (_setters == null)
			_setters = _Header.Select(column => Setter(column.Trim())).ToArray();

		var row = Activator.CreateInstance(_rowType, true);
		for (int i = 0; i < _setters.Length && i < inputData.Length; i++)
		{
			if (_setters[i] != null)
				_setters[i](row, inputData[i].Trim());
		}
		Rows.Add(row);
		Keys.Add(inputData[0].Trim());
	}

	private static string Simple(string name)
	{
		return name.Replace("_", string.Empty).ToLowerInvariant();
	}

	private Action<object, string> Setter(string column)
	{
		for (var t = _rowType; t != null && t != typeof(object); t = t.BaseType)
		{
			var field = t.GetFields(Members | BindingFlags.DeclaredOnly).FirstOrDefault(f => f.Name == column)
				?? t.GetFields(Members | BindingFlags.DeclaredOnly).FirstOrDefault(f => Simple(f.Name) == Simple(column) && !f.Name.Contains("<"));
			if (field != null)
				return (row, cell) => field.SetValue(row, Convert(cell, field.FieldType));

			var property = t.GetProperties(Members | BindingFlags.DeclaredOnly).FirstOrDefault(p => Simple(p.Name) == Simple(column) && p.SetMethod != null);
			if (property != null)
				return (row, cell) => property.SetValue(row, Convert(cell, property.PropertyType));
		}
		return null;
	}

	public static object Convert(string cell, Type type)
	{
		if (type == typeof(string))
			return cell;
		if (type.IsArray)
		{
			var items = Items(cell, type.GetElementType());
			var array = Array.CreateInstance(type.GetElementType(), items.Count);
			for (int i = 0; i < items.Count; i++)
				array.SetValue(items[i], i);
			return array;
		}
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
		{
			var list = (IList)Activator.CreateInstance(type);
			foreach (var item in Items(cell, type.GetGenericArguments()[0]))
				list.Add(item);
			return list;
		}
		if (cell.Length == 0)
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		if (type.IsEnum)
			return Enum.Parse(type, cell, true);
		if (type == typeof(bool))
			return cell == "1" || cell.Equals("true", StringComparison.OrdinalIgnoreCase);
		return System.Convert.ChangeType(cell, type, CultureInfo.InvariantCulture);
	}

	private static List<object> Items(string cell, Type itemType)
	{
		if (cell.Length == 0)
			return new List<object>();
		return cell.Split(',').Select(item => Convert(item.Trim(), itemType)).ToList();
	}
}
