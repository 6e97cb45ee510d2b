using System;
using System.Collections.Generic;
using System.Data;
using addressing.APIConfiguration;
using addressing.APIConfiguration.Validation;
using addressing.Scoring;

namespace addressing.Core
{
	/// <summary>
	/// One source record: its input elements, the engine's output elements and its score.
	/// </summary>
	public class Address
	{
		private const string ISSUE = "Address is added by \"addressing 2/8\".";

		public Address(APIConfiguration.Configuration cfg, IDataReader reader)
		{
			throw new NotImplementedException(ISSUE);
		}

		public Address(APIConfiguration.Configuration cfg)
		{
			throw new NotImplementedException(ISSUE);
		}

		public string UniqueRef { get; }
		public Dictionary<FieldDictionary.AddressField, string> OutputElements { get; }
		public ScoreInfo ScoreInfo { get; }
		public bool OutputTigerData { get; set; }
		public bool DowngradeScoreToTentative { get; set; }
		public bool UpgradeScoreToGood { get; set; }

		public string GetInputElement(params string[] names) { throw new NotImplementedException(ISSUE); }
		public bool ConatinsInputElement(string name) { throw new NotImplementedException(ISSUE); }
		public void SetInputElement(string name, string value) { throw new NotImplementedException(ISSUE); }
		public string GetOutputElement(string fieldName) { throw new NotImplementedException(ISSUE); }
		public string GetOutputElement(FieldDictionary.AddressField field) { throw new NotImplementedException(ISSUE); }
		public void SetOverlayData(string key, string value) { throw new NotImplementedException(ISSUE); }
		public void CopyOutputToInput(Address source) { throw new NotImplementedException(ISSUE); }
		public void Score(Scorer scorer) { throw new NotImplementedException(ISSUE); }
		public void Fail(Scorer scorer, string message) { throw new NotImplementedException(ISSUE); }
	}
}
