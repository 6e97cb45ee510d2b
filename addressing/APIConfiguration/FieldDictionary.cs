using System;

namespace addressing.APIConfiguration
{
	/// <summary>
	/// The address elements the engines output, the names that map to them, and the names of
	/// the special output columns.
	/// </summary>
	public static class FieldDictionary
	{
		/// <summary>
		/// The declared order matters: Address1..Address12 are contiguous, and the US engine's
		/// full-address block lies from state through fatalErrors.
		/// </summary>
		public enum AddressField
		{
			Unknown,
			Address1,
			Address2,
			Address3,
			Address4,
			Address5,
			Address6,
			Address7,
			Address8,
			Address9,
			Address10,
			Address11,
			Address12,
			Organization,
			Department,
			SubBuilding,
			PostBox,
			Premise,
			BuildingName,
			Building,
			DependentThoroughfare,
			Thoroughfare,
			DoubleDependentLocality,
			DependentLocality,
			Town,
			Region,
			Postcode,
			DeliveryPointSuffix,
			StreetOnly,
			Barcode,
			AddressKey,
			Easting,
			Northing,
			CountryCode,
			Country,
			ISO3166_2,
			ISO3166_3,
			ISO3166_N,
			Latitude,
			Longitude,
			Score,
			FullName,
			Prefix,
			LastName,
			FirstNames,
			MiddleNames,
			Gender,
			DateOfBirth,
			OnEditedER,
			NameScore,
			NameFlags,
			MatchLevel,
			PostcodeUpdate,
			LeadingFlag,
			NonLeadingFlag,
			TrailingFlag,
			ExtentFlag,
			PremiseFlag,
			StreetFlag,
			LocalityFlag,
			PostcodeFlag,
			ErrorCode,
			PostcodePrimary,
			PostcodeSecondary,
			TIGER_InputZip,
			TIGER_Latitude,
			TIGER_Longitude,
			TIGER_Block,
			TIGER_CMSA,
			TIGER_LatFrom,
			TIGER_LatTo,
			TIGER_LongFrom,
			TIGER_LongTo,
			TIGER_Plus4,
			TIGER_PMSA,
			TIGER_Side,
			TIGER_Tract,
			TIGER_MatchLevel,
			TIGER_ProcessingMessage,
			state,
			fatalErrors
		}

		public const string AddressingEngineColumnName = "AddressingEngine";
		public const string ErrorCodeColumnName = "ErrorCode";
		public const string AddressScoreColumnName = "AddressScore";
		public const string PafFlagColumnName = "PafFlag";
		public const string PafDescColumnName = "PafDescription";
		public const string PafDescExtraColumnName = "PafDescriptionExtra";
		public const string UpdateLevelColumnName = "UpdateLevel";
		public const string NameScoreColumnName = "NameScore";
		public const string NameFlagsColumnName = "NameFlags";
		public const string ErrorMsgColumnName = "ErrorMessage";

		/// <summary>
		/// The element of a mapping name, in any case; Unknown for a name that is none.
		/// </summary>
		public static AddressField MapAddressField(string name)
		{
			AddressField field;
			if (!string.IsNullOrEmpty(name) && char.IsLetter(name[0]) && Enum.TryParse(name, true, out field))
				return field;
			return AddressField.Unknown;
		}
	}
}
