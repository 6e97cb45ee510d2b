using System;
using addressing.APIConfiguration;
using addressing.Core;
using addressing.DataAccess;

namespace addressing
{
	/// <summary>
	/// Sends the international records to the cloud batch service.
	/// </summary>
	public class WelleraBatchProcessor
	{
		private const string ISSUE = "WelleraBatchProcessor is added by \"addressing 7/8\".";

		public WelleraBatchProcessor(Configuration cfg, Statistics stats, Licence licence)
		{
			throw new NotImplementedException(ISSUE);
		}

		public WelleraBatchProcessor(Configuration cfg, Statistics stats, Licence licence, Database db)
		{
			throw new NotImplementedException(ISSUE);
		}

		public bool Run() { throw new NotImplementedException(ISSUE); }
		public void AddAddressToInputFile(Address address, string country) { throw new NotImplementedException(ISSUE); }
	}
}
