// Stand-in for System.Data.OleDb.OleDbConnection and the OLE DB providers (the Jet and ACE engines), which do not
// run here: Mono's OleDb is not implemented. Only the members DataImport.cs calls. Excel files are read through
// ExcelDataReader, Access files through Debian's mdbtools programs. Compiled as source into DataImport.exe.
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Text;
using ExcelDataReader;

namespace System.Data.OleDb
{
	public class OleDbConnection : IDisposable
	{
		enum FileKind { Unknown, Xls, Xlsx, Jet, Ace }

		private readonly string m_connectionString;
		private string m_dataSource;
		private bool m_isExcel;
		private bool m_header = true;
		private bool m_text;
		private List<KeyValuePair<string, List<object[]>>> m_sheets;

		public OleDbConnection(string connectionString)
		{
			m_connectionString = connectionString;
		}

		public void Open()
		{
			// The Provider keyword is never read, so any provider or none is accepted, whereas the
			// real class rejects a connection string without one.
			var builder = new DbConnectionStringBuilder();
			builder.ConnectionString = m_connectionString;
			m_dataSource = Value(builder, "Data Source");
			string extended = Value(builder, "Extended Properties");
			// Errors here and below are FileNotFoundException or InvalidOperationException, where
			// the real provider throws OleDbException.
			if (!File.Exists(m_dataSource))
				throw new FileNotFoundException(string.Format("Could not find file '{0}'.", m_dataSource));

			FileKind kind = Kind(m_dataSource);
			m_isExcel = extended.IndexOf("Excel", StringComparison.OrdinalIgnoreCase) >= 0;
			foreach (string property in extended.Split(';'))
			{
				string[] pair = property.Split('=');
				if (pair.Length == 2 && pair[0].Trim().Equals("HDR", StringComparison.OrdinalIgnoreCase))
					m_header = !pair[1].Trim().Equals("No", StringComparison.OrdinalIgnoreCase);
				if (pair.Length == 2 && pair[0].Trim().Equals("IMEX", StringComparison.OrdinalIgnoreCase))
					m_text = pair[1].Trim() == "1";
			}

			if (m_isExcel)
			{
				if (kind == FileKind.Xls || kind == FileKind.Xlsx)
					m_sheets = ReadWorkbook(m_dataSource);
				else
					throw new InvalidOperationException("External table is not in the expected format.");
			}
			else if (extended != "")
				throw new InvalidOperationException("Could not find installable ISAM.");
			else if (kind != FileKind.Jet && kind != FileKind.Ace)
				throw new InvalidOperationException(string.Format("Unrecognized database format '{0}'.", m_dataSource));
		}

		public DataTable GetSchema(string collectionName)
		{
			// collectionName only names the result: any collection gives these four columns, where
			// the real Tables collection has more, such as TABLE_GUID and DATE_CREATED.
			var table = new DataTable(collectionName);
			foreach (string column in new[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "TABLE_TYPE" })
				table.Columns.Add(column, typeof(string));

			var rows = new SortedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			if (m_isExcel)
			{
				foreach (var sheet in m_sheets)
					rows[sheet.Key.Contains(" ") ? "'" + sheet.Key + "$'" : sheet.Key + "$"] = "TABLE";
			}
			else
			{
				foreach (string name in Mdb("mdb-tables", "-1 -S", "").Split('\n'))
					if (name != "")
						rows[name] = name.StartsWith("MSys", StringComparison.OrdinalIgnoreCase) ? "SYSTEM TABLE" : "TABLE";
			}
			foreach (var row in rows)
				table.Rows.Add(DBNull.Value, DBNull.Value, row.Key, row.Value);
			return table;
		}

		public OleDbCommand CreateCommand()
		{
			return new OleDbCommand(this);
		}

		public void Dispose()
		{
			// Only the cached sheets are dropped; there is no closed state, unlike the real class.
			m_sheets = null;
		}

		// Runs the query "SELECT * FROM [name]" that DataImport.cs sends.
		internal OleDbDataReader Select(string commandText)
		{
			int start = commandText.IndexOf('['), end = commandText.LastIndexOf(']');
			// Only this one query form is accepted, whereas the real command runs any SQL the
			// provider supports.
			if (!commandText.StartsWith("SELECT * FROM [", StringComparison.OrdinalIgnoreCase) || end < start)
				throw new InvalidOperationException("Syntax error in FROM clause.");
			string name = commandText.Substring(start + 1, end - start - 1).Replace("]]", "]");
			return m_isExcel ? SelectSheet(name) : SelectTable(name);
		}

		private OleDbDataReader SelectSheet(string name)
		{
			string sheetName = name.Trim('\'');
			if (sheetName.EndsWith("$"))
				sheetName = sheetName.Substring(0, sheetName.Length - 1);
			foreach (var sheet in m_sheets)
			{
				if (!sheet.Key.Equals(sheetName, StringComparison.OrdinalIgnoreCase) || !name.TrimEnd('\'').EndsWith("$"))
					continue;
				var rows = new List<object[]>(sheet.Value);
				int width = rows.Count == 0 ? 1 : rows[0].Length;
				var names = new string[width];
				for (int i = 0; i < width; i++)
					names[i] = m_header && rows.Count > 0 && rows[0][i] != null ? rows[0][i].ToString() : "F" + (i + 1);
				if (m_header && rows.Count > 0)
					rows.RemoveAt(0);
				// IMEX=1 turns every cell into a string here, whereas the real provider does so
				// only for columns of mixed types.
				if (m_text)
					foreach (object[] row in rows)
						for (int i = 0; i < row.Length; i++)
							row[i] = row[i] == null ? null : row[i].ToString();
				return new OleDbDataReader(names, rows);
			}
			throw new InvalidOperationException(string.Format("The Microsoft Jet database engine could not find the object '{0}'.", name));
		}

