using System;
using addressing.Core;

namespace addressing.Scoring
{
	/// <summary>
	/// Decides how well an engine's result passes. One scorer serves every processor thread.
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

		public enum ScoreLevels
		{
			None,
			GB_Verified
		}

		protected readonly Statistics m_stats;

		protected Scorer(Statistics stats)
		{
			m_stats = stats;
		}

		public virtual void Score(Address address)
		{
			throw new NotImplementedException("Scoring is added by \"addressing 3/8\".");
		}

		public virtual void Fail(Address address, string message)
		{
			throw new NotImplementedException("Scoring is added by \"addressing 3/8\".");
		}
	}
}
