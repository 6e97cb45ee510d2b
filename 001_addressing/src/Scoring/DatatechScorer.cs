namespace addressing.Scoring
{
	/// <summary>
	/// Scores the US engine's results.
	/// </summary>
	public class DatatechScorer : Scorer
	{
		public DatatechScorer(Statistics stats)
			: base(stats)
		{
		}
	}
}
