/*
 * Reads the source tables and writes the output, faults and progress-log tables as dBase files in
 * the folder that the connection string names. Start joins and filters the source tables in
 * memory, opens or creates the output and faults tables, and returns the records that the faults
 * table does not mark done. SendData appends output rows and LogRecord rewrites each record's
 * state, both under one lock that Finish also takes before closing the files. DbfFile holds the
 * byte layout, and m_faultRows maps each unique reference to its record number so a state is
 * rewritten in place rather than appended again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using addressing.APIConfiguration;
using addressing.Core;

namespace addressing.DataAccess
{
	/// <summary>
	/// The FoxPro database: a folder of .dbf tables (the connection string names the folder, a
	/// table name its file), read and written here in the dBase format. The faults table keeps
	/// each record's state: 1 begun, 2 begun again after an earlier run died on it, 0 done.
	/// </summary>
	public class DatabaseDBF : Database
	{
		private readonly Configuration m_config;
		private readonly DatabaseConfiguration m_settings;
		private readonly object m_writeLock = new object();
		private DbfFile m_output;
		private DbfFile m_faults;
		/// <summary>
		/// Unique reference to its record number in the faults table, filled by Start from the
		/// existing records and by SetState when a new reference is appended.
		/// </summary>
		private readonly Dictionary<string, int> m_faultRows = new Dictionary<string, int>();
		/// <summary>
		/// Kept by Start for SendData, so each output row has the same columns as the table Start
		/// created.
		/// </summary>
		private bool m_appendTigerColumns;

		public DatabaseDBF(Configuration cfg)
		{
			m_config = cfg;
			m_settings = cfg.DatabaseSettings;
		}

		public override int GetTotalRecordCount()
		{
			// The source is read and joined again on each call, and no done records are left out,
			// so on a resumed run the count can exceed the rows Start returns.
			return SourceRows().Count;
		}

		public override IDataReader Start(bool appendTigerColumns)
		{
			m_appendTigerColumns = appendTigerColumns;
			string output = TablePath(m_settings.OutputSettings.OutputTableName);
			string faults = TablePath(m_settings.OutputSettings.FaultsTableName);
			// Both files are reopened only when a respawn finds both; otherwise both are created,
			// and FileMode.Create empties any existing file.
			bool resume = m_config.IsRespawn && File.Exists(output) && File.Exists(faults);

			var columns = new List<KeyValuePair<string, int>>();
			foreach (KeyValuePair<string, int> column in GetOutputColumns(m_config, appendTigerColumns))
				columns.Add(new KeyValuePair<string, int>(column.Key, Math.Min(column.Value, 254)));
			m_output = resume ? DbfFile.Open(output) : DbfFile.Create(output, columns);
			// STATUS holds the one-character state digit.
			m_faults = resume ? DbfFile.Open(faults) : DbfFile.Create(faults, new List<KeyValuePair<string, int>> { new KeyValuePair<string, int>("UNIQUEREF", 254), new KeyValuePair<string, int>("STATUS", 1) });

			var done = new HashSet<string>();
			List<string[]> states = m_faults.ReadAll();
			for (int i = 0; i < states.Count; i++)
			{
				// A reference that appears more than once maps to its last record in read order.
				m_faultRows[states[i][0]] = i;
				if (states[i][1] == "0")
					done.Add(states[i][0]);
			}

			DataTable table = new DataTable();
			table.Columns.Add("UniqueRef");
			foreach (SourceColumn column in m_settings.SourceSettings.Columns)
				table.Columns.Add();
			foreach (object[] row in SourceRows())
			{
				// A resumed run leaves out the records that an earlier run finished.
				if (!done.Contains(Convert.ToString(row[0])))
					table.Rows.Add(row);
			}
			// The reader runs over the in-memory table, and ReadTable has already closed the
			// source files.
			return table.CreateDataReader();
		}

		public override void SendData(Address address, API api)
		{
			// The row is built outside the lock so formatting can run in parallel; only Append is
			// serialized, because it moves the shared stream position and record count.
			List<string> values = GetOutputRow(m_config, address, api, m_appendTigerColumns);
			lock (m_writeLock)
				m_output.Append(values);
		}

		public override void LogRecord(string uniqueRef, int fatal, ref bool isFatalRecord)
		{
			lock (m_writeLock)
			{
				int row;
				bool known = m_faultRows.TryGetValue(uniqueRef, out row);
				if (fatal == 1)
				{
					// The state is read from the file, so a "1" left by a run that died on this
					// record marks it fatal. Example: run one writes "1" for A and dies; run two
					// reads "1", reports fatal and writes "2"; a third run reads "2", so A is not
					// fatal and gets "1" again.
					isFatalRecord = known && m_faults.Read(row)[1] == "1";
					SetState(uniqueRef, known, row, isFatalRecord ? "2" : "1");
				}
				else
				{
					SetState(uniqueRef, known, row, "0");
					// Sets the inherited flag as DatabaseSQL's LoadBlock does; here every state is
					// written at once, so there is no block to load.
					m_firstBlockProcessed = true;
				}
			}
		}

		/// <summary>
		/// Callers hold m_writeLock. A known reference is rewritten in place; a new one is appended
		/// and its record number stored, so the next call for it rewrites rather than appends.
		/// </summary>
		private void SetState(string uniqueRef, bool known, int row, string state)
		{
			if (known)
				m_faults.Write(row, new List<string> { uniqueRef, state });
			else
				m_faultRows[uniqueRef] = m_faults.Append(new List<string> { uniqueRef, state });
		}

		/// <summary>
		/// Writes the progress XML to the SQL log table, under the job's identifier.
		/// </summary>
		public override void LogProgress(string progress)
		{
			ProgressLoggingConfiguration.SqlLogConfiguration log = m_config.ProgressLoggingSettings.SqlLog;
			if (string.IsNullOrEmpty(log.TableName))
				return;

			// The file is opened and closed on each call, outside m_writeLock.
			string path = TablePath(log.TableName);
			string identifier = log.Identifier.ToString(CultureInfo.InvariantCulture);
			var values = new List<string> { identifier, progress };
			DbfFile table = File.Exists(path) ? DbfFile.Open(path) : DbfFile.Create(path, new List<KeyValuePair<string, int>> { new KeyValuePair<string, int>("IDENTIFIER", 10), new KeyValuePair<string, int>("PROGRESS", 254) });
			using (table)
			{
				List<string[]> rows = table.ReadAll();
				// Stored values are trimmed, so the identifier compares as plain text; the first
				// match is rewritten, otherwise a record is added, and Write keeps only the first
				// 254 bytes of the progress text.
				int row = rows.FindIndex(r => r[0] == identifier);
				if (row >= 0)
					table.Write(row, values);
				else
					table.Append(values);
			}
		}

		public override void Finish()
		{
			// Taking the lock keeps a SendData or LogRecord write from running while the streams
			// close.
			lock (m_writeLock)
			{
				m_output.Dispose();
				m_faults.Dispose();
			}
		}

		private string TablePath(string tableName)
		{
			string folder = m_settings.ConnectionString;
			string name = GetTableNameNoSchema(tableName) + ".dbf";
			string path = Path.Combine(folder, name);
			// The exact name is tried first; when it is missing, a case-insensitive match in the
			// folder is used, so asking for "Output.dbf" finds "OUTPUT.DBF". With no match the
			// combined path is returned, which Create then makes.
			if (!File.Exists(path) && Directory.Exists(folder))
			{
				foreach (string file in Directory.GetFiles(folder))
					if (string.Equals(Path.GetFileName(file), name, StringComparison.OrdinalIgnoreCase))
						return file;
			}
			return path;
		}

		/// <summary>
		/// The source rows, the unique reference first, then the source columns: the main table
		/// joined with the others as configured and filtered by the where conditions.
		/// </summary>
		private List<object[]> SourceRows()
		{
			// The main table is the first with no JoinToTableName.
			Table main = m_settings.SourceSettings.Tables.Find(t => t.JoinToTableName == null);
			var rows = new List<Dictionary<string, string>>();
			foreach (Dictionary<string, string> row in ReadTable(main))
				rows.Add(row);

			foreach (Table table in m_settings.SourceSettings.Tables)
			{
				if (table == main)
					continue;
				// Join conditions filter the joined table's rows before matching, so a row they
				// reject never joins.
				List<Dictionary<string, string>> joined = ReadTable(table).FindAll(r => table.JoinConditions.TrueForAll(c => Holds(r, table, c)));
				var matched = new HashSet<Dictionary<string, string>>();
				var result = new List<Dictionary<string, string>>();
				foreach (Dictionary<string, string> row in rows)
				{
					// The key comes from the row built so far, so a table can join to any table
					// joined before it in list order.
					string key = Value(row, table.JoinToTableName, table.JoinToTableColumn);
					bool any = false;
					foreach (Dictionary<string, string> other in joined)
					{
						// A null key matches nothing, and keys compare as exact trimmed text, so
						// "01" and "1" differ.
						if (key == null || key != Value(other, table.TableName, table.UniqueRefColumn))
							continue;
						// Each match gets its own copy of the row, so two matching rows give two
						// result rows.
						var combined = new Dictionary<string, string>(row, StringComparer.OrdinalIgnoreCase);
						foreach (var value in other)
							combined[value.Key] = value.Value;
						result.Add(combined);
						matched.Add(other);
						any = true;
					}
					// Join types compare exactly with "LEFT" and "RIGHT"; any other value drops
					// unmatched rows, as an inner join does.
					if (!any && table.JoinType == "LEFT")
						result.Add(row);
				}
				if (table.JoinType == "RIGHT")
					result.AddRange(joined.FindAll(r => !matched.Contains(r)));
				rows = result;
			}

			var source = new List<object[]>();
			foreach (Dictionary<string, string> row in rows)
			{
				bool selected = true;
				foreach (Table table in m_settings.SourceSettings.Tables)
					selected &= table.WhereConditions.TrueForAll(c => Holds(row, table, c));
				if (!selected)
					continue;
				object[] values = new object[m_settings.SourceSettings.Columns.Count + 1];
				// A row added by a RIGHT join has no main-table columns, so its reference is null;
				// missing source columns become "".
				values[0] = Value(row, main.TableName, main.UniqueRefColumn);
				for (int i = 0; i < m_settings.SourceSettings.Columns.Count; i++)
					values[i + 1] = Value(row, m_settings.SourceSettings.Columns[i].TableName, m_settings.SourceSettings.Columns[i].ColumnName) ?? "";
				source.Add(values);
			}
			return source;
		}

		// The rows of a table, keyed "table.column" by the table name without its schema.
		private List<Dictionary<string, string>> ReadTable(Table table)
		{
			var rows = new List<Dictionary<string, string>>();
			using (DbfFile file = DbfFile.Open(TablePath(table.TableName)))
			{
				// The prefix uses the same schema-free name as Value, so lookups match the keys
				// stored here.
				string prefix = GetTableNameNoSchema(table.TableName) + ".";
				foreach (string[] values in file.ReadAll())
				{
					var row = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					for (int i = 0; i < values.Length; i++)
						row[prefix + file.Names[i]] = values[i];
					rows.Add(row);
				}
			}
			return rows;
		}

		private string Value(Dictionary<string, string> row, string table, string column)
		{
			string value;
			return row.TryGetValue(GetTableNameNoSchema(table) + "." + column, out value) ? value : null;
		}

		private bool Holds(Dictionary<string, string> row, Table table, Table.Condition condition)
		{
			string value = Value(row, table.TableName, condition.name);
			bool equal;
			if (condition.isIntegerType)
			{
				long number;
				// condition.value is parsed on each call and throws if it is not an integer. A
				// missing or non-numeric row value counts as not equal, so a not-equal condition
				// then holds: "abc" against "<> 5" passes.
				equal = long.TryParse(value, out number) && number == long.Parse(condition.value);
			}
			else
				equal = value == condition.value;
			return equal == condition.isEqualTo;
		}

		/// <summary>
		/// A dBase table: the header, its field descriptors, then fixed-width records that start
		/// with the deletion flag. Character fields are read and written; other types are read as
		/// their text.
		/// </summary>
		private class DbfFile : IDisposable
		{
			/// <summary>
			/// Code page 1252 has one byte per character, so field widths in bytes equal widths in
			/// characters.
			/// </summary>
			private static readonly Encoding s_encoding = Encoding.GetEncoding(1252);
			private readonly FileStream m_stream;
			private int m_headerLength;
			private int m_recordLength;
			private int m_count;
			private readonly List<int> m_widths = new List<int>();
			public readonly List<string> Names = new List<string>();

			private DbfFile(FileStream stream)
			{
				m_stream = stream;
			}

			public static DbfFile Open(string path)
			{
				DbfFile file = new DbfFile(new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite));
				byte[] header = new byte[32];
				file.m_stream.Read(header, 0, 32);
				// Count, header length and record length are read in BitConverter's byte order,
				// the order WriteHeader writes them in.
				file.m_count = BitConverter.ToInt32(header, 4);
				file.m_headerLength = BitConverter.ToInt16(header, 8);
				file.m_recordLength = BitConverter.ToInt16(header, 10);
				byte[] field = new byte[32];
				// Descriptors are 32 bytes each and end at the 0x0D terminator; the first byte is
				// read alone to test for it.
				while (file.m_stream.Read(field, 0, 1) == 1 && field[0] != 0x0D)
				{
					file.m_stream.Read(field, 1, 31);
					file.Names.Add(Encoding.ASCII.GetString(field, 0, 11).TrimEnd('\0', ' '));
					// Only name and width are kept; the field type is ignored, so every field is
					// read as text.
					file.m_widths.Add(field[16]);
				}
				return file;
			}

			/// <summary>
			/// A new table of character fields; names are cut to the format's ten characters.
			/// </summary>
			public static DbfFile Create(string path, List<KeyValuePair<string, int>> columns)
			{
				DbfFile file = new DbfFile(new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite));
				// 32 header bytes, 32 per field and one terminator: two columns give 97. Records
				// start at 1 for the deletion flag, so the faults table's records are 1 + 254 + 1
				// = 256 bytes.
				file.m_headerLength = 32 + 32 * columns.Count + 1;
				file.m_recordLength = 1;
				byte[] fields = new byte[32 * columns.Count + 1];
				for (int i = 0; i < columns.Count; i++)
				{
					string name = columns[i].Key.Length > 10 ? columns[i].Key.Substring(0, 10) : columns[i].Key;
					// A name that repeats an earlier one ends in a digit instead of its last character.
					for (int n = 1; file.Names.Contains(name); n++)
						name = name.Substring(0, name.Length - 1) + n;
					// The rest of the name bytes stay zero, which Open trims.
					Encoding.ASCII.GetBytes(name, 0, name.Length, fields, 32 * i);
					fields[32 * i + 11] = (byte)'C';
					fields[32 * i + 16] = (byte)columns[i].Value;
					file.Names.Add(name);
					file.m_widths.Add(columns[i].Value);
					file.m_recordLength += columns[i].Value;
				}
				fields[fields.Length - 1] = 0x0D;
				// The header is written with a count of zero, then the descriptors, then the
				// end-of-file marker that the first Append overwrites.
				file.WriteHeader();
				file.m_stream.Write(fields, 0, fields.Length);
				file.m_stream.WriteByte(0x1A);
				file.m_stream.Flush();
				return file;
			}

			private void WriteHeader()
			{
				byte[] header = new byte[32];
				DateTime today = DateTime.Today;
				header[0] = 0x03;
				// dBase stores the year as years since 1900.
				header[1] = (byte)(today.Year - 1900);
				header[2] = (byte)today.Month;
				header[3] = (byte)today.Day;
				BitConverter.GetBytes(m_count).CopyTo(header, 4);
				BitConverter.GetBytes((short)m_headerLength).CopyTo(header, 8);
				BitConverter.GetBytes((short)m_recordLength).CopyTo(header, 10);
				// The stream is left just after the header, where Create writes the descriptors
				// next.
				m_stream.Seek(0, SeekOrigin.Begin);
				m_stream.Write(header, 0, 32);
			}

			public List<string[]> ReadAll()
			{
				var rows = new List<string[]>();
				// Deleted records are skipped, so list positions shift after one and no longer
				// equal record numbers.
				for (int i = 0; i < m_count; i++)
				{
					string[] row = Read(i);
					if (row != null)
						rows.Add(row);
				}
				return rows;
			}

			/// <summary>
			/// The record's field values, trimmed; null for a deleted record.
			/// </summary>
			public string[] Read(int row)
			{
				byte[] record = new byte[m_recordLength];
				// Long arithmetic keeps large offsets from overflowing: in the faults table record
				// 3 starts at 97 + 3 * 256 = 865.
				m_stream.Seek(m_headerLength + (long)row * m_recordLength, SeekOrigin.Begin);
				m_stream.Read(record, 0, m_recordLength);
				if (record[0] == (byte)'*')
					return null;
				string[] values = new string[m_widths.Count];
				int offset = 1;
				for (int i = 0; i < m_widths.Count; i++)
				{
					// Trimming drops padding and any leading or trailing spaces the value had.
					values[i] = s_encoding.GetString(record, offset, m_widths[i]).Trim();
					offset += m_widths[i];
				}
				return values;
			}

			public void Write(int row, List<string> values)
			{
				byte[] record = new byte[m_recordLength];
				// A space flag marks the record as not deleted.
				record[0] = (byte)' ';
				int offset = 1;
				for (int i = 0; i < m_widths.Count; i++)
				{
					byte[] value = s_encoding.GetBytes(i < values.Count ? values[i] : "");
					for (int b = 0; b < m_widths[i]; b++)
						record[offset + b] = b < value.Length ? value[b] : (byte)' ';
					offset += m_widths[i];
				}
				m_stream.Seek(m_headerLength + (long)row * m_recordLength, SeekOrigin.Begin);
				m_stream.Write(record, 0, record.Length);
				m_stream.Flush();
			}

			/// <summary>
			/// Adds a record and returns its number.
			/// </summary>
			public int Append(List<string> values)
			{
				int row = m_count;
				// Record m_count starts where the end-of-file marker was, so the write extends the
				// file.
				Write(row, values);
				m_stream.WriteByte(0x1A);
				m_count++;
				// The header is rewritten after each append so a reopened file sees the new count.
				WriteHeader();
				m_stream.Flush();
				return row;
			}

			public void Dispose()
			{
				m_stream.Dispose();
			}
		}
	}
}
