// The reference data of the UK engine stand-in (see ClientApi.cs), in the engine client's CapClAsm namespace: the
// records of a tab-separated file with a header line, and the matching of an input address against them. The
// answers (result code, match level, score, field status, element bitmaps, postcode change) follow from how well
// the input matched.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace CapClAsm
{
	public class ReferenceData
	{
		private static readonly Regex s_postcode = new Regex(@"^([A-Z]{1,2}[0-9][0-9A-Z]?) ?([0-9][A-Z]{2})$", RegexOptions.IgnoreCase);
		private static readonly Regex s_outcode = new Regex(@"^[A-Z]{1,2}[0-9][0-9A-Z]?$", RegexOptions.IgnoreCase);
		private static readonly Regex s_premise = new Regex(@"^([0-9]+[A-Z]?)\b\s*(.*)$", RegexOptions.IgnoreCase);
		private static readonly Dictionary<string, string> s_abbreviations = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			{ "RD", "ROAD" }, { "ST", "STREET" }, { "AVE", "AVENUE" }, { "AV", "AVENUE" }, { "LN", "LANE" }, { "CL", "CLOSE" },
			{ "CRES", "CRESCENT" }, { "DR", "DRIVE" }, { "GDNS", "GARDENS" }, { "PL", "PLACE" }, { "SQ", "SQUARE" }, { "TER", "TERRACE" }
		};

		// The answer fields of the address elements, in the engine's element order.
		private static readonly string[] s_elements = { "ORGANISATION", "SUBBUILDING", "BUILDINGNAME", "BUILDINGNUMBER", "DEPSTREET", "STREET", "DEPLOCALITY", "LOCALITY", "POSTTOWN", "COUNTY", "POSTCODE" };
		private static readonly string[] s_columns = { "Organisation", "SubBuilding", "BuildingName", "BuildingNumber", "DependentStreet", "Street", "DependentLocality", "Locality", "PostTown", "County", "Postcode" };

		private readonly List<Dictionary<string, string>> m_records = new List<Dictionary<string, string>>();
		private readonly Dictionary<string, string> m_params = new Dictionary<string, string>();

		public int Count
		{
			get { return m_records.Count; }
		}

		public bool HasNames { get; private set; }

		public static ReferenceData Load(string file)
		{
			ReferenceData data = new ReferenceData();
			string[] lines = File.ReadAllLines(file, Encoding.UTF8);
			string[] header = lines[0].Split('\t');
			data.HasNames = Array.IndexOf(header, "Residents") >= 0;
			for (int i = 1; i < lines.Length; i++)
			{
				if (lines[i].Trim() == "")
					continue;
				string[] values = lines[i].Split('\t');
				var record = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				for (int c = 0; c < header.Length; c++)
					record[header[c]] = c < values.Length ? values[c].Trim() : "";
				data.m_records.Add(record);
			}
			return data;
		}

		public void SetParam(string name, string value)
		{
			lock (m_params)
				m_params[name.ToUpper()] = value;
		}

		/// <summary>
		/// What the input matched, and how well.
		/// </summary>
		private class Result
		{
			public char ResCode = '2';
			public char MatchLevel = '0';
			public int Score;
			public Dictionary<string, string> Record;
			public bool Premise;
			public bool Street;
			public string InPostcode = "";
			public string[] FieldStatus = { "5", "5", "5", "5", "5", "5", "5", "5" };
			public int Matched;
			public int Unmatched;
			public Dictionary<string, string> Resident;
			public int NameScore;
			public int NameFlags;
		}

		public string[] Search(string[] fields, string[] whereNames, string[] whereValues)
		{
			var where = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			for (int i = 0; i < whereNames.Length && i < whereValues.Length; i++)
				where[whereNames[i]] = whereValues[i] ?? "";

			Result result;
			if (!where.ContainsKey("ADDR") && where.ContainsKey("POSTCODE"))
			{
				result = new Result();
				string postcode = Compact(where["POSTCODE"]);
				if (m_records.Exists(r => Compact(r["Postcode"]) == postcode))
					result.ResCode = '1';
			}
			else
			{
				string addr;
				where.TryGetValue("ADDR", out addr);
				result = Match(addr ?? "");
				if (result.Record != null && HasNames)
					MatchName(result, where);
			}

			string[] answers = new string[fields.Length];
			for (int i = 0; i < fields.Length; i++)
				answers[i] = Answer(fields[i], result);
			return answers;
		}

		private Result Match(string addr)
		{
			Result result = new Result();
			List<string> segments = addr.Split(',').Select(s => s.Trim()).Where(s => s != "").ToList();
			if (segments.Count == 0)
			{
				result.ResCode = '3';
				return result;
			}

			string inPostcode = "", inTown = "", inCounty = "", inNumber = "", inStreet = "", inBuilding = "", inOrganisation = "";
			for (int i = segments.Count - 1; i >= 0; i--)
			{
				string segment = segments[i];
				if (inPostcode == "" && (s_postcode.IsMatch(segment) || s_outcode.IsMatch(segment)))
					inPostcode = segment.ToUpper();
				else if (inTown == "" && m_records.Exists(r => Same(r["PostTown"], segment)))
					inTown = segment;
				else if (inCounty == "" && m_records.Exists(r => Same(r["County"], segment)))
					inCounty = segment;
				else
					continue;
				segments.RemoveAt(i);
			}
			for (int i = 0; i < segments.Count; i++)
			{
				Match premise = s_premise.Match(segments[i]);
				if (inNumber == "" && premise.Success)
				{
					inNumber = premise.Groups[1].Value;
					inStreet = premise.Groups[2].Value != "" ? premise.Groups[2].Value : (i + 1 < segments.Count ? segments[++i] : "");
				}
				else if (inBuilding == "" && m_records.Exists(r => Same(r["BuildingName"], segments[i])))
					inBuilding = segments[i];
				else if (inStreet == "" && m_records.Exists(r => Similarity(r["Street"], segments[i]) > 0))
					inStreet = segments[i];
				else if (inOrganisation == "" && i == 0)
					inOrganisation = segments[i];
			}
			result.InPostcode = inPostcode;

			// The best record: premise (number or building name) and street count most.
			Dictionary<string, string> best = null;
			double bestWeight = 0;
			foreach (var record in m_records)
			{
				bool premise = (inNumber != "" && Same(record["BuildingNumber"], inNumber)) || (inBuilding != "" && Same(record["BuildingName"], inBuilding));
				double street = Similarity(record["Street"], inStreet);
				bool postcode = inPostcode != "" && Compact(record["Postcode"]) == Compact(inPostcode);
				bool town = inTown != "" && Same(record["PostTown"], inTown);
				if (street == 0 && !(premise && (postcode || town)))
					continue;
				double weight = (premise ? 4 : 0) + street * 3 + (postcode ? 2 : 0) + (town ? 1 : 0);
				if (weight > bestWeight)
				{
					best = record;
					bestWeight = weight;
				}
			}
			if (best == null)
			{
				Status(result, 0, inOrganisation, "4");
				Status(result, 2, inNumber + inBuilding, "4");
				Status(result, 3, inStreet, "4");
				Status(result, 5, inTown, "4");
				Status(result, 6, inCounty, "4");
				Status(result, 7, inPostcode, "4");
				return result;
			}

			bool premiseMatched = (inNumber != "" && Same(best["BuildingNumber"], inNumber)) || (inBuilding != "" && Same(best["BuildingName"], inBuilding));
			double streetMatch = Similarity(best["Street"], inStreet);
			result.Record = best;
			result.ResCode = '1';
			result.Premise = premiseMatched;
			result.Street = true;
			result.MatchLevel = premiseMatched ? (inOrganisation != "" && Same(best["Organisation"], inOrganisation) ? '4' : '3') : '2';
			int score = premiseMatched ? 100 : 60;
			if (inStreet != "" && streetMatch < 1)
				score -= 10;
			if (inPostcode != "" && Compact(best["Postcode"]) != Compact(inPostcode))
				score -= 15;
			if (inTown != "" && !Same(best["PostTown"], inTown))
				score -= 5;
			result.Score = score;

			Status(result, 0, inOrganisation, Same(best["Organisation"], inOrganisation) ? "0" : "2");
			Status(result, 2, inNumber + inBuilding, premiseMatched ? "0" : "4");
			Status(result, 3, inStreet, streetMatch == 1 ? "0" : streetMatch > 0 ? "1" : "2");
			Status(result, 5, inTown, Same(best["PostTown"], inTown) ? "0" : "2");
			Status(result, 6, inCounty, Same(best["County"], inCounty) ? "0" : "1");
			Status(result, 7, inPostcode, Compact(best["Postcode"]) == Compact(inPostcode) ? "0" : "2");
			Bits(result, 0, inOrganisation, Same(best["Organisation"], inOrganisation));
			Bits(result, 2, inBuilding, premiseMatched);
			Bits(result, 3, inNumber, premiseMatched);
			Bits(result, 5, inStreet, streetMatch > 0);
			Bits(result, 8, inTown, Same(best["PostTown"], inTown));
			Bits(result, 9, inCounty, Same(best["County"], inCounty));
			Bits(result, 10, inPostcode, Compact(best["Postcode"]) == Compact(inPostcode));
			return result;
		}

		private static void Status(Result result, int position, string input, string status)
		{
			if (input != "")
				result.FieldStatus[position] = status;
		}

		private static void Bits(Result result, int shift, string input, bool matched)
		{
			if (input == "")
				return;
			if (matched)
				result.Matched |= 1 << shift;
			else
				result.Unmatched |= 1 << shift;
		}

		// The resident at the matched address whose surname is the input's.
		private static void MatchName(Result result, Dictionary<string, string> where)
		{
			string surname = Value(where, "ESURNAME"), forename = Value(where, "EFORENAME"), title = Value(where, "ETITLE"), middle = Value(where, "EMIDNAME");
			string full = Value(where, "ENAME");
			if (surname == "" && full != "")
			{
				string[] words = full.Split(' ');
				surname = words[words.Length - 1];
				if (forename == "" && words.Length > 1)
					forename = words[words.Length - 2];
			}
			foreach (string resident in result.Record["Residents"].Split(';'))
			{
				string[] words = resident.Trim().Split(' ');
				if (words.Length < 3 || !Same(words[words.Length - 1], surname))
					continue;
				var name = new Dictionary<string, string>
				{
					{ "ENAME", resident.Trim() }, { "ETITLE", words[0] }, { "EFORENAME", words[1] }, { "ESURNAME", words[words.Length - 1] },
					{ "EMIDNAME", words.Length > 3 ? string.Join(" ", words, 2, words.Length - 3) : " " },
					{ "EGENDER", words[0] == "Mr" ? "M" : words[0] == "Mrs" || words[0] == "Ms" || words[0] == "Miss" ? "F" : " " }
				};
				result.Resident = name;
				result.NameFlags = 64;
				result.NameScore = 70;
				if (title != "" && Same(title, words[0]))
					result.NameFlags |= 1;
				if (Same(forename, words[1]))
				{
					result.NameFlags |= 4;
					result.NameScore = 100;
				}
				else if (forename != "" && char.ToUpper(forename[0]) == char.ToUpper(words[1][0]))
				{
					result.NameFlags |= 8;
					result.NameScore = 90;
				}
				if (middle != "" && Same(middle, name["EMIDNAME"]))
					result.NameFlags |= 16;
				return;
			}
		}

		private string Answer(string field, Result result)
		{
			int open = field.IndexOf('(');
			string name = (open < 0 ? field : field.Substring(0, open)).Trim();
			string options = open < 0 ? "" : field.Substring(open + 1).TrimEnd(')').ToUpper();
			Dictionary<string, string> record = result.Record;
			bool upper = options.Contains("CA=1");

			if (name == "ADDR")
				return Lines(result, options);
			if (name == "addr")
				return string.Join("\t", s_columns.Select((c, i) => Element(result, i)).Select(v => upper ? v.ToUpper() : v));

			int element = Array.IndexOf(s_elements, name.ToUpper());
			if (element >= 0 && name != "POSTCODE")
				return upper ? Element(result, element).ToUpper() : Element(result, element);

			string postcode = Element(result, 10);
			switch (name.ToUpper())
			{
				case "POSTCODE":
					if (!options.Contains("PF=2") || postcode == "")
						return postcode;
					Match parts = s_postcode.Match(postcode);
					// Seven characters, the outward code padded to four, then the delivery point suffix
					// of a premise.
					return parts.Groups[1].Value.ToUpper().PadRight(4) + parts.Groups[2].Value.ToUpper() + (result.Premise ? record["DPS"] : "");
				case "RESCODE": return result.ResCode.ToString();
				case "MSCORE": return result.Score.ToString();
				case "MATCHLVL": return result.MatchLevel.ToString();
				case "INPCLVL": return s_postcode.IsMatch(result.InPostcode) ? "4" : result.InPostcode != "" ? "2" : "0";
				case "PCLVL": return postcode == "" ? "0" : result.Premise && record["DPS"] != "" ? "5" : "4";
				case "PCCHGLVL": return PostcodeChange(result.InPostcode, postcode).ToString();
				case "PCCHGTYP": return Compact(result.InPostcode) == Compact(postcode) ? "N" : "M";
				case "OUTPUTSTATUS": return "0";
				case "FIELDSTATUS": return string.Concat(result.FieldStatus);
				case "CODINGLVL": return " ";
				case "ERRNO": return "0";
				case "ERRTEXT": return "";
				case "VANITYFLAGS": return "0";
				case "FFLAG": return "";
				case "ADDKEY": return result.Premise && record["AddressKey"] != "" ? record["AddressKey"] : "00000000";
				case "ORGKEY": return result.Premise && Column(record, "OrganisationKey") != "" ? record["OrganisationKey"] : "00000000";
				case "EASTING": return result.Premise ? Column(record, "Easting") : "";
				case "NORTHING": return result.Premise ? Column(record, "Northing") : "";
				case "CNTCODE": return record == null ? "" : Column(record, "CountryCode");
				case "ELEMS_UNMATCHED": return result.Unmatched.ToString();
				case "ELEMS_MATCHED": return result.Matched.ToString();
				case "COUNTRY": return record == null ? "" : "United Kingdom";
				case "COUNTRYCODE": return record == null ? "" : options.Contains("ISO3") ? "GBR" : options.Contains("ISON") ? "826" : "GB";
				case "LATITUDE": return result.Premise ? Column(record, "Latitude") : "";
				case "LONGITUDE": return result.Premise ? Column(record, "Longitude") : "";
				case "BARCODE": return result.Premise ? Column(record, "Barcode") : "";
				case "NSCORE": return result.NameScore.ToString();
				case "NFLAG": return result.NameFlags.ToString();
				case "ENAME":
				case "ETITLE":
				case "ESURNAME":
				case "EFORENAME":
				case "EMIDNAME":
				case "EGENDER":
					return result.Resident == null ? "" : result.Resident[name.ToUpper()];
				case "EDOB":
				case "OEER":
					return "";
				default:
					// Any other field is a column of the matched premise's record.
					return result.Premise ? Column(record, name) : "";
			}
		}

		// An address element of the match; a street match has no premise elements.
		private static string Element(Result result, int element)
		{
			if (result.Record == null || (!result.Premise && element <= 3))
				return "";
			return result.Record[s_columns[element]];
		}

		// ADDR(LC=n,LD=T,...,ORG=EL:0,TWN=EL:0,CNT=EL:0,PCD=EL:0): the address lines, tab-separated.
		private static string Lines(Result result, string options)
		{
			if (result.Record == null)
				return "";
			var lines = new List<string>();
			if (!options.Contains("ORG=EL:0"))
				lines.Add(Element(result, 0));
			lines.Add(Element(result, 1));
			lines.Add(Element(result, 2));
			string street = Element(result, 4) != "" ? Element(result, 4) : Element(result, 5);
			lines.Add((Element(result, 3) + " " + street).Trim());
			if (Element(result, 4) != "")
				lines.Add(Element(result, 5));
			lines.Add(Element(result, 6));
			lines.Add(Element(result, 7));
			if (!options.Contains("TWN=EL:0"))
				lines.Add(Element(result, 8));
			if (!options.Contains("CNT=EL:0"))
				lines.Add(Element(result, 9));
			if (!options.Contains("PCD=EL:0"))
				lines.Add(Element(result, 10));
			lines.RemoveAll(l => l == "");

			Match count = Regex.Match(options, @"LC=([0-9]+)");
			int max = count.Success ? int.Parse(count.Groups[1].Value) : lines.Count;
			while (lines.Count > max && max > 0)
			{
				lines[max - 1] += ", " + lines[max];
				lines.RemoveAt(max);
			}
			return string.Join("\t", lines);
		}

		private static char PostcodeChange(string input, string output)
		{
			if (input == "")
				return output == "" ? 'K' : 'M';
			if (output == "")
				return 'L';
			Match from = s_postcode.Match(input), to = s_postcode.Match(output);
			if (Compact(input) == Compact(output))
				return 'N';
			if (!from.Success)
				return 'A';
			if (Same(from.Groups[1].Value, to.Groups[1].Value))
				return from.Groups[2].Value[0] == to.Groups[2].Value[0] ? 'P' : 'S';
			return Regex.Match(input, "^[A-Z]+").Value == Regex.Match(output, "^[A-Z]+").Value ? 'O' : 'A';
		}

		private static double Similarity(string reference, string input)
		{
			string a = Normalise(reference), b = Normalise(input);
			if (a == "" || b == "")
				return 0;
			if (a == b)
				return 1;
			return Distance(a, b) <= Math.Max(1, a.Length / 5) ? 0.8 : 0;
		}

		private static string Normalise(string street)
		{
			return string.Join(" ", (street ?? "").ToUpper().Split(new[] { ' ', '.' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(w => s_abbreviations.ContainsKey(w) ? s_abbreviations[w] : w));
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

		private static bool Same(string a, string b)
		{
			return !string.IsNullOrEmpty(a) && string.Equals(a.Trim(), (b ?? "").Trim(), StringComparison.OrdinalIgnoreCase);
		}

		private static string Compact(string postcode)
		{
			return (postcode ?? "").Replace(" ", "").ToUpper();
		}

		private static string Column(Dictionary<string, string> record, string name)
		{
			string value;
			return record != null && record.TryGetValue(name, out value) ? value : "";
		}

		private static string Value(Dictionary<string, string> where, string name)
		{
			string value;
			return where.TryGetValue(name, out value) ? value.Trim() : "";
		}
	}
}
