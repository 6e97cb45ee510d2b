using System;
using System.Collections.Generic;
using addressing.DataAccess;

namespace addressing.Core
{
	/// <summary>
	/// The international engine.
	/// </summary>
	public class WelleraAPI : IAddressingAPI
	{
		private const string ISSUE = "WelleraAPI is added by \"addressing 6/8\".";

		public static string[] GeocodeFields = new string[0];

		public static IAddressingAPI Create(APIConfiguration.Configuration cfg)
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
