using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using addressing.Core;
using addressing.Scoring;

namespace addressing
{
	/// <summary>
	/// Counters of the processing outcomes per engine, updated from every processor thread.
	/// </summary>
	public class Statistics
	{
		/// <summary>
		/// UK addresses given a delivery point suffix.
		/// </summary>
		public int dps;

		private readonly int[,] m_passed = new int[Enum.GetValues(typeof(API)).Length, Enum.GetValues(typeof(Scorer.PassingLevels)).Length];
		private readonly int[] m_failed = new int[Enum.GetValues(typeof(API)).Length];

		public void Count(API api, Scorer.PassingLevels level)
		{
			Interlocked.Increment(ref m_passed[(int)api, (int)level]);
		}

		public void CountFailure(API api)
		{
			Interlocked.Increment(ref m_failed[(int)api]);
		}

		/// <summary>
		/// A block per region ("[UK]", "[US]", "[INT]") with one name=value line per counter.
		/// </summary>
		public void Output(string filePath, List<string> regions)
		{
			using (StreamWriter writer = new StreamWriter(filePath, false))
			{
				foreach (string region in regions)
				{
					foreach (API api in Enum.GetValues(typeof(API)))
					{
						if (api == API.Unknown || APIConverter.APIToString(api) != region)
							continue;

						int records = m_failed[(int)api];
						foreach (Scorer.PassingLevels level in Enum.GetValues(typeof(Scorer.PassingLevels)))
							records += m_passed[(int)api, (int)level];

						writer.WriteLine("[{0}]", region);
						writer.WriteLine("records={0}", records);
						foreach (Scorer.PassingLevels level in Enum.GetValues(typeof(Scorer.PassingLevels)))
							writer.WriteLine("{0}={1}", level.ToString().ToLower(), m_passed[(int)api, (int)level]);
						writer.WriteLine("failed={0}", m_failed[(int)api]);
						if (api == API.UK)
							writer.WriteLine("dps={0}", dps);
					}
				}
			}
		}
	}
}
