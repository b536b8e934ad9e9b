// Stand-in for the game's server: a small reader of the game's data tables (src/Assets/Resources/csvs/*.csv), read as
// the client's CSVParser reads them: the first row names the columns, the second (a description) is skipped, and rows
// follow until one whose first cell is empty. A quoted cell may hold commas ("a,b"); "" inside it is one quote.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GameServer
{
	public sealed class Csv
	{
		readonly Dictionary<string, int> _columns = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

		public Csv(string path)
		{
			Name = Path.GetFileNameWithoutExtension(path);
			var lines = File.ReadAllLines(path, Encoding.UTF8);
			if (lines.Length == 0) throw new InvalidDataException(path + " is empty");

			var header = Split(lines[0]);
			for (int i = 0; i < header.Count; ++i)
			{
				if (header[i].Length > 0 && !_columns.ContainsKey(header[i])) _columns[header[i]] = i;
			}

			for (int i = 2; i < lines.Length; ++i)
			{
				var cells = Split(lines[i]);
				if (cells.Count == 0 || cells[0].Trim().Length == 0) break;
				Rows.Add(cells);
			}
		}

		public string Name { get; private set; }

		public List<List<string>> Rows { get; } = new List<List<string>>();

		/// <summary>The row's cell of the column (trimmed); "" when the row is shorter.</summary>
		public string Get(List<string> row, string column)
		{
			int index;
			if (!_columns.TryGetValue(column, out index)) throw new KeyNotFoundException(Name + ".csv has no column " + column);
			return index < row.Count ? row[index].Trim() : "";
		}

		public int GetInt(List<string> row, string column)
		{
			var text = Get(row, column);
			return text.Length == 0 ? 0 : int.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
		}

		public double GetDouble(List<string> row, string column)
		{
			var text = Get(row, column);
			return text.Length == 0 ? 0 : double.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
		}

		public bool GetBool(List<string> row, string column)
		{
			return string.Equals(Get(row, column), "TRUE", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>A list cell ("a,b,c") as its trimmed, non-empty items.</summary>
		public List<string> GetList(List<string> row, string column)
		{
			var items = new List<string>();
			foreach (var item in Get(row, column).Split(','))
			{
				if (item.Trim().Length > 0) items.Add(item.Trim());
			}
			return items;
		}

		static List<string> Split(string line)
		{
			var cells = new List<string>();
			if (line.Length == 0) return cells;

			var cell = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < line.Length; ++i)
			{
				char c = line[i];
				if (quoted)
				{
					if (c == '"' && i + 1 < line.Length && line[i + 1] == '"')
					{
						cell.Append('"');
						++i;
					}
					else if (c == '"') quoted = false;
					else cell.Append(c);
				}
				else if (c == '"') quoted = true;
				else if (c == ',')
				{
					cells.Add(cell.ToString());
					cell.Clear();
				}
				else if (c != '\r') cell.Append(c);
			}
			cells.Add(cell.ToString());
			return cells;
		}
	}
}
