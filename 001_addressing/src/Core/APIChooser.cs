using System;

namespace addressing.Core
{
	/// <summary>
	/// Chooses the engine for an address by its country.
	/// </summary>
	public class APIChooser
	{
		public API DetermineAPI(Address address, out string country)
		{
			throw new NotImplementedException("APIChooser is added by \"addressing 3/8\".");
		}
	}
}
