using System;
using System.Data;
using addressing.APIConfiguration;
using addressing.Core;

namespace addressing.DataAccess
{
	/// <summary>
	/// The FoxPro DBF database.
	/// </summary>
	public class DatabaseDBF : Database
	{
		private const string ISSUE = "DatabaseDBF is added by \"addressing 4/8\".";

		public DatabaseDBF(Configuration cfg)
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
