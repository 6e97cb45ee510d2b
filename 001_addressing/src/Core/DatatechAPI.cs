using System;
using System.Collections.Generic;
using addressing.DataAccess;

namespace addressing.Core
{
	/// <summary>
	/// The US engine.
	/// </summary>
	public class DatatechAPI : IAddressingAPI
	{
		private const string ISSUE = "DatatechAPI is added by \"addressing 5/8\".";

		public DatatechAPI(APIConfiguration.Configuration cfg)
		{
			throw new NotImplementedException(ISSUE);
		}

		public List<string> ExceptionMessages { get; }
		public int ProcessedCount { get; }
		public bool ProcessAddress(Address address, string country, Database dbObject, bool isFatalRecord, bool geocodeOnly) { throw new NotImplementedException(ISSUE); }
		public void PostProcessAddress(Address address, Database dbObject) { throw new NotImplementedException(ISSUE); }
		public void Finish(Database dbObject) { throw new NotImplementedException(ISSUE); }
	}
}
