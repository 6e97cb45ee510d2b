using System;
using System.Data;
using addressing.APIConfiguration;
using addressing.Core;

namespace addressing.DataAccess
{
	/// <summary>
	/// The SQL Server database.
	/// </summary>
	public class DatabaseSQL : Database
	{
		private const string ISSUE = "DatabaseSQL is added by \"addressing 2/8\".";

		public DatabaseSQL(Configuration cfg, Statistics stats, Licence licence)
		{
			throw new NotImplementedException(ISSUE);
		}

		public override int GetTotalRecordCount() { throw new NotImplementedException(ISSUE); }
		public override IDataReader Start(bool appendTigerColumns) { throw new NotImplementedException(ISSUE); }
		public override void SendData(Address address, API api) { throw new NotImplementedException(ISSUE); }
		public override void LogRecord(string uniqueRef, int fatal, ref bool isFatalRecord) { throw new NotImplementedException(ISSUE); }
		public override void LogProgress(string progress) { throw new NotImplementedException(ISSUE); }
		public override void Finish() { throw new NotImplementedException(ISSUE); }
	}
}
