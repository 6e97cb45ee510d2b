using System.Collections.Generic;
using addressing.DataAccess;

namespace addressing.Core
{
	/// <summary>
	/// An addressing engine, as a processor thread uses it. The database may be null.
	/// </summary>
	public interface IAddressingAPI
	{
		bool ProcessAddress(Address address, string country, Database dbObject, bool isFatalRecord, bool geocodeOnly);

		void PostProcessAddress(Address address, Database dbObject);

		void Finish(Database dbObject);

		List<string> ExceptionMessages { get; }

		int ProcessedCount { get; }
	}
}
