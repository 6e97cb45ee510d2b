using addressing.Scoring;

namespace addressing.APIConfiguration
{
	/// <summary>
	/// The settings every addressing engine has. An engine is enabled unless its enabledUK,
	/// enabledUS or enabledInt element says otherwise.
	/// </summary>
	public abstract class APIConfiguration
	{
		public enum ProcessTypes
		{
			AddressCorrection,
			NameCorrection,
			PostcodeCorrection,
			DPSOnly,
			LegacyDefault
		}

		public bool Enabled { get; set; } = true;

		public ProcessTypes ProcessType { get; set; }

		/// <summary>
		/// Shared by every processor thread.
		/// </summary>
		public Scorer ScoreValidator { get; set; }
	}
}
