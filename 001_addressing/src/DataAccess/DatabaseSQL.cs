using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using addressing.APIConfiguration;
using addressing.Core;
using addressing.Scoring;

namespace addressing.DataAccess
{
	/// <summary>
	/// The SQL Server database: reads the source records from the configured tables and writes
	/// the output rows through the bulk import file. SendData and LogRecord are called from
	/// several processor threads at once.
	/// </summary>
	public class DatabaseSQL : Database
	{
		private const int BLOCK_SIZE = 1000;

		private readonly Configuration m_config;
		private readonly DatabaseConfiguration m_settings;
		private readonly object m_writeLock = new object();
		private SqlConnection m_writeConnection;
		private StreamWriter m_bulkWriter;
		private int m_bufferedRows;
		private readonly List<string> m_finishedRefs = new List<string>();
		private bool m_appendTigerColumns;

		/// <summary>
		/// ProgressLog builds one with null statistics and licence, and only logs progress.
		/// </summary>
		public DatabaseSQL(Configuration cfg, Statistics stats, Licence licence)
		{
			m_config = cfg;
			m_settings = cfg.DatabaseSettings;
		}

		private Table MainTable
		{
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
				command.CommandText = "SELECT COUNT(*)" + SourceFrom(command);
				command.CommandTimeout = 0;
				return Convert.ToInt32(command.ExecuteScalar());
			}
		}