		// The table through mdb-export, typed by its mdb-schema column types.
		private OleDbDataReader SelectTable(string name)
		{
			var types = new Dictionary<string, string>();
			foreach (string line in Mdb("mdb-schema", "-T " + Quote(name), "").Split('\n'))
			{
				string trimmed = line.Trim();
				int close = trimmed.IndexOf(']');
				if (trimmed.StartsWith("[") && close > 0)
					types[trimmed.Substring(1, close - 1)] = trimmed.Substring(close + 1).Trim().TrimEnd(',');
			}
			string[] lines = Mdb("mdb-export", "-Q -e -d '\\t' -0 '\\N' -B -T '%Y-%m-%d %H:%M:%S' -D '%Y-%m-%d %H:%M:%S'", Quote(name)).Split('\n');
			string[] names = lines[0].Split('\t');
			var rows = new List<object[]>();
			for (int r = 1; r < lines.Length; r++)
			{
				if (lines[r] == "")
					continue;
				string[] cells = lines[r].Split('\t');
				var row = new object[names.Length];
				for (int i = 0; i < names.Length && i < cells.Length; i++)
				{
					string type;
					types.TryGetValue(names[i], out type);
					row[i] = Convert(Unescape(cells[i]), type ?? "");
				}
				rows.Add(row);
			}
			return new OleDbDataReader(names, rows);
		}

		private static object Convert(string cell, string type)
		{
			if (cell == null)
				return null;
			var culture = Globalization.CultureInfo.InvariantCulture;
			if (type.StartsWith("Long Integer"))
				return int.Parse(cell, culture);
			if (type.StartsWith("Integer"))
				return short.Parse(cell, culture);
			if (type.StartsWith("Byte"))
				return byte.Parse(cell, culture);
			if (type.StartsWith("Double"))
				return double.Parse(cell, culture);
			if (type.StartsWith("Single"))
				return float.Parse(cell, culture);
			if (type.StartsWith("Currency") || type.StartsWith("Numeric"))
				return decimal.Parse(cell, culture);
			if (type.StartsWith("DateTime"))
				return DateTime.ParseExact(cell, "yyyy-MM-dd HH:mm:ss", culture);
			if (type.StartsWith("Boolean"))
				return cell == "TRUE";
			return cell;
		}

		// Reverses mdb-export's -e escapes; "\N" alone is its null.
		private static string Unescape(string cell)
		{
			if (cell == "\\N")
				return null;
			var text = new StringBuilder(cell.Length);
			for (int i = 0; i < cell.Length; i++)
			{
				if (cell[i] == '\\' && i + 1 < cell.Length)
				{
					char c = cell[++i];
					text.Append(c == 'n' ? '\n' : c == 't' ? '\t' : c == 'r' ? '\r' : c);
				}
				else
					text.Append(cell[i]);
			}
			return text.ToString();
		}

		private string Mdb(string program, string options, string table)
		{
			var start = new Diagnostics.ProcessStartInfo(program, options + " " + Quote(m_dataSource) + " " + table);
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			start.RedirectStandardError = true;
			start.StandardOutputEncoding = Encoding.UTF8;
			using (var process = Diagnostics.Process.Start(start))
			{
				var error = process.StandardError.ReadToEndAsync();
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				if (process.ExitCode != 0)
					throw new InvalidOperationException(error.Result.Trim());
				return output;
			}
		}

		// Mono splits a command line as a shell does.
		private static string Quote(string argument)
		{
			return "'" + argument.Replace("'", "'\\''") + "'";
		}

		private static List<KeyValuePair<string, List<object[]>>> ReadWorkbook(string path)
		{
			var sheets = new List<KeyValuePair<string, List<object[]>>>();
			using (var stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream))
			{
				do
				{
					var rows = new List<object[]>();
					while (reader.Read())
					{
						var row = new object[reader.FieldCount];
						for (int i = 0; i < row.Length; i++)
							row[i] = reader.GetValue(i);
						rows.Add(row);
					}
					sheets.Add(new KeyValuePair<string, List<object[]>>(reader.Name, rows));
				} while (reader.NextResult());
			}
			return sheets;
		}

		private static FileKind Kind(string path)
		{
			var head = new byte[32];
			using (var stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				stream.Read(head, 0, head.Length);
			string text = Encoding.ASCII.GetString(head);
			if (head[0] == 'P' && head[1] == 'K')
				return FileKind.Xlsx;
			if (head[0] == 0xD0 && head[1] == 0xCF && head[2] == 0x11 && head[3] == 0xE0)
				return FileKind.Xls;
			if (text.Contains("Standard Jet DB"))
				return FileKind.Jet;
			return text.Contains("Standard ACE DB") ? FileKind.Ace : FileKind.Unknown;
		}

		private static string Value(DbConnectionStringBuilder builder, string key)
		{
			object value;
			return builder.TryGetValue(key, out value) ? value.ToString() : "";
		}
	}
}
