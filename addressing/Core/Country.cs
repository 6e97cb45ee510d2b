/*
 * Holds country code strings and maps a country code to the addressing API that handles it.
 */
using static addressing.APIConfiguration.FieldDictionary;
using addressing.APIConfiguration.Validation;


namespace addressing.Core
{
	public static class Country
	{
		public const string UK = "UK";
		public const string USA = "USA";
		public const string Canada = "CANADA";

		/// <summary>
		/// A null country matches no case and so also returns API.International.
		/// </summary>
		public static API ToAPI(string country)
		{
			// Exact, case-sensitive match; anything else, including Canada, goes to International.
			switch (country)
			{
				case UK:
					return API.UK;
                case USA:
                    return API.US;
			}
			return API.International;
		}
	}
}
