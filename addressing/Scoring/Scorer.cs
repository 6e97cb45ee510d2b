using addressing.Core;

namespace addressing.Scoring
{
	/// <summary>
	/// Decides how well an engine's result passes, and counts the outcomes. One scorer serves
	/// every processor thread, so it keeps no state of its own.
	/// </summary>
	public abstract class Scorer
	{
		public enum PassingLevels
		{
			None,
			Postcode,
			Individual,
			Address
		}

		public enum VerifiedLevels
		{
			Unknown,
			Region,
			Town,
			Thoroughfare,
			Premise,
			DeliveryPoint
		}

		/// <summary>
		/// The quality of a result, in rising order; the US engine scores on this scale too.
		/// </summary>
		public enum ScoreLevels
		{
			None,
			GB_Partial,
			GB_AboveAverage,
			GB_Good,
			GB_Verified
		}

		protected readonly Statistics m_stats;
		private readonly API m_api;

		protected Scorer(Statistics stats, API api)
		{
			m_stats = stats;
			m_api = api;
		}

		/// <summary>
		/// Sets the address's score and passing levels from the engine's output.
		/// </summary>
		public void Score(Address address)
		{
			Evaluate(address);
			m_stats.Count(m_api, address.ScoreInfo.PassingLevel);
		}

		/// <summary>
		/// The address could not be processed: it passes at no level.
		/// </summary>
		public void Fail(Address address, string message)
		{
			address.ScoreInfo.PassingLevel = PassingLevels.None;
			address.ScoreInfo.ScoreLevel = ScoreLevels.None;
			address.ScoreInfo.VerifiedLevel = VerifiedLevels.Unknown;
			m_stats.CountFailure(m_api);
		}

		protected abstract void Evaluate(Address address);
	}
}
