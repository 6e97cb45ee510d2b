// Stand-in for the US ZIP+4 engine: the members DatatechAPI calls. The reference data is a tab-separated file
// zip4.txt in the engine's data folder (ACMDATA), with a header line: Zip5, Plus4, Low, High (the range of house
// numbers), Street, City, State, Company. An address is matched on its street and house number within its ZIP
// code, or within its city and state when the ZIP code is wrong; the result code tells how it matched.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Z4DLL
{
	/// <summary>
	/// The result codes: AA exact, AC corrected (street, city or ZIP code changed), ZP only the
	/// ZIP code found, NF not found.
	/// </summary>
	public class Z4Result
	{
		public string ReturnCode = "NF";
		public string Company = "";
		public string Address1 = "";
		public string Address2 = "";
		public string City = "";
		public string State = "";
		public string Zip5 = "";
		public string Plus4 = "";
	}

	public class Z4Engine
	{
		private static readonly Dictionary<string, string> s_suffixes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			{ "STREET", "ST" }, { "AVENUE", "AVE" }, { "ROAD", "RD" }, { "DRIVE", "DR" }, { "LANE", "LN" }, { "BOULEVARD", "BLVD" },
			{ "COURT", "CT" }, { "PLACE", "PL" }, { "NORTH", "N" }, { "SOUTH", "S" }, { "EAST", "E" }, { "WEST", "W" }
		};
		private readonly List<string[]> m_records = new List<string[]>();
		private readonly Dictionary<string, int> m_counts = new Dictionary<string, int> { { "AA", 0 }, { "AC", 0 }, { "ZP", 0 }, { "NF", 0 } };

		/// <summary>
		/// Mixed-case output instead of upper case.
		/// </summary>
		public bool Mixed;

		/// <summary>
		/// Keep the input street name when it is an alias (a recognised spelling) of the reference one.
		/// </summary>
		public bool Alias;

		/// <summary>
		/// Look up the ZIP+4 by the company first.
		/// </summary>
		public bool CompanyLookup;

		public Z4Engine(string dataPath)
		{
			string[] lines = File.ReadAllLines(Path.Combine(dataPath, "zip4.txt"));
			for (int i = 1; i < lines.Length; i++)
				if (lines[i].Trim() != "")
					m_records.Add(lines[i].Split('\t').Select(v => v.Trim()).ToArray());
		}

		public Z4Result Lookup(string company, string address1, string address2, string city, string state, string zip)
		{
			Z4Result result = new Z4Result();
			string zip5 = Regex.Replace(zip ?? "", "[^0-9]", "");
			zip5 = zip5.Length >= 5 ? zip5.Substring(0, 5) : zip5;
			Match premise = Regex.Match((address1 ?? "").Trim(), @"^([0-9]+)\s+(.+)$");
			string street = premise.Success ? Normalise(premise.Groups[2].Value) : "";
			int number = premise.Success ? int.Parse(premise.Groups[1].Value) : -1;

			string[] match = null;
			if (CompanyLookup && !string.IsNullOrEmpty(company))
				match = m_records.FirstOrDefault(r => r[7] != "" && string.Equals(r[7], company.Trim(), StringComparison.OrdinalIgnoreCase));
			bool exactStreet = false;
			foreach (string[] record in m_records)
			{
				if (match != null)
					break;
				int low = int.Parse(record[2]), high = int.Parse(record[3]);
				bool inZip = record[0] == zip5;
				bool inCity = string.Equals(record[5], (city ?? "").Trim(), StringComparison.OrdinalIgnoreCase) && string.Equals(record[6], (state ?? "").Trim(), StringComparison.OrdinalIgnoreCase);
				if (number < low || number > high || !(inZip || inCity))
					continue;
				string reference = Normalise(record[4]);
				if (reference == street || Distance(reference, street) <= Math.Max(1, reference.Length / 5))
				{
					match = record;
					exactStreet = reference == street && inZip && inCity;
				}
			}

			if (match != null)
			{
				result.ReturnCode = exactStreet ? "AA" : "AC";
				result.Address1 = (premise.Success ? premise.Groups[1].Value + " " : "") + (Alias && street != "" ? street : match[4]);
				result.Address2 = (address2 ?? "").Trim().ToUpper();
				result.City = match[5];
				result.State = match[6];
				result.Zip5 = match[0];
				result.Plus4 = match[1];
				result.Company = match[7] != "" ? match[7] : (company ?? "").Trim().ToUpper();
			}
			else if (m_records.Exists(r => r[0] == zip5))
			{
				string[] area = m_records.Find(r => r[0] == zip5);
				result.ReturnCode = "ZP";
				result.Address1 = (address1 ?? "").Trim().ToUpper();
				result.City = area[5];
				result.State = area[6];
				result.Zip5 = zip5;
			}

			if (Mixed)
			{
				result.Address1 = Title(result.Address1);
				result.Address2 = Title(result.Address2);
				result.City = Title(result.City);
				result.Company = Title(result.Company);
			}
			lock (m_counts)
				m_counts[result.ReturnCode]++;
			return result;
		}

		/// <summary>
		/// The CASS summary of the addresses looked up so far.
		/// </summary>
		public void WriteCassReport(string path)
		{
			lock (m_counts)
			{
				File.WriteAllLines(path, new[]
				{
					"CASS Summary Report",
					"Total records=" + m_counts.Values.Sum(),
					"ZIP+4 coded=" + (m_counts["AA"] + m_counts["AC"]),
					"ZIP coded only=" + m_counts["ZP"],
					"Not coded=" + m_counts["NF"],
				});
			}
		}

		private static string Normalise(string street)
		{
			return string.Join(" ", street.ToUpper().Split(new[] { ' ', '.' }, StringSplitOptions.RemoveEmptyEntries).Select(w => s_suffixes.ContainsKey(w) ? s_suffixes[w] : w));
		}

		private static string Title(string text)
		{
			return Regex.Replace(text.ToLower(), @"\b[a-z]", m => m.Value.ToUpper());
		}

		private static int Distance(string a, string b)
		{
			int[,] d = new int[a.Length + 1, b.Length + 1];
			for (int i = 0; i <= a.Length; i++)
				d[i, 0] = i;
			for (int j = 0; j <= b.Length; j++)
				d[0, j] = j;
			for (int i = 1; i <= a.Length; i++)
				for (int j = 1; j <= b.Length; j++)
					d[i, j] = Math.Min(Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + (a[i - 1] == b[j - 1] ? 0 : 1));
			return d[a.Length, b.Length];
		}
	}
}
