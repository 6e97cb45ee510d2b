// Stand-in for System.Data.SqlClient (SQL Server cannot run here): the SqlConnection and SqlCommand members that
// DatabaseSQL calls, working on an SQLite file through Mono.Data.Sqlite. The connection string's Initial Catalog
// (or Database) names the file; it is attached as "dbo" too, so [dbo].[Table] and [Table] are one table. Table hints
// (WITH (NOLOCK)) are dropped, and BULK INSERT of a tab-separated file is carried out row by row. Compiled as source
// into addressing.exe.
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
	public class SqlConnection : IDisposable
	{
		internal SqliteConnection m_connection;
		private readonly string m_file;

		public SqlConnection(string connectionString)
		{
			var builder = new DbConnectionStringBuilder();
			builder.ConnectionString = connectionString;
			object file;
			if (!builder.TryGetValue("Initial Catalog", out file) && !builder.TryGetValue("Database", out file))
				throw new ArgumentException("The connection string names no database.");
			m_file = file.ToString();
		}

		public void Open()
		{
			if (!File.Exists(m_file))
				throw new InvalidOperationException(string.Format("Cannot open database \"{0}\" requested by the login. The login failed.", m_file));
			m_connection = new SqliteConnection("Data Source=" + m_file + ";Default Timeout=30");
			m_connection.Open();
			using (var attach = m_connection.CreateCommand())
			{
				attach.CommandText = "PRAGMA busy_timeout = 30000; ATTACH DATABASE @file AS dbo";
				attach.Parameters.AddWithValue("@file", m_file);
				attach.ExecuteNonQuery();
			}
		}

		public void Close()
		{
			if (m_connection != null)
				m_connection.Close();
			m_connection = null;
		}

		public void Dispose()
		{
			Close();
		}
	}

	public class SqlParameterCollection
	{
		internal readonly List<KeyValuePair<string, object>> m_parameters = new List<KeyValuePair<string, object>>();

		public void AddWithValue(string parameterName, object value)
		{
			m_parameters.Add(new KeyValuePair<string, object>(parameterName, value));
		}
	}

	public class SqlCommand : IDisposable
	{
		private static readonly Regex s_tableHint = new Regex(@"\s+WITH\s*\(\s*(NOLOCK|READUNCOMMITTED|HOLDLOCK|TABLOCK|ROWLOCK|NOWAIT|READPAST)(\s*,\s*\w+)*\s*\)", RegexOptions.IgnoreCase);
		private static readonly Regex s_bulkInsert = new Regex(@"^\s*BULK\s+INSERT\s+(\S+)\s+FROM\s+'((?:[^']|'')*)'", RegexOptions.IgnoreCase);

		private readonly SqlConnection m_connection;
		private readonly SqlParameterCollection m_parameters = new SqlParameterCollection();

		public SqlCommand(string cmdText, SqlConnection connection)
		{
			CommandText = cmdText;
			m_connection = connection;
		}

		public string CommandText { get; set; }

		public int CommandTimeout { get; set; }

		public SqlParameterCollection Parameters
		{
			get { return m_parameters; }
		}

		public int ExecuteNonQuery()
		{
			Match bulk = s_bulkInsert.Match(CommandText);
			if (bulk.Success)
				return BulkInsert(bulk.Groups[1].Value, bulk.Groups[2].Value.Replace("''", "'"));
			using (SqliteCommand command = Create())
				return command.ExecuteNonQuery();
		}

		public object ExecuteScalar()
		{
			using (SqliteCommand command = Create())
				return command.ExecuteScalar();
		}

		// The rows are read at once, so no lock stays on the file while the caller reads them.
		public IDataReader ExecuteReader()
		{
			using (SqliteCommand command = Create())
			using (SqliteDataReader reader = command.ExecuteReader())
			{
				var table = new DataTable();
				table.Load(reader);
				return table.CreateDataReader();
			}
		}

		public void Dispose()
		{
		}

		private SqliteCommand Create()
		{
			if (m_connection.m_connection == null)
				throw new InvalidOperationException("The connection is not open.");
			SqliteCommand command = m_connection.m_connection.CreateCommand();
			command.CommandText = s_tableHint.Replace(CommandText, "");
			command.CommandTimeout = CommandTimeout;
			foreach (var parameter in m_parameters.m_parameters)
				command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
			return command;
		}

		// Each line of the file is a row, its tab-separated fields the table's columns in order. The transaction is
		// deferred: an immediate one would lock the file twice, as main and as dbo.
		private int BulkInsert(string table, string file)
		{
			int rows = 0;
			using (SqliteTransaction transaction = m_connection.m_connection.BeginTransaction(IsolationLevel.ReadCommitted))
			{
				foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
				{
					if (line.Length == 0)
						continue;
					string[] fields = line.Split('\t');
					using (SqliteCommand insert = m_connection.m_connection.CreateCommand())
					{
						var names = new StringBuilder();
						for (int i = 0; i < fields.Length; i++)
						{
							names.Append(i == 0 ? "@f0" : ", @f" + i);
							insert.Parameters.AddWithValue("@f" + i, fields[i]);
						}
						insert.CommandText = string.Format("INSERT INTO {0} VALUES ({1})", table, names);
						insert.Transaction = transaction;
						rows += insert.ExecuteNonQuery();
					}
				}
				transaction.Commit();
			}
			return rows;
		}
	}
}
