/*
 * Corrects US addresses one at a time through the Z4 engine and writes the results. The
 * constructor finds the data folder from the registry, sets the engine switches and, when TIGER
 * output is on, creates a TIGER generator. For each address, ProcessAddress fills and scores the
 * output elements, then PostProcessAddress adds TIGER data and sends the row; Finish writes the
 * CASS summary after the last address. Any failure goes through HandleProcessingException, which
 * fails the address, still sends it and keeps the message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using addressing.DataAccess;
using addressing.Scoring;
using Microsoft.Win32;
using Z4DLL;
using static addressing.APIConfiguration.FieldDictionary;

namespace addressing.Core
{
	/// <summary>
	/// The US engine: each address through the ZIP+4 engine, whose data and TIGER files lie in
	/// the ACMDATA folder of the US data folder (the default value of the registry key
	/// "addressIT US"). Single-threaded: Program runs one thread when US is on.
	/// </summary>
	public class DatatechAPI : IAddressingAPI
	{
		/// <summary>
		/// Messages of failed records; one is added only while the list holds no more than
		/// Processor.MAX_ERRORS_PER_OBJECT entries.
		/// </summary>
		private readonly List<string> m_exceptionMessages = new List<string>();
		private readonly APIConfiguration.Configuration m_config;
		private readonly Scorer m_addressScorer;
		private readonly Z4Engine m_engine;
		private readonly TIGERDataGenerator m_tiger;
		/// <summary>
		/// Counts addresses whose PostProcessAddress finished without an exception.
		/// </summary>
		private int m_processedCount;

		public DatatechAPI(APIConfiguration.Configuration cfg)
		{
			m_config = cfg;
			m_addressScorer = cfg.DatatechSettings.ScoreValidator;

			// An 8-byte pointer means a 64-bit process, which must read the 32-bit view of the key
			// under Wow6432Node.
			string keyName = IntPtr.Size == 8 ? @"SOFTWARE\Wow6432Node\addressIT US" : @"SOFTWARE\addressIT US";
			RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName);
			if (key == null)
				throw new Exception("US Addressing data path not found in registry");
			string acmDataPath = Path.Combine(key.GetValue("").ToString(), "ACMDATA");

			m_engine = new Z4Engine(acmDataPath);
			m_engine.Mixed = cfg.DatatechSettings.UseMixed;
			m_engine.Alias = cfg.DatatechSettings.UseAlias;
			m_engine.CompanyLookup = cfg.DatatechSettings.CompanyZipLookup;

			// m_tiger stays null when TIGER output is off, and PostProcessAddress tests it for
			// that.
			if (cfg.DatatechSettings.TigerData.Enabled)
				m_tiger = new TIGERDataGenerator(acmDataPath, cfg.DatatechSettings.TigerData);
		}

		public List<string> ExceptionMessages
		{
			get { return m_exceptionMessages; }
		}

		public int ProcessedCount
		{
			get { return m_processedCount; }
		}

		public bool ProcessAddress(Address address, string country, Database dbObject, bool isFatalRecord, bool geocodeOnly)
		{
			try
			{
				if (isFatalRecord)
				{
					// Forces the failure path for a debug record, so it is failed and sent like
					// any other error.
					throw new Exception("A fatal exception was encountered whilst processing the record.");
				}

				string zip = address.GetInputElement("zip", "postcode");
				string plus4 = address.GetInputElement("plus4");
				// The ZIP and plus4 inputs are joined with a hyphen when plus4 has a value:
				// "12345" and "6789" give "12345-6789", while a lone "12345" stays as it is.
				Z4Result result = m_engine.Lookup(address.GetInputElement("organisation", "organization", "company"),
					address.GetInputElement("address1", "street"), address.GetInputElement("address2", "street2"),
					address.GetInputElement("city", "town"), address.GetInputElement("state", "region", "county"),
					plus4 == "" ? zip : zip + "-" + plus4);

				address.OutputElements[AddressField.Organization] = result.Company;
				address.OutputElements[AddressField.Address1] = result.Address1;
				address.OutputElements[AddressField.Address2] = result.Address2;
				address.OutputElements[AddressField.Town] = result.City;
				address.OutputElements[AddressField.Region] = result.State;
				address.OutputElements[AddressField.PostcodePrimary] = result.Zip5;
				address.OutputElements[AddressField.PostcodeSecondary] = result.Plus4;
				// Postcode is rebuilt the same way from the result, while PostcodePrimary and
				// PostcodeSecondary keep the two parts apart.
				address.OutputElements[AddressField.Postcode] = result.Plus4 == "" ? result.Zip5 : result.Zip5 + "-" + result.Plus4;
				address.OutputElements[AddressField.Country] = "USA";
				// The US engine's full-address block.
				address.OutputElements[AddressField.state] = result.State;
				address.OutputElements[AddressField.fatalErrors] = result.ReturnCode == "NF" ? "Address not found" : "";
				address.OutputElements[AddressField.ErrorCode] = result.ReturnCode;

				address.Score(m_addressScorer);
				// Scoring must come first because Score is derived from it: the score level's
				// ordinal times 25, so ordinal 3 gives "75".
				address.OutputElements[AddressField.Score] = ((int)address.ScoreInfo.ScoreLevel * 25).ToString();
				return true;
			}
			catch (Exception ex)
			{
				HandleProcessingException(ex, address, dbObject);
				return false;
			}
		}

		/// <summary>
		/// Adds the TIGER geocodes when they are output, then sends the address.
		/// </summary>
		public void PostProcessAddress(Address address, Database dbObject)
		{
			try
			{
				if (m_tiger != null)
				{
					// The TIGER lookup runs before SendData so the geocodes are in the row sent,
					// and the flag marks the address as carrying TIGER data.
					m_tiger.Lookup(address);
					address.OutputTigerData = true;
				}

				if (dbObject != null)
				{
					dbObject.SendData(address, API.US);
				}

				++m_processedCount;
			}
			catch (Exception ex)
			{
				HandleProcessingException(ex, address, dbObject);
			}
		}

		/// <summary>
		/// Writes the CASS summary when /cass= asked for one.
		/// </summary>
		public void Finish(Database dbObject)
		{
			if (!string.IsNullOrEmpty(m_config.DatatechSettings.CassFile))
				m_engine.WriteCassReport(m_config.DatatechSettings.CassFile);
		}

		private void HandleProcessingException(Exception ex, Address address, Database dbObject)
		{
			try
			{
				// Fail gives the address no passing level, so the row sent carries its source
				// values; if Fail or SendData throws, the inner catch logs a fatal error instead,
				// so no exception leaves this method.
				address.Fail(m_addressScorer, ex.Message);
				if (dbObject != null)
					dbObject.SendData(address, API.US);
				if (m_exceptionMessages.Count <= Processor.MAX_ERRORS_PER_OBJECT)
					m_exceptionMessages.Add(string.Format("Error processing record '{0}' - {1}", address.UniqueRef, ex.Message));
			}
			catch (Exception ex2)
			{
				if (m_exceptionMessages.Count <= Processor.MAX_ERRORS_PER_OBJECT)
					m_exceptionMessages.Add(string.Format("Fatal Error processing record '{0}' - {1}", address.UniqueRef, ex2.Message));
			}
		}
	}
}
