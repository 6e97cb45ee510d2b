/*
 * Holds the international engine's options and its cloud batch settings; WelleraAPI turns several
 * of them into engine options by calling ToString on them, and IsCloudMixedMode reads CloudMode.
 */
using System;
using System.Collections.Generic;

namespace addressing.APIConfiguration
{
	/// <summary>
	/// Settings of the international engine and of its cloud batch service.
	/// </summary>
	public class WelleraConfiguration : APIConfiguration
	{
		/// <summary>
		/// WelleraAPI passes the member name as text for the OutputCasing option, so renaming a
		/// member changes the value the engine receives.
		/// </summary>
		public enum OutputCasingType
		{
			Mixed,
			Upper,
			Lower
		}

		public bool EnabledForUK { get; set; }
		public bool EnabledForUS { get; set; }
		public OutputCasingType OutputCasing { get; set; }
		/// <summary>
		/// ConfidenceThreshold, MinimumMatchscore and MinimumPostcode start at 80 and reach the
		/// engine as their decimal text.
		/// </summary>
		public int ConfidenceThreshold { get; set; } = 80;
		public int MinimumMatchscore { get; set; } = 80;
		public int MinimumPostcode { get; set; } = 80;
		public int MinimumVerificationLevel { get; set; } = 4;
		public Dictionary<string, int> MinimumVerificationLevelPerCountry { get; set; } = new Dictionary<string, int>();
		public string FieldNameWeight { get; set; } = string.Empty;
		public bool IntelligentScoring { get; set; }
		public bool VerifyOrganization { get; set; }
		public string DefaultCountry { get; set; } = string.Empty;
		public bool SERP { get; set; }
		public bool CASS { get; set; }
		public bool AMAS { get; set; }
		public string CloudKey { get; set; } = string.Empty;
		public string CloudUsername { get; set; } = string.Empty;
		public string CloudPassword { get; set; } = string.Empty;
		public string CloudJobname { get; set; }
		public string CloudExpiration { get; set; }
		public string CloudInputFile { get; set; }
		public string CloudOutputFile { get; set; }
		public string CloudMode { get; set; } = "mixed";

		/// <summary>
		/// The comparison ignores case, so "Mixed" or "MIXED" count as mixed mode, while a null
		/// CloudMode gives false.
		/// </summary>
		public bool IsCloudMixedMode()
		{
			return string.Equals(CloudMode, "mixed", StringComparison.OrdinalIgnoreCase);
		}
	}
}
