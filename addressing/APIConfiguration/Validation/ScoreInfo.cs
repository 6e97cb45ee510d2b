using addressing.Scoring;

namespace addressing.APIConfiguration.Validation
{
	/// <summary>
	/// How an address passed its engine's scoring.
	/// </summary>
	public class ScoreInfo
	{
		public Scorer.PassingLevels PassingLevel { get; set; }
		public Scorer.VerifiedLevels VerifiedLevel { get; set; }
		public Scorer.ScoreLevels ScoreLevel { get; set; }
		public string ErrorCode { get; set; }
	}
}
