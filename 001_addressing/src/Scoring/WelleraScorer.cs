using System.Collections.Generic;

namespace addressing.Scoring
{
	/// <summary>
	/// Scores the international engine's results.
	/// </summary>
	public class WelleraScorer : Scorer
	{
		private readonly bool m_intelligentScoring;
		private readonly int m_minimumVerificationLevel;
		private readonly Dictionary<string, int> m_minimumVerificationLevelPerCountry;

		public WelleraScorer(Statistics stats, bool intelligentScoring, int minimumVerificationLevel, Dictionary<string, int> minimumVerificationLevelPerCountry)
			: base(stats)
		{
			m_intelligentScoring = intelligentScoring;
			m_minimumVerificationLevel = minimumVerificationLevel;
			m_minimumVerificationLevelPerCountry = minimumVerificationLevelPerCountry;
		}
	}
}
