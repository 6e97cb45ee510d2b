// Stand-in for System.Data.OleDb.OleDbCommand (see OleDbConnection.cs): only the members DataImport.cs calls.
namespace System.Data.OleDb
{
	/// <summary>
	/// CommandType and CommandTimeout are ignored here, unlike the real OleDbCommand.
	/// </summary>
	public class OleDbCommand : IDisposable
	{
		private readonly OleDbConnection m_connection;

		internal OleDbCommand(OleDbConnection connection)
		{
			m_connection = connection;
		}

		public string CommandText { get; set; }

		public CommandType CommandType { get; set; }

		public int CommandTimeout { get; set; }

		public OleDbDataReader ExecuteReader()
		{
			return m_connection.Select(CommandText);
		}

		public void Dispose()
		{
		}
	}
}
