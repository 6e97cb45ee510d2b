using System;
using System.Collections.Generic;
using System.Data;
using addressing.APIConfiguration;
using addressing.APIConfiguration.Validation;
using addressing.Scoring;

namespace addressing.Core
{
	/// <summary>
	/// One source record: its input elements (keyed by the source columns' address types, lower-
	/// cased), the engine's output elements and its score. Used by one thread at a time.
	/// </summary>
	public class Address
	{
		private readonly Dictionary<string, string> m_inputElements = new Dictionary<string, string>();
		private readonly Dictionary<string, string> m_overlayData = new Dictionary<string, string>();
		private readonly Dictionary<FieldDictionary.AddressField, string> m_outputElements = new Dictionary<FieldDictionary.AddressField, string>();
		private readonly ScoreInfo m_scoreInfo = new ScoreInfo();
		private string m_uniqueRef;

		/// <summary>
		/// Reads the current row of a database's reader: the unique reference first, then the
		/// source columns in their configured order.
		/// </summary>
		public Address(APIConfiguration.Configuration cfg, IDataReader reader)
			: this(cfg)
		{
			m_uniqueRef = Convert.ToString(reader[0]);

			List<SourceColumn> columns = cfg.DatabaseSettings.SourceSettings.Columns;
			for (int i = 0; i < columns.Count; i++)
			{
				string key = columns[i].AddressType.ToLower();
				string value = Convert.ToString(reader[i + 1]).Trim();
				string existing;
				// Several columns of one address type are joined with the delimiter.
				if (m_inputElements.TryGetValue(key, out existing) && existing != "")
					value = value == "" ? existing : existing + cfg.CommonAPISettings.AddressLineDelimiter + value;
				m_inputElements[key] = value;
			}
		}

		/// <summary>
		/// An empty address, with no output elements.
		/// </summary>
		public Address(APIConfiguration.Configuration cfg)
		{
		}

		public string UniqueRef
		{
			get { return m_uniqueRef; }
		}

		public Dictionary<FieldDictionary.AddressField, string> OutputElements
		{
			get { return m_outputElements; }
		}

		public ScoreInfo ScoreInfo
		{
			get { return m_scoreInfo; }
		}

		public bool OutputTigerData { get; set; }

		public bool DowngradeScoreToTentative { get; set; }

		public bool UpgradeScoreToGood { get; set; }

		/// <summary>
		/// The first of the named input elements that has a value, or "".
		/// </summary>
		public string GetInputElement(params string[] names)
		{
			foreach (string name in names)
			{
				string value;
				if (m_inputElements.TryGetValue(name.ToLower(), out value) && !string.IsNullOrEmpty(value))
					return value;
			}
			return "";
		}

		public bool ContainsInputElement(string name)
		{
			return m_inputElements.ContainsKey(name.ToLower());
		}

		public void SetInputElement(string name, string value)
		{
			m_inputElements[name.ToLower()] = value;
		}

		/// <summary>
		/// An output element by its mapping name; a name that is no element reads the overlay
		/// data the engine returned under it. "" when there is none.
		/// </summary>
		public string GetOutputElement(string fieldName)
		{
			FieldDictionary.AddressField field = FieldDictionary.MapAddressField(fieldName);
			if (field != FieldDictionary.AddressField.Unknown)
				return GetOutputElement(field);

			string value;
			return m_overlayData.TryGetValue(fieldName.ToLower(), out value) && value != null ? value : "";
		}

		public string GetOutputElement(FieldDictionary.AddressField field)
		{
			string value;
			return m_outputElements.TryGetValue(field, out value) && value != null ? value : "";
		}

		public void SetOverlayData(string key, string value)
		{
			m_overlayData[key.ToLower()] = value;
		}

		/// <summary>
		/// Makes the corrected output of another address this one's input, keyed by the element
		/// names lower-cased.
		/// </summary>
		public void CopyOutputToInput(Address source)
		{
			foreach (KeyValuePair<FieldDictionary.AddressField, string> element in source.OutputElements)
				m_inputElements[element.Key.ToString().ToLower()] = element.Value;
		}

		public void Score(Scorer scorer)
		{
			scorer.Score(this);
		}

		/// <summary>
		/// The address could not be processed: it passes at no level, so its source values are
		/// output.
		/// </summary>
		public void Fail(Scorer scorer, string message)
		{
			scorer.Fail(this, message);
		}
	}
}
