using System;
using System.Collections.Generic;

namespace addressing
{
	/// <summary>
	/// Counters of the processing outcomes, updated from every processor thread.
	/// </summary>
	public class Statistics
	{
		public int dps;

		public void Output(string filePath, List<string> regions)
		{
			throw new NotImplementedException("Statistics output is added by \"addressing 3/8\".");
		}
	}
}
