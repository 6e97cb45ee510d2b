using System;
using addressing.Core;

namespace addressing.Scoring
{
	/// <summary>
	/// Scores the US engine's results.
	/// </summary>
	public class DatatechScorer : Scorer
	{
		public DatatechScorer(Statistics stats)
			: base(stats, API.US)
		{
		}

		protected override void Evaluate(Address address)
		{
			throw new NotImplementedException("US scoring is added by \"addressing 5/8\".");
		}
	}
}
