/*
 * Maps the UK, US and International API values to short code strings and throws ArgumentException
 * for any other value, such as Unknown.
 */
using System;
using addressing.APIConfiguration.Validation;
using static addressing.APIConfiguration.FieldDictionary;
using addressing.DataAccess;

namespace addressing.Core
{
	public static class APIConverter
	{
		public static string APIToString(API api)
		{
			switch (api)
			{
				case API.UK:
					return "UK";
				case API.US:
					return "US";
				case API.International:
					return "INT";
				default:
					throw new ArgumentException("Invalid API value: " + api);
			}
		}
	}
}
