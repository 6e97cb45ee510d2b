// Stand-in for the TIGER geocoding lookup of US ZIP+4 codes. Only the members TIGERDataGenerator calls.
using System;
using System.Collections.Generic;

namespace CSTiger
{
	public class TigerRec_t
	{
		public string latitude, longitude, block, cmsa, latFrom, latTo, lonFrom, lonTo, plus4, pmsa, side, tract, level;
	}

	public class TigerLookup
	{
		private const string ISSUE = "The TIGER stand-in is added by \"addressing 5/8\".";

		public TigerLookup(string dataPath)
		{
			throw new NotImplementedException(ISSUE);
		}

		public List<TigerRec_t> Lookup(string zip9) { throw new NotImplementedException(ISSUE); }
	}
}