		public override IDataReader Start(bool appendTigerColumns)
		{
			m_appendTigerColumns = appendTigerColumns;
			m_writeConnection = Open();

			string progress = GetFormattedTableName(m_settings.OutputSettings.ProgressTableName);
			string faults = GetFormattedTableName(m_settings.OutputSettings.FaultsTableName);
			if (!m_config.IsRespawn || !TableExists(OutputTable))
			{
				Execute(string.Format("DROP TABLE IF EXISTS {0}", OutputTable));
				Execute(string.Format("CREATE TABLE {0} ({1})", OutputTable, OutputColumnDefinitions()));
			}
			if (!m_config.IsRespawn || !TableExists(progress))
			{
				Execute(string.Format("DROP TABLE IF EXISTS {0}", progress));
				Execute(string.Format("CREATE TABLE {0} ([UniqueRef] NVARCHAR(255) NOT NULL, [Status] INT NOT NULL)", progress));
			}
			if (!m_config.IsRespawn || !TableExists(faults))
			{
				Execute(string.Format("DROP TABLE IF EXISTS {0}", faults));
				Execute(string.Format("CREATE TABLE {0} ([UniqueRef] NVARCHAR(255) NOT NULL)", faults));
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
						m_settings.SourceSettings.Tables.Exists(t => t.WhereConditions.Count > 0) ? "AND" : "WHERE", uniqueRef, progress);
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
			List<string> values = RowValues(address, api);
			lock (m_writeLock)
			{
				for (int i = 0; i < values.Count; i++)
				{
					if (i > 0)
						m_bulkWriter.Write('\t');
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
			string progress = GetFormattedTableName(m_settings.OutputSettings.ProgressTableName);
			lock (m_writeLock)
			{
				if (fatal == 1)
				{
					object state;
					using (SqlCommand command = new SqlCommand(string.Format("SELECT [Status] FROM {0} WHERE [UniqueRef] = @ref", progress), m_writeConnection))
					{
						command.Parameters.AddWithValue("@ref", uniqueRef);
						state = command.ExecuteScalar();
					}
					isFatalRecord = state != null && Convert.ToInt32(state) == 1;
					if (isFatalRecord)
						Execute(string.Format("INSERT INTO {0} ([UniqueRef]) VALUES (@ref)", GetFormattedTableName(m_settings.OutputSettings.FaultsTableName)), uniqueRef);
					else if (state != null)
						Execute(string.Format("UPDATE {0} SET [Status] = 1 WHERE [UniqueRef] = @ref", progress), uniqueRef);
					else
						Execute(string.Format("INSERT INTO {0} ([UniqueRef], [Status]) VALUES (@ref, 1)", progress), uniqueRef);
				}
				else
				{
					Execute(string.Format("UPDATE {0} SET [Status] = 2 WHERE [UniqueRef] = @ref", progress), uniqueRef);
					m_finishedRefs.Add(uniqueRef);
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
			m_bulkWriter.Flush();
			if (m_bufferedRows > 0)
			{
				Execute(string.Format("BULK INSERT {0} FROM '{1}' WITH (FIELDTERMINATOR = '\\t', ROWTERMINATOR = '0x0a', CODEPAGE = '65001')",
					OutputTable, m_settings.BulkImportFilePath.Replace("'", "''")));
				m_bulkWriter.BaseStream.SetLength(0);
				m_bufferedRows = 0;
			}
			string progress = GetFormattedTableName(m_settings.OutputSettings.ProgressTableName);
			foreach (string uniqueRef in m_finishedRefs)
				Execute(string.Format("UPDATE {0} SET [Status] = 0 WHERE [UniqueRef] = @ref", progress), uniqueRef);
			m_finishedRefs.Clear();
			m_firstBlockProcessed = true;
		}

		/// <summary>
		/// The output row: the unique reference, the output columns, then the TIGER and mailing
		/// format columns when they are output.
		/// </summary>
		private List<string> RowValues(Address address, API api)
		{
			List<string> values = new List<string>();
			values.Add(address.UniqueRef);
			Scorer.PassingLevels level = address.ScoreInfo.PassingLevel;
			foreach (OutputColumn column in m_settings.OutputSettings.OutputColumns)
			{
				if (column.ColumnName == FieldDictionary.AddressingEngineColumnName)
					values.Add(APIConverter.APIToString(api));
				else if (column.ColumnName == FieldDictionary.ErrorCodeColumnName)
					values.Add(address.GetOutputElement(FieldDictionary.AddressField.ErrorCode));
				else if (column.ColumnName == FieldDictionary.AddressScoreColumnName)
					values.Add(address.GetOutputElement(FieldDictionary.AddressField.Score));
				else if (column.ColumnName == FieldDictionary.PafFlagColumnName)
					values.Add(level == Scorer.PassingLevels.Address || level == Scorer.PassingLevels.Individual ? "Y" : "N");
				else if (column.ColumnName == FieldDictionary.PafDescColumnName)
					values.Add(level.ToString());
				else if (column.ColumnName == FieldDictionary.PafDescExtraColumnName)
					values.Add(address.ScoreInfo.VerifiedLevel.ToString());
				else if (column.ColumnName == FieldDictionary.UpdateLevelColumnName)
					values.Add(address.ScoreInfo.ScoreLevel.ToString());
				else if (column.ColumnName == FieldDictionary.NameScoreColumnName)
					values.Add(address.GetOutputElement(FieldDictionary.AddressField.NameScore));
				else if (column.ColumnName == FieldDictionary.NameFlagsColumnName)
					values.Add(address.GetOutputElement(FieldDictionary.AddressField.NameFlags));
				else if (level == Scorer.PassingLevels.Address || level == Scorer.PassingLevels.Individual)
					values.Add(GetAllCorrectedMappings(address, column));
				else if (level == Scorer.PassingLevels.Postcode)
					// Only the postcode and what follows it are corrected; the address lines keep
					// their source values.
					values.Add(GetCorrectedMappingsExclude(address, column, FieldDictionary.AddressField.Address1, FieldDictionary.AddressField.Postcode));
				else
					values.Add(address.GetInputElement(column.SourceMapping.ToLower()));
			}

			if (m_appendTigerColumns)
			{
				foreach (var tiger in m_config.DatatechSettings.TigerData.TigerDataColumns)
				{
					if (!tiger.Value.Enabled)
						continue;
					string value = address.OutputTigerData ? address.GetOutputElement("TIGER_" + tiger.Key) : "";
					values.Add(Truncate(value, tiger.Value.ColumnWidth));
				}
			}

			if (m_settings.OutputSettings.UseMailFormat)
			{
				DatabaseConfiguration.MailFormatColumns mail = m_settings.OutputSettings.MailFormatOutputColumns;
				List<string> lines = MailingLines(address, level == Scorer.PassingLevels.Address || level == Scorer.PassingLevels.Individual);
				DatabaseConfiguration.MailFormatColumn[] columns = { mail.Address1Column, mail.Address2Column, mail.Address3Column, mail.Address4Column, mail.Address5Column };
				for (int i = 0; i < columns.Length; i++)
					values.Add(Truncate(i < lines.Count ? lines[i] : "", columns[i].MaxColumnWidth));
				string postcode = level == Scorer.PassingLevels.None ? address.GetInputElement("postcode", "zip") : address.GetOutputElement(FieldDictionary.AddressField.Postcode);
				values.Add(Truncate(postcode, mail.PostcodeColumn.MaxColumnWidth));
			}
			return values;
		}

		/// <summary>
		/// The non-empty address lines, corrected or from the source, with the town and county.
		/// </summary>
		private static List<string> MailingLines(Address address, bool corrected)
		{
			List<string> lines = new List<string>();
			if (corrected)
			{
				for (FieldDictionary.AddressField field = FieldDictionary.AddressField.Address1; field <= FieldDictionary.AddressField.Address12; field++)
					lines.Add(address.GetOutputElement(field));
			}
			else
			{
				foreach (string name in new[] { "organisation", "address1", "address2", "address3", "address4", "address5", "address6", "address7", "address8", "town", "county" })
					lines.Add(address.GetInputElement(name));
			}
			lines.RemoveAll(string.IsNullOrEmpty);
			return lines;
		}

		private static string Truncate(string value, int width)
		{
			return width > 0 && value.Length > width ? value.Substring(0, width) : value;
		}

		private string OutputColumnDefinitions()
		{
			StringBuilder columns = new StringBuilder();
			columns.AppendFormat("[{0}] NVARCHAR(255)", MainTable.UniqueRefColumn);
			foreach (OutputColumn column in m_settings.OutputSettings.OutputColumns)
				columns.AppendFormat(", [{0}] NVARCHAR(4000)", column.ColumnName);
			if (m_appendTigerColumns)
			{
				foreach (var tiger in m_config.DatatechSettings.TigerData.TigerDataColumns)
					if (tiger.Value.Enabled)
						columns.AppendFormat(", [TIGER_{0}] NVARCHAR({1})", tiger.Key, tiger.Value.ColumnWidth);
			}
			if (m_settings.OutputSettings.UseMailFormat)
			{
				DatabaseConfiguration.MailFormatColumns mail = m_settings.OutputSettings.MailFormatOutputColumns;
				foreach (DatabaseConfiguration.MailFormatColumn column in new[] { mail.Address1Column, mail.Address2Column, mail.Address3Column, mail.Address4Column, mail.Address5Column, mail.PostcodeColumn })
					columns.AppendFormat(", [{0}] NVARCHAR({1})", column.ColumnName, column.MaxColumnWidth);
			}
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
				sql.AppendFormat(" ON {0}.[{1}] = {2}.[{3}]", name, table.UniqueRefColumn, GetFormattedTableName(table.JoinToTableName), table.JoinToTableColumn);
				foreach (Table.Condition condition in table.JoinConditions)
					sql.Append(" AND ").Append(Condition(command, name, condition, ref parameters));
			}

			bool first = true;
			foreach (Table table in m_settings.SourceSettings.Tables)
			{
				foreach (Table.Condition condition in table.WhereConditions)
				{
					sql.Append(first ? " WHERE " : " AND ").Append(Condition(command, GetFormattedTableName(table.TableName), condition, ref parameters));
					first = false;
				}
			}
			return sql.ToString();
		}

		private static string Condition(SqlCommand command, string table, Table.Condition condition, ref int parameters)
		{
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
				command.CommandTimeout = 0;
				command.ExecuteNonQuery();
			}
		}
	}
}
