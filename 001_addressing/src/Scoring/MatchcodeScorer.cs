namespace addressing.Scoring
{
	/// <summary>
	/// Scores the UK engine's results.
	/// </summary>
	public class MatchcodeScorer : Scorer
	{
		private readonly int m_addressThreshold;
		private readonly int m_postcodeThreshold;
		private readonly APIConfiguration.APIConfiguration.ProcessTypes m_processType;
		private readonly int m_nameThreshold;
		private readonly string m_addressLevel;
		private readonly string m_postcodeLevel;

		public MatchcodeScorer(Statistics stats, int addressThreshold, int postcodeThreshold, APIConfiguration.APIConfiguration.ProcessTypes processType, int nameThreshold, string addressLevel, string postcodeLevel)
			: base(stats)
		{
			m_addressThreshold = addressThreshold;
			m_postcodeThreshold = postcodeThreshold;
			m_processType = processType;
			m_nameThreshold = nameThreshold;
			m_addressLevel = addressLevel;
			m_postcodeLevel = postcodeLevel;
		}
	}
}
