using addressing.Core;
using static addressing.APIConfiguration.FieldDictionary;

namespace addressing.Scoring
{
	/// <summary>
	/// Scores the US engine's results from its result code: an exact ZIP+4 match (AA) is verified
	/// to the delivery point, a corrected one (AC) good at the premise, a ZIP code alone (ZP)
	/// passes at postcode level, anything else not at all.
	/// </summary>
	public class DatatechScorer : Scorer
	{
		public DatatechScorer(Statistics stats)
			: base(stats, API.US)
		{
		}

		protected override void Evaluate(Address address)
		{
			switch (address.GetOutputElement(AddressField.ErrorCode))
			{
				case "AA":
					Set(address, PassingLevels.Address, VerifiedLevels.DeliveryPoint, ScoreLevels.GB_Verified);
					break;
				case "AC":
					Set(address, PassingLevels.Address, VerifiedLevels.Premise, ScoreLevels.GB_Good);
					break;
				case "ZP":
					Set(address, PassingLevels.Postcode, VerifiedLevels.Town, ScoreLevels.GB_Partial);
					break;
				default:
					Set(address, PassingLevels.None, VerifiedLevels.Unknown, ScoreLevels.None);
					break;
			}
		}

		private static void Set(Address address, PassingLevels passing, VerifiedLevels verified, ScoreLevels score)
		{
			address.ScoreInfo.PassingLevel = passing;
			address.ScoreInfo.VerifiedLevel = verified;
			address.ScoreInfo.ScoreLevel = score;
		}
	}
}
