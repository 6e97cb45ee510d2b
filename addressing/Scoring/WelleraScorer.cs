using System.Collections.Generic;
using addressing.Core;
using static addressing.APIConfiguration.FieldDictionary;

namespace addressing.Scoring
{
	/// <summary>
	/// Scores the international engine's results from the verification level of the accuracy code
	/// ("V4-100": 5 delivery point, 4 premise, 3 thoroughfare, 2 locality, 1 administrative area):
	/// an address passes when its level reaches its country's minimum (by ISO3 code) or the general
	/// one. With intelligent scoring, a locality match with a verified postal code passes at
	/// postcode level.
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
			string code = address.GetOutputElement(AddressField.ErrorCode);
			int level = 0;
			if (code.Length > 1 && code[0] == 'V')
				int.TryParse(code.Substring(1, 1), out level);

			int minimum;
			if (!m_minimumVerificationLevelPerCountry.TryGetValue(address.GetOutputElement(AddressField.ISO3166_3).ToUpper(), out minimum))
				minimum = m_minimumVerificationLevel;

			address.ScoreInfo.VerifiedLevel = level >= 5 ? VerifiedLevels.DeliveryPoint : level == 4 ? VerifiedLevels.Premise : level == 3 ? VerifiedLevels.Thoroughfare
				: level == 2 ? VerifiedLevels.Town : level == 1 ? VerifiedLevels.Region : VerifiedLevels.Unknown;
			address.ScoreInfo.ScoreLevel = level >= 5 ? ScoreLevels.GB_Verified : level == 4 ? ScoreLevels.GB_Good : level == 3 ? ScoreLevels.GB_AboveAverage
				: level == 2 ? ScoreLevels.GB_Partial : ScoreLevels.None;
			if (level > 0 && level >= minimum)
				address.ScoreInfo.PassingLevel = PassingLevels.Address;
			else if (m_intelligentScoring && level >= 2 && address.GetOutputElement(AddressField.Postcode) != "")
				address.ScoreInfo.PassingLevel = PassingLevels.Postcode;
			else
				address.ScoreInfo.PassingLevel = PassingLevels.None;
		}
	}
}
