using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using addressing.APIConfiguration;
using addressing.Core;

namespace addressing.Server
{
	/// <summary>
	/// Serves single addresses to the host program over standard input and output: each request
	/// line holds tab-separated name=value input elements; each answer line the tab-separated
	/// name=value output elements, with the error code and score (and ErrorMessage when the
	/// address failed). It ends at the end of input or when the parent process exits.
	/// </summary>
	public class Server : IDisposable
	{
		private readonly Configuration m_config;
		private readonly int? m_parentID;
		private readonly Dictionary<API, IAddressingAPI> m_apis = new Dictionary<API, IAddressingAPI>();

		/// <summary>
		/// Creates an engine for each API the configuration enables.
		/// </summary>
		public Server(Configuration cfg, Statistics stats, int? parentID)
		{
			m_config = cfg;
			m_parentID = parentID;
			if (cfg.GBSettings.Enabled)
				m_apis.Add(API.UK, new MatchcodeAPI(cfg, stats));
			if (cfg.DatatechSettings.Enabled)
				m_apis.Add(API.US, new DatatechAPI(cfg));
			if (cfg.WelleraSettings.Enabled)
				m_apis.Add(API.International, WelleraAPI.Create(cfg));
		}

		public void Run()
		{
			System.Diagnostics.Process parent = m_parentID == null ? null : System.Diagnostics.Process.GetProcessById(m_parentID.Value);
			var requests = new BlockingCollection<string>();
			var reader = new Thread(() =>
			{
				string line;
				while ((line = Console.In.ReadLine()) != null)
					requests.Add(line);
				requests.CompleteAdding();
			});
			reader.IsBackground = true;
			reader.Start();

			APIChooser chooser = new APIChooser();
			while (!requests.IsCompleted)
			{
				string request;
				if (requests.TryTake(out request, 100))
				{
					Console.Out.WriteLine(Answer(chooser, request));
					Console.Out.Flush();
				}
				else if (parent != null && parent.HasExited)
				{
					break;
				}
			}
		}

		private string Answer(APIChooser chooser, string request)
		{
			Address address = new Address(m_config);
			foreach (string element in request.Split('\t'))
			{
				int equals = element.IndexOf('=');
				if (equals > 0)
					address.SetInputElement(element.Substring(0, equals).Trim(), element.Substring(equals + 1).Trim());
			}

			string country;
			API api = chooser.DetermineAPI(address, out country);
			if (!m_apis.ContainsKey(api))
			{
				// An address of no enabled engine's country goes to the default, or to the first
				// engine enabled.
				api = m_apis.ContainsKey(m_config.CommonAPISettings.DefaultAPI) ? m_config.CommonAPISettings.DefaultAPI : new List<API>(m_apis.Keys)[0];
			}

			IAddressingAPI engine = m_apis[api];
			int errors = engine.ExceptionMessages.Count;
			if (engine.ProcessAddress(address, country, null, false, false))
				engine.PostProcessAddress(address, null);

			StringBuilder answer = new StringBuilder();
			answer.Append("AddressingEngine=").Append(APIConverter.APIToString(api));
			foreach (FieldDictionary.AddressField field in Enum.GetValues(typeof(FieldDictionary.AddressField)))
			{
				if (address.OutputElements.ContainsKey(field) || field == FieldDictionary.AddressField.ErrorCode || field == FieldDictionary.AddressField.Score)
					answer.Append('\t').Append(field).Append('=').Append(Clean(address.GetOutputElement(field)));
			}
			answer.Append("\tPassingLevel=").Append(address.ScoreInfo.PassingLevel);
			if (engine.ExceptionMessages.Count > errors)
				answer.Append("\tErrorMessage=").Append(Clean(engine.ExceptionMessages[engine.ExceptionMessages.Count - 1]));
			return answer.ToString();
		}

		private static string Clean(string value)
		{
			return value.Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');
		}

		public void Dispose()
		{
			foreach (IAddressingAPI engine in m_apis.Values)
				engine.Finish(null);
		}
	}
}
