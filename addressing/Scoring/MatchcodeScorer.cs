using System;
using addressing.Core;
using static addressing.APIConfiguration.FieldDictionary;

namespace addressing.Scoring
{
	/// <summary>
	/// Scores the UK engine's results. The score level comes from the match level (PREM, PCOD,
	/// PART) and the downgrade and upgrade flags; an address passes at Address level when its
	/// score level and score reach the address settings, at Postcode level when they reach the
	/// postcode settings, and at Individual level when, in name correction, the name score also
	/// reaches its threshold.
	/// </summary>
	public class MatchcodeScorer : Scorer
	{
		private readonly int m_addressThreshold;
		private readonly int m_postcodeThreshold;
		private readonly APIConfiguration.APIConfiguration.ProcessTypes m_processType;
		private readonly int m_nameThreshold;
		private readonly ScoreLevels m_addressLevel;
		private readonly ScoreLevels m_postcodeLevel;

		public MatchcodeScorer(Statistics stats, int addressThreshold, int postcodeThreshold, APIConfiguration.APIConfiguration.ProcessTypes processType, int nameThreshold, string addressLevel, string postcodeLevel)
			: base(stats, API.UK)
		{
			m_addressThreshold = addressThreshold;
			m_postcodeThreshold = postcodeThreshold;
			m_processType = processType;
			m_nameThreshold = nameThreshold;
			m_addressLevel = ParseLevel(addressLevel);
			m_postcodeLevel = ParseLevel(postcodeLevel);
		}

		/// <summary>
		/// "Partial", "Above Average", "Good" or "Verified", in any case.
		/// </summary>
		private static ScoreLevels ParseLevel(string level)
		{
			ScoreLevels parsed;
			if (Enum.TryParse("GB_" + level.Replace(" ", ""), true, out parsed) && parsed != ScoreLevels.None)
				return parsed;
			throw new Exception(string.Format("Invalid scoring level: {0}", level));
		}

		protected override void Evaluate(Address address)
		{
			int score;
			int.TryParse(address.GetOutputElement(AddressField.Score), out score);

			ScoreLevels level;
			switch (address.GetOutputElement(AddressField.MatchLevel))
			{
				case "PREM":
					if (address.DowngradeScoreToTentative && !address.UpgradeScoreToGood)
						level = ScoreLevels.GB_AboveAverage;
					else
						level = score >= 100 ? ScoreLevels.GB_Verified : ScoreLevels.GB_Good;
					break;
				case "PCOD":
					level = address.UpgradeScoreToGood ? ScoreLevels.GB_Good : ScoreLevels.GB_AboveAverage;
					break;
				case "PART":
					level = ScoreLevels.GB_Partial;
					break;
				default:
					level = ScoreLevels.None;
					break;
			}
			address.ScoreInfo.ScoreLevel = level;

			if (level >= m_addressLevel && score >= m_addressThreshold)
			{
				address.ScoreInfo.PassingLevel = PassingLevels.Address;
				int nameScore;
				if (m_processType == APIConfiguration.APIConfiguration.ProcessTypes.NameCorrection &&
					int.TryParse(address.GetOutputElement(AddressField.NameScore), out nameScore) && nameScore >= m_nameThreshold)
				{
					address.ScoreInfo.PassingLevel = PassingLevels.Individual;
				}
			}
			else if (level >= m_postcodeLevel && score >= m_postcodeThreshold && address.GetOutputElement(AddressField.Postcode) != "")
			{
				address.ScoreInfo.PassingLevel = PassingLevels.Postcode;
			}
			else
			{
				address.ScoreInfo.PassingLevel = PassingLevels.None;
			}
		}
	}
}
