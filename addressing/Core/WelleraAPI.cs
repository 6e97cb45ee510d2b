/*
 * Corrects international addresses through the com.wellera native classes, with one session per
 * instance. The constructor reads the data folder from the registry, starts the server and builds
 * one options object and two process lists: the full list, and one with only Geocode for addresses
 * another engine already corrected. ProcessAddress copies the input elements into a native record,
 * runs it, copies the first result's fields into the output elements and scores them;
 * PostProcessAddress sends the address. Finish closes the session and destroys the native objects,
 * so the instance must not be used afterwards.
 */
using System;
using System.Collections.Generic;
using com.wellera;
using addressing.APIConfiguration;
using addressing.DataAccess;
using addressing.Scoring;
using Microsoft.Win32;
using static addressing.APIConfiguration.FieldDictionary;

namespace addressing.Core
{
	/// <summary>
	/// The international engine, through the com.wellera classes. Its reference data lies in the
	/// folder that the registry key "addressIT International" names. One engine session per
	/// processor thread.
	/// </summary>
	public class WelleraAPI : IAddressingAPI
	{
		/// <summary>
		/// The output fields the geocoding gives (mapping names, exact case).
		/// </summary>
		public static string[] GeocodeFields = { "Latitude", "Longitude" };

		/// <summary>
		/// The engine's result fields and the output elements they fill.
		/// </summary>
		internal static readonly KeyValuePair<string, AddressField>[] ResultFields =
		{
			new KeyValuePair<string, AddressField>("Address1", AddressField.Address1),
			new KeyValuePair<string, AddressField>("Address2", AddressField.Address2),
			new KeyValuePair<string, AddressField>("Premise", AddressField.Premise),
			new KeyValuePair<string, AddressField>("Thoroughfare", AddressField.Thoroughfare),
			new KeyValuePair<string, AddressField>("Locality", AddressField.Town),
			new KeyValuePair<string, AddressField>("AdministrativeArea", AddressField.Region),
			new KeyValuePair<string, AddressField>("PostalCode", AddressField.Postcode),
			new KeyValuePair<string, AddressField>("CountryName", AddressField.Country),
			new KeyValuePair<string, AddressField>("ISO3166-2", AddressField.ISO3166_2),
			new KeyValuePair<string, AddressField>("ISO3166-3", AddressField.ISO3166_3),
			new KeyValuePair<string, AddressField>("ISO3166-N", AddressField.ISO3166_N),
			new KeyValuePair<string, AddressField>("Latitude", AddressField.Latitude),
			new KeyValuePair<string, AddressField>("Longitude", AddressField.Longitude),
		};

		/// <summary>
		/// A message is added only while the list holds no more than
		/// Processor.MAX_ERRORS_PER_OBJECT entries.
		/// </summary>
		private readonly List<string> m_exceptionMessages = new List<string>();
		private readonly WelleraConfiguration m_settings;
		private readonly Scorer m_addressScorer;
		private readonly solbelixServer m_server;
		private readonly solbelixProcessOptions m_options;
		private readonly solbelixProcessList m_processList;
		/// <summary>
		/// Holds only the Geocode process and is used when geocodeOnly is true.
		/// </summary>
		private readonly solbelixProcessList m_geocodeList;
		/// <summary>
		/// Counts addresses whose PostProcessAddress finished without an exception.
		/// </summary>
		private int m_processedCount;

		public static IAddressingAPI Create(APIConfiguration.Configuration cfg)
		{
			return new WelleraAPI(cfg);
		}

		private WelleraAPI(APIConfiguration.Configuration cfg)
		{
			m_settings = cfg.WelleraSettings;
			m_addressScorer = m_settings.ScoreValidator;

			// An 8-byte pointer means a 64-bit process, which must read the 32-bit view of the key
			// under Wow6432Node.
			string keyName = IntPtr.Size == 8 ? @"SOFTWARE\Wow6432Node\addressIT International" : @"SOFTWARE\addressIT International";
			RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName);
			if (key == null)
				throw new Exception("International Addressing data path not found in registry");

			m_server = solbelixServer.create();
			// The || stops at the first failing step, so open runs only after init succeeds;
			// either failure aborts construction with the server's last error.
			if (m_server.init(key.GetValue("").ToString()) != processStatus.STATUS_OK || m_server.open() != processStatus.STATUS_OK)
				throw new Exception("International Addressing failed to initialize. " + m_server.getLastError());

			m_options = solbelixProcessOptions.create();
			// Each option is passed as text: enum names such as "Upper", booleans as "True" or
			// "False", and numbers in decimal.
			m_options.set("OutputCasing", m_settings.OutputCasing.ToString());
			m_options.set("ConfidenceThreshold", m_settings.ConfidenceThreshold.ToString());
			m_options.set("MinimumMatchscore", m_settings.MinimumMatchscore.ToString());
			m_options.set("MinimumPostcode", m_settings.MinimumPostcode.ToString());
			m_options.set("FieldNameWeight", m_settings.FieldNameWeight);
			m_options.set("VerifyOrganization", m_settings.VerifyOrganization.ToString());
			m_options.set("IntelligentScoring", m_settings.IntelligentScoring.ToString());

