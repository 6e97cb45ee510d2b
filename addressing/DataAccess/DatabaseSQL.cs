/*
 * Reads the source records from SQL Server and loads the output through a tab-separated file that
 * BULK INSERT reads in blocks. Start creates the output, progress and faults tables unless a
 * respawn finds them, opens the bulk file and the write connection, and returns a reader over the
 * joined, filtered source ordered by unique reference. SendData appends a line to the file;
 * LogRecord keeps each record's state and calls LoadBlock for the first sent record and then when
 * BLOCK_SIZE lines are buffered. LoadBlock bulk-inserts, empties the file and marks the sent
 * records done; Finish loads the last block, deletes the file and closes the connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using addressing.APIConfiguration;
using addressing.Core;

namespace addressing.DataAccess
{
	/// <summary>
	/// The SQL Server database: reads the source records from the configured tables and writes
	/// the output rows through the bulk import file. SendData and LogRecord are called from
	/// several processor threads at once.
	/// </summary>
	public class DatabaseSQL : Database
	{
		/// <summary>
		/// Lines buffered before LogRecord loads a block.
		/// </summary>
		private const int BLOCK_SIZE = 1000;

		private readonly Configuration m_config;
		private readonly DatabaseConfiguration m_settings;
		private readonly string m_progressTable;
		private readonly string m_faultsTable;
		private readonly object m_writeLock = new object();
		/// <summary>
		/// The one connection for every write and LogRecord query, used under m_writeLock once
		/// Start returns.
		/// </summary>
		private SqlConnection m_writeConnection;
		private StreamWriter m_bulkWriter;
		/// <summary>
		/// Lines in the bulk file not yet loaded.
		/// </summary>
		private int m_bufferedRows;
		/// <summary>
		/// References sent since the last load; their state turns to 0 only once their rows are
		/// loaded, so done means loaded.
		/// </summary>
		private readonly List<string> m_finishedRefs = new List<string>();
		private bool m_appendTigerColumns;

		/// <summary>
		/// ProgressLog builds one with null statistics and licence, and only logs progress.
		/// </summary>
		public DatabaseSQL(Configuration cfg, Statistics stats, Licence licence)
		{
			m_config = cfg;
			m_settings = cfg.DatabaseSettings;
			// Table names are formatted once, since the lock-held writes use them on every record.
			m_progressTable = GetFormattedTableName(m_settings.OutputSettings.ProgressTableName);
			m_faultsTable = GetFormattedTableName(m_settings.OutputSettings.FaultsTableName);
		}

		private Table MainTable
		{
			// The main table is the first with no JoinToTableName.
			get { return m_settings.SourceSettings.Tables.Find(t => t.JoinToTableName == null); }
		}

		private string OutputTable
		{
			get { return GetFormattedTableName(m_settings.OutputSettings.OutputTableName); }
		}

		public override int GetTotalRecordCount()
		{
			using (SqlConnection connection = Open())
			using (SqlCommand command = new SqlCommand("", connection))
			{
				// SourceFrom adds its parameters to this command. The respawn filter is not
				// applied, so finished records are counted too.
				command.CommandText = "SELECT COUNT(*)" + SourceFrom(command);
				command.CommandTimeout = 0;
				return Convert.ToInt32(command.ExecuteScalar());
			}
		}

		public override IDataReader Start(bool appendTigerColumns)
		{
			m_appendTigerColumns = appendTigerColumns;
			m_writeConnection = Open();

			// A fresh run drops and recreates each table; a respawn keeps each one that exists.
			if (!m_config.IsRespawn || !TableExists(OutputTable))
			{
				Execute(string.Format("DROP TABLE IF EXISTS {0}", OutputTable));
				Execute(string.Format("CREATE TABLE {0} ({1})", OutputTable, OutputColumnDefinitions()));
			}
			if (!m_config.IsRespawn || !TableExists(m_progressTable))
			{
				Execute(string.Format("DROP TABLE IF EXISTS {0}", m_progressTable));
				Execute(string.Format("CREATE TABLE {0} ([UniqueRef] NVARCHAR(255) NOT NULL, [Status] INT NOT NULL)", m_progressTable));
			}
			if (!m_config.IsRespawn || !TableExists(m_faultsTable))
			{
				Execute(string.Format("DROP TABLE IF EXISTS {0}", m_faultsTable));
				Execute(string.Format("CREATE TABLE {0} ([UniqueRef] NVARCHAR(255) NOT NULL)", m_faultsTable));
			}

			// The server reads the file while it is open here.
			m_bulkWriter = new StreamWriter(new FileStream(m_settings.BulkImportFilePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite), new UTF8Encoding(false));

			Table main = MainTable;
			string uniqueRef = string.Format("{0}.[{1}]", GetFormattedTableName(main.TableName), main.UniqueRefColumn);
			SqlConnection readConnection = Open();
			using (SqlCommand command = new SqlCommand("", readConnection))
			{
				StringBuilder sql = new StringBuilder("SELECT ").Append(uniqueRef);
				foreach (SourceColumn column in m_settings.SourceSettings.Columns)
					sql.AppendFormat(", {0}.[{1}]", GetFormattedTableName(column.TableName), column.ColumnName);
				sql.Append(SourceFrom(command));
				// A resumed run leaves out the records that an earlier run finished.
				if (m_config.IsRespawn)
					sql.AppendFormat(" {0} {1} NOT IN (SELECT [UniqueRef] FROM {2} WHERE [Status] = 0)",
						m_settings.SourceSettings.Tables.Exists(t => t.WhereConditions.Count > 0) ? "AND" : "WHERE", uniqueRef, m_progressTable);
				sql.AppendFormat(" ORDER BY {0}", uniqueRef);
				command.CommandText = sql.ToString();
				command.CommandTimeout = 0;
				IDataReader reader = command.ExecuteReader();
				readConnection.Close();
				return reader;
			}
		}

		public override void SendData(Address address, API api)
		{
			// The row is built outside the lock so formatting runs in parallel.
			List<string> values = GetOutputRow(m_config, address, api, m_appendTigerColumns);
			lock (m_writeLock)
			{
				for (int i = 0; i < values.Count; i++)
				{
					if (i > 0)
						m_bulkWriter.Write('\t');
					// Tabs and line breaks are the field and row terminators, so they become
					// spaces: "Flat 1\nHigh St" is written as "Flat 1 High St".
					m_bulkWriter.Write(values[i].Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' '));
				}
				m_bulkWriter.Write('\n');
				m_bufferedRows++;
			}
		}

		/// <summary>
		/// The progress table holds a record's state: 1 begun, 2 sent, 0 done (its row loaded, in
		/// blocks; the first block is the first record). fatal 1: the record is begun, and
		/// isFatalRecord tells whether an earlier run began it and died on it (the record then goes
		/// to the faults table). fatal 0: the record is sent.
		/// </summary>
		public override void LogRecord(string uniqueRef, int fatal, ref bool isFatalRecord)
		{
			lock (m_writeLock)
			{
				if (fatal == 1)
				{
					object state;
					using (SqlCommand command = new SqlCommand(string.Format("SELECT [Status] FROM {0} WHERE [UniqueRef] = @ref", m_progressTable), m_writeConnection))
					{
						command.Parameters.AddWithValue("@ref", uniqueRef);
						state = command.ExecuteScalar();
					}
					// No row means a first sight and inserts state 1; state 0 or 2 is set back to
					// 1; state 1 adds a faults row and leaves the progress row at 1.
					isFatalRecord = state != null && Convert.ToInt32(state) == 1;
					if (isFatalRecord)
						Execute(string.Format("INSERT INTO {0} ([UniqueRef]) VALUES (@ref)", m_faultsTable), uniqueRef);
					else if (state != null)
						Execute(string.Format("UPDATE {0} SET [Status] = 1 WHERE [UniqueRef] = @ref", m_progressTable), uniqueRef);
					else
						Execute(string.Format("INSERT INTO {0} ([UniqueRef], [Status]) VALUES (@ref, 1)", m_progressTable), uniqueRef);
				}
				else
				{
					Execute(string.Format("UPDATE {0} SET [Status] = 2 WHERE [UniqueRef] = @ref", m_progressTable), uniqueRef);
					m_finishedRefs.Add(uniqueRef);
					// m_bufferedRows counts lines written by SendData, not references.
					if (!m_firstBlockProcessed || m_bufferedRows >= BLOCK_SIZE)
						LoadBlock();
				}
			}
		}

		/// <summary>
		/// Writes the progress XML to the SQL log table, under the job's identifier.
		/// </summary>
		public override void LogProgress(string progress)
		{
			ProgressLoggingConfiguration.SqlLogConfiguration log = m_config.ProgressLoggingSettings.SqlLog;
			if (string.IsNullOrEmpty(log.TableName))
				return;

			string table = GetFormattedTableName(log.TableName);
			using (SqlConnection connection = Open())
			{
				if (!TableExists(connection, table))
					Execute(connection, string.Format("CREATE TABLE {0} ([Identifier] INT NOT NULL, [Progress] NVARCHAR(4000))", table));
				using (SqlCommand command = new SqlCommand(string.Format("UPDATE {0} SET [Progress] = @progress WHERE [Identifier] = @id", table), connection))
				{
					command.Parameters.AddWithValue("@progress", progress);
					command.Parameters.AddWithValue("@id", log.Identifier);
					if (command.ExecuteNonQuery() == 0)
					{
						command.CommandText = string.Format("INSERT INTO {0} ([Identifier], [Progress]) VALUES (@id, @progress)", table);
						command.ExecuteNonQuery();
					}
				}
			}
		}

		public override void Finish()
		{
			lock (m_writeLock)
			{
				LoadBlock();
				m_bulkWriter.Close();
				File.Delete(m_settings.BulkImportFilePath);
				m_writeConnection.Close();
			}
		}

		/// <summary>
		/// Loads the buffered rows with BULK INSERT, then marks their records done.
		/// </summary>
		private void LoadBlock()
		{
			// Flushing first lets the server read every buffered line.
			m_bulkWriter.Flush();
			if (m_bufferedRows > 0)
			{
				// Quotes in the path are doubled for the literal; tab and line-feed terminators
				// match SendData. The path must be one the server can read.
				Execute(string.Format("BULK INSERT {0} FROM '{1}' WITH (FIELDTERMINATOR = '\\t', ROWTERMINATOR = '0x0a', CODEPAGE = '65001')",
					OutputTable, m_settings.BulkImportFilePath.Replace("'", "''")));
				// Emptying the file keeps the next load from inserting these rows again.
				m_bulkWriter.BaseStream.SetLength(0);
				m_bufferedRows = 0;
			}
			// If the load throws, these references stay at 2 and a respawn processes them again.
			foreach (string uniqueRef in m_finishedRefs)
				Execute(string.Format("UPDATE {0} SET [Status] = 0 WHERE [UniqueRef] = @ref", m_progressTable), uniqueRef);
			m_finishedRefs.Clear();
			m_firstBlockProcessed = true;
		}

		private string OutputColumnDefinitions()
		{
			StringBuilder columns = new StringBuilder();
			foreach (KeyValuePair<string, int> column in GetOutputColumns(m_config, m_appendTigerColumns))
				columns.AppendFormat("{0}[{1}] NVARCHAR({2})", columns.Length == 0 ? "" : ", ", column.Key, column.Value);
			return columns.ToString();
		}

		/// <summary>
		/// " FROM main JOIN joined ON ... WHERE ...", with the condition values as parameters of
		/// the command.
		/// </summary>
		private string SourceFrom(SqlCommand command)
		{
			Table main = MainTable;
			int parameters = 0;
			StringBuilder sql = new StringBuilder(" FROM ");
			sql.Append(GetFormattedTableName(main.TableName));
			if (main.TableHints != null)
				sql.Append(' ').Append(main.TableHints);

			foreach (Table table in m_settings.SourceSettings.Tables)
			{
				if (table == main)
					continue;
				string name = GetFormattedTableName(table.TableName);
				sql.AppendFormat(" {0} JOIN {1}", table.JoinType, name);
				if (table.TableHints != null)
					sql.Append(' ').Append(table.TableHints);
				// Join conditions go into ON, so for a LEFT join they filter the joined rows
				// instead of dropping main rows.
				sql.AppendFormat(" ON {0}.[{1}] = {2}.[{3}]", name, table.UniqueRefColumn, GetFormattedTableName(table.JoinToTableName), table.JoinToTableColumn);
				foreach (Table.Condition condition in table.JoinConditions)
					sql.Append(" AND ").Append(Condition(command, name, condition, ref parameters));
			}

			bool first = true;
			foreach (Table table in m_settings.SourceSettings.Tables)
			{
				foreach (Table.Condition condition in table.WhereConditions)
				{
					// Every table's where conditions are joined with AND; the first gets WHERE.
					sql.Append(first ? " WHERE " : " AND ").Append(Condition(command, GetFormattedTableName(table.TableName), condition, ref parameters));
					first = false;
				}
			}
			return sql.ToString();
		}

		private static string Condition(SqlCommand command, string table, Table.Condition condition, ref int parameters)
		{
			// One counter runs through join and where conditions, so @p0, @p1… are unique in the
			// command. An integer condition whose value does not parse throws.
			string parameter = "@p" + parameters++;
			command.Parameters.AddWithValue(parameter, condition.isIntegerType ? (object)long.Parse(condition.value) : condition.value);
			return string.Format("{0}.[{1}] {2} {3}", table, condition.name, condition.isEqualTo ? "=" : "<>", parameter);
		}

		private SqlConnection Open()
		{
			SqlConnection connection = new SqlConnection(m_settings.ConnectionString);
			connection.Open();
			return connection;
		}

		private bool TableExists(string table)
		{
			return TableExists(m_writeConnection, table);
		}

		private static bool TableExists(SqlConnection connection, string table)
		{
			try
			{
				// WHERE 1 = 0 returns no rows; any exception, a failed connection included, counts
				// as a missing table.
				using (SqlCommand command = new SqlCommand(string.Format("SELECT COUNT(*) FROM {0} WHERE 1 = 0", table), connection))
					command.ExecuteScalar();
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		private void Execute(string sql, string uniqueRef = null)
		{
			Execute(m_writeConnection, sql, uniqueRef);
		}

		private static void Execute(SqlConnection connection, string sql, string uniqueRef = null)
		{
			using (SqlCommand command = new SqlCommand(sql, connection))
			{
				if (uniqueRef != null)
					command.Parameters.AddWithValue("@ref", uniqueRef);
				// A timeout of 0 lets the command run without a time limit, as long bulk loads and
				// updates may need.
				command.CommandTimeout = 0;
				command.ExecuteNonQuery();
			}
		}
	}
}
