using System.Text.RegularExpressions;

namespace addressing.Core
{
	/// <summary>
	/// Chooses the engine for an address by its country element, or, when that is empty, by the
	/// form of its postcode.
	/// </summary>
	public class APIChooser
	{
		private static readonly Regex s_ukPostcode = new Regex(@"^[A-Z]{1,2}[0-9][0-9A-Z]? ?[0-9][A-Z]{2}$", RegexOptions.IgnoreCase);
		private static readonly Regex s_usZip = new Regex(@"^[0-9]{5}(-?[0-9]{4})?$");

		/// <summary>
		/// country is the normalised country: Country.UK, Country.USA, Country.Canada, the
		/// upper-cased input otherwise, or "" when there is none (API.Unknown).
		/// </summary>
		public API DetermineAPI(Address address, out string country)
		{
			country = Normalise(address.GetInputElement("country").Trim().ToUpper());
			if (country == "")
			{
				string postcode = address.GetInputElement("postcode", "zip").Trim();
				if (s_ukPostcode.IsMatch(postcode))
					country = Country.UK;
				else if (s_usZip.IsMatch(postcode))
					country = Country.USA;
				else
					return API.Unknown;
			}
			return Country.ToAPI(country);
		}

		private static string Normalise(string country)
		{
			switch (country)
			{
				case "UK":
				case "GB":
				case "GBR":
				case "UNITED KINGDOM":
				case "GREAT BRITAIN":
				case "ENGLAND":
				case "SCOTLAND":
				case "WALES":
				case "NORTHERN IRELAND":
					return Country.UK;
				case "US":
				case "USA":
				case "UNITED STATES":
				case "UNITED STATES OF AMERICA":
					return Country.USA;
				case "CA":
				case "CAN":
				case "CANADA":
					return Country.Canada;
				default:
					return country;
			}
		}
	}
}