			m_processList = solbelixProcessList.create();
			// Verify is added first and Geocode last, with SERP, CASS and AMAS in between when
			// enabled; all of them share m_options.
			m_processList.add("Verify", m_options);
			if (m_settings.SERP)
				m_processList.add("SERP", m_options);
			if (m_settings.CASS)
				m_processList.add("CASS", m_options);
			if (m_settings.AMAS)
				m_processList.add("AMAS", m_options);
			m_processList.add("Geocode", m_options);

			m_geocodeList = solbelixProcessList.create();
			m_geocodeList.add("Geocode", m_options);
		}

		public List<string> ExceptionMessages
		{
			get { return m_exceptionMessages; }
		}

		public int ProcessedCount
		{
			get { return m_processedCount; }
		}

		/// <summary>
		/// geocodeOnly: only the geocode fields are written (the address is another engine's
		/// result), and nothing is sent.
		/// </summary>
		public bool ProcessAddress(Address address, string country, Database dbObject, bool isFatalRecord, bool geocodeOnly)
		{
			// The native input and result are created on each call and destroyed in finally, on
			// success, early return and failure alike.
			solbelixInputRecord input = solbelixInputRecord.create();
			solbelixProcessResult result = solbelixProcessResult.create();
			try
			{
				if (isFatalRecord)
				{
					throw new Exception("A fatal exception was encountered whilst processing the record.");
				}

				input.set("Organization", address.GetInputElement("organisation", "organization", "company"));
				// Address1 to Address8 come from address1..address8; Address1 falls back to street
				// and Address2 to street2, while the others have no fallback and get "" when
				// missing.
				for (int line = 1; line <= 8; line++)
					input.set("Address" + line, address.GetInputElement("address" + line, line == 1 ? "street" : line == 2 ? "street2" : "address" + line));
				input.set("Locality", address.GetInputElement("town", "city", "locality"));
				input.set("AdministrativeArea", address.GetInputElement("county", "region", "state"));
				input.set("PostalCode", address.GetInputElement("postcode", "zip"));
				input.set("Country", string.IsNullOrEmpty(country) ? m_settings.DefaultCountry : country);

				// Only STATUS_ERROR counts as a failure; any other status goes on to read the
				// result.
				if (m_server.process(input, geocodeOnly ? m_geocodeList : m_processList, result) == processStatus.STATUS_ERROR)
					throw new Exception(result.getLastError());

				foreach (KeyValuePair<string, AddressField> field in ResultFields)
				{
					// A geocode-only run writes just the GeocodeFields entries, so the other
					// engine's corrected fields stay; with no result record each written field
					// becomes "".
					if (!geocodeOnly || Array.IndexOf(GeocodeFields, field.Key) >= 0)
						address.OutputElements[field.Value] = result.getCount() == 0 ? "" : result.getField(0, field.Key);
				}
				// Returning here leaves ErrorCode, Score and the score info as the earlier engine
				// set them.
				if (geocodeOnly)
					return true;

				address.OutputElements[AddressField.ErrorCode] = result.getAccuracyCode();
				string[] accuracy = result.getAccuracyCode().Split('-');
				// The score is the part after the hyphen when the accuracy code splits into
				// exactly two parts: "XX-95" gives "95", while a code with no hyphen or with two
				// gives "0".
				address.OutputElements[AddressField.Score] = accuracy.Length == 2 ? accuracy[1] : "0";
				address.Score(m_addressScorer);
				return true;
			}
			catch (Exception ex)
			{
				HandleProcessingException(ex, address, dbObject);
				return false;
			}
			finally
			{
				solbelixInputRecord.destroy(input);
				solbelixProcessResult.destroy(result);
			}
		}

		public void PostProcessAddress(Address address, Database dbObject)
		{
			try
			{
				if (dbObject != null)
				{
					dbObject.SendData(address, API.International);
				}

				++m_processedCount;
			}
			catch (Exception ex)
			{
				HandleProcessingException(ex, address, dbObject);
			}
		}

		/// <summary>
		/// Ends the session and releases the native objects.
		/// </summary>
		public void Finish(Database dbObject)
		{
			// Close comes before shutdown, and the lists and options are destroyed before the
			// server that used them.
			m_server.close();
			m_server.shutdown();
			solbelixProcessList.destroy(m_processList);
			solbelixProcessList.destroy(m_geocodeList);
			solbelixProcessOptions.destroy(m_options);
			solbelixServer.destroy(m_server);
		}

		private void HandleProcessingException(Exception ex, Address address, Database dbObject)
		{
			try
			{
				// Fail gives the address no passing level, so the row sent carries its source
				// values; if Fail or SendData throws, the inner catch logs a fatal error instead.
				address.Fail(m_addressScorer, ex.Message);
				if (dbObject != null)
					dbObject.SendData(address, API.International);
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
