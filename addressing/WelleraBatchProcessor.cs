using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Threading;
using com.wellera;
using addressing.APIConfiguration;
using addressing.Core;
using addressing.DataAccess;

namespace addressing
{
	/// <summary>
	/// Sends international records to the cloud batch service: they are written to the cloud input
	/// file, submitted as one job with the configured key, user, password, job name and expiration,
	/// and the results, fetched into the cloud output file, are scored and written out. In table
	/// mode it reads every source record itself; in mixed mode the processor threads add the
	/// international records and Run replaces the database's Finish.
	/// </summary>
	public class WelleraBatchProcessor
	{
		private readonly Configuration m_config;
		private readonly Statistics m_stats;
		private readonly Licence m_licence;
		private Database m_db;
		private readonly object m_inputLock = new object();
		private readonly Dictionary<string, Address> m_addresses = new Dictionary<string, Address>();
		private StreamWriter m_input;

		/// <summary>
		/// Table mode: every source record goes to the service.
		/// </summary>
		public WelleraBatchProcessor(Configuration cfg, Statistics stats, Licence licence)
			: this(cfg, stats, licence, null)
		{
		}

		/// <summary>
		/// Mixed mode: the processor threads add the international records.
		/// </summary>
		public WelleraBatchProcessor(Configuration cfg, Statistics stats, Licence licence, Database db)
		{
			m_config = cfg;
			m_stats = stats;
			m_licence = licence;
			m_db = db;
			m_input = new StreamWriter(cfg.WelleraSettings.CloudInputFile, false, new UTF8Encoding(false));
			m_input.WriteLine(string.Join("\t", CloudBatchClient.InputFields));
		}

		/// <summary>
		/// Adds a record to the cloud input file; called from several threads at once.
		/// </summary>
		public void AddAddressToInputFile(Address address, string country)
		{
			string[] values =
			{
				address.UniqueRef, address.GetInputElement("organisation", "organization", "company"),
				address.GetInputElement("address1", "street"), address.GetInputElement("address2", "street2"), address.GetInputElement("address3"),
				address.GetInputElement("address4"), address.GetInputElement("address5"), address.GetInputElement("address6"),
				address.GetInputElement("address7"), address.GetInputElement("address8"), address.GetInputElement("town", "city", "locality"),
				address.GetInputElement("county", "region", "state"), address.GetInputElement("postcode", "zip"),
				string.IsNullOrEmpty(country) ? m_config.WelleraSettings.DefaultCountry : country
			};
			lock (m_inputLock)
			{
				m_addresses[address.UniqueRef] = address;
				m_input.WriteLine(string.Join("\t", Array.ConvertAll(values, v => v.Replace('\t', ' '))));
			}
		}

		/// <summary>
		/// Runs the job and writes its results, then finishes the database. False when the job
		/// fails.
		/// </summary>
		public bool Run()
		{
			try
			{
				if (m_db == null)
					ReadSource();
				m_input.Close();

				WelleraConfiguration settings = m_config.WelleraSettings;
				CloudBatchClient client = new CloudBatchClient(settings.CloudKey, settings.CloudUsername, settings.CloudPassword);
				string job = client.SubmitJob(settings.CloudJobname, settings.CloudExpiration, settings.CloudInputFile);
				while (client.GetStatus(job) != "Complete")
				{
					if (client.GetStatus(job) == "Unknown")
						throw new Exception("The cloud job " + job + " was lost.");
					Thread.Sleep(1000);
				}
				client.DownloadResults(job, settings.CloudOutputFile);
				WriteResults(settings.CloudOutputFile);
				return true;
			}
			catch (Exception ex)
			{
				DebugLog.WriteLine("Cloud batch failed - {0}", ex.Message);
				return false;
			}
			finally
			{
				if (m_db != null)
					m_db.Finish();
			}
		}

		// Table mode: the source records through the configured database.
		private void ReadSource()
		{
			if (m_config.DatabaseSettings.DatabaseType == DatabaseConfiguration.DatabaseTypes.FoxProDBF)
				m_db = new DatabaseDBF(m_config);
			else
				m_db = new DatabaseSQL(m_config, m_stats, m_licence);

			APIChooser chooser = new APIChooser();
			using (IDataReader reader = m_db.Start(false))
			{
				while (reader.Read())
				{
					Address address = new Address(m_config, reader);
					string country;
					chooser.DetermineAPI(address, out country);
					AddAddressToInputFile(address, country);
				}
			}
		}

		private void WriteResults(string outputFile)
		{
			string[] lines = File.ReadAllLines(outputFile, Encoding.UTF8);
			string[] header = lines[0].Split('\t');
			for (int l = 1; l < lines.Length; l++)
			{
				string[] values = lines[l].Split('\t');
				Address address;
				if (!m_addresses.TryGetValue(values[0], out address))
					continue;

				bool repeat = false;
				m_db.LogRecord(address.UniqueRef, 1, ref repeat);
				if (values[1] == processStatus.STATUS_ERROR.ToString())
				{
					address.Fail(m_config.WelleraSettings.ScoreValidator, values[3]);
				}
				else
				{
					foreach (KeyValuePair<string, FieldDictionary.AddressField> field in WelleraAPI.ResultFields)
					{
						int column = Array.IndexOf(header, field.Key);
						address.OutputElements[field.Value] = column >= 0 && column < values.Length ? values[column] : "";
					}
					address.OutputElements[FieldDictionary.AddressField.ErrorCode] = values[2];
					string[] accuracy = values[2].Split('-');
					address.OutputElements[FieldDictionary.AddressField.Score] = accuracy.Length == 2 ? accuracy[1] : "0";
					address.Score(m_config.WelleraSettings.ScoreValidator);
				}
				m_db.SendData(address, API.International);
				m_db.LogRecord(address.UniqueRef, 0, ref repeat);
			}
		}
	}
}
