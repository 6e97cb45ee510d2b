/*
 * Holds the UK engine's switches as plain properties that other code reads; each one without an
 * initializer starts false, the rest start true, and ReferenceDatabase starts as "PAF".
 */
namespace addressing.APIConfiguration
{
	/// <summary>
	/// Settings of the UK engine; the defaults are the loader's.
	/// </summary>
	public class GBConfiguration : APIConfiguration
	{
		public bool CapitalisePostTown { get; set; }
		public bool KeepNonPAFData { get; set; }
		/// <summary>
		/// KeepNonPAFAbove, KeepNonPAFWithin and KeepNonPAFPNR start true even though
		/// KeepNonPAFData starts false.
		/// </summary>
		public bool KeepNonPAFAbove { get; set; } = true;
		public bool KeepNonPAFWithin { get; set; } = true;
		public bool KeepNonPAFPNR { get; set; } = true;
		public bool PreventCompanyUpdates { get; set; } = true;
		public bool ResubmitFailures { get; set; } = true;
		public bool AdvancedFuzzy { get; set; } = true;
		public bool RemovePostcodeFromInputAddress { get; set; } = true;
		public bool AKMatchTop { get; set; } = true;
		public bool OutputDefaultDPS { get; set; }
		public string ReferenceDatabase { get; set; } = "PAF";
		public bool AddressImprovement { get; set; }
	}
}
