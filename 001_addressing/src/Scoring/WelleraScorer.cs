using System;
using System.Collections.Generic;
using addressing.Core;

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
			: base(stats, API.International)
		{
			m_intelligentScoring = intelligentScoring;
			m_minimumVerificationLevel = minimumVerificationLevel;
			m_minimumVerificationLevelPerCountry = minimumVerificationLevelPerCountry;
		}

		protected override void Evaluate(Address address)
		{
			throw new NotImplementedException("International scoring is added by \"addressing 6/8\".");
		}
	}
}
