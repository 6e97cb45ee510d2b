// Stand-in for the TIGER geocoding lookup of US ZIP+4 codes: the members TIGERDataGenerator calls, over a small
// tab-separated tiger.dat in the data folder (header line: Zip9, Latitude, Longitude, Block, CMSA, LatFrom, LatTo,
// LonFrom, LonTo, Plus4, PMSA, Side, Tract, Level).
using System.Collections.Generic;
using System.IO;

namespace CSTiger
{
	public class TigerRec_t
	{
		public string latitude, longitude, block, cmsa, latFrom, latTo, lonFrom, lonTo, plus4, pmsa, side, tract, level;
	}

	public class TigerLookup
	{
		private readonly Dictionary<string, List<TigerRec_t>> m_records = new Dictionary<string, List<TigerRec_t>>();

		/// <summary>
		/// The folder may end with a backslash.
		/// </summary>
		public TigerLookup(string dataPath)
		{
			string[] lines = File.ReadAllLines(Path.Combine(dataPath.TrimEnd('\\', '/'), "tiger.dat"));
			for (int i = 1; i < lines.Length; i++)
			{
				string[] f = lines[i].Split('\t');
				if (f.Length < 14)
					continue;
				List<TigerRec_t> records;
				if (!m_records.TryGetValue(f[0], out records))
					m_records[f[0]] = records = new List<TigerRec_t>();
				records.Add(new TigerRec_t { latitude = f[1], longitude = f[2], block = f[3], cmsa = f[4], latFrom = f[5], latTo = f[6], lonFrom = f[7], lonTo = f[8], plus4 = f[9], pmsa = f[10], side = f[11], tract = f[12], level = f[13] });
			}
		}

		/// <summary>
		/// The records of a nine-digit ZIP+4 code.
		/// </summary>
		public List<TigerRec_t> Lookup(string zip9)
		{
			List<TigerRec_t> records;
			return m_records.TryGetValue(zip9, out records) ? records : new List<TigerRec_t>();
		}
	}
}
