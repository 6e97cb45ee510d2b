/*
 * Loads an XML file from the given path and fills the read-only settings below from its ncoa root:
 * input files, an output file, optional log settings, optional list processor and mailer details,
 * and options. Parse must run before the properties hold anything. It returns false when the root,
 * input or output element is missing, when a file element is empty, or when output holds an
 * element it does not expect. Option values that do not convert make Convert throw instead of
 * returning false.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace addressing
{
	public class NCOAConfig
	{
		public NCOAConfig()
		{
		}

		private List<string> m_inputFiles = new List<string>();
		public List<string> InputFiles
		{
			get { return m_inputFiles; }
		}

		private string m_outputFile;
		public string OutputFile
		{
			get { return m_outputFile; }
		}

		private string m_logConnectionString;
		public string LogConnectionString
		{
			get { return m_logConnectionString; }
		}

		private string m_logTableName;
		public string LogTableName
		{
			get { return m_logTableName; }

		}

		private string m_logProcID;
		public string LogProcID
		{
			get { return m_logProcID; }
		}

		private string m_listProcessorName;
		public string ListProcessorName
		{
			get { return m_listProcessorName; }
		}

		private string m_listProcessorStreet;
		public string ListProcessorStreet
		{
			get { return m_listProcessorStreet; }
		}

		private string m_listProcessorLastLine;
		public string ListProcessorLastLine
		{
			get { return m_listProcessorLastLine; }
		}

		private string m_listProcessorTelephone;
		public string ListProcessorTelephone
		{
			get { return m_listProcessorTelephone; }
		}

		private string m_mailerName;
		public string MailerName
		{
			get { return m_mailerName; }
		}

		private string m_mailerStreet;
		public string MailerStreet
		{
			get { return m_mailerStreet; }
		}

		private string m_mailerLastLine;
		public string MailerLastLine
		{
			get { return m_mailerLastLine; }

		}

		private string m_mailerTelephone;
		public string MailerTelephone
		{
			get { return m_mailerTelephone; }
		}

		private bool m_useMixed = true;
		public bool UseMixed
		{
			get { return m_useMixed; }
		}

		private bool m_useAlias;
		public bool UseAlias
		{
			get { return m_useAlias; }
		}

		private int m_timeout;
		public int Timeout
		{
			get { return m_timeout; }
		}

		private int m_retries;
		public int Retries
		{
			get { return m_retries; }
		}

		public bool Parse(string config)
		{
			XmlDocument doc = new XmlDocument();
			// With no resolver, external resources such as DTDs are not fetched while the document
			// loads.
			doc.XmlResolver = null;
			// The string is treated as a file path or URI, not as XML text.
			doc.Load(config);
			XmlElement root = doc["ncoa"];
			if (root == null)
				return false;

			// do the input node
			XmlElement inputNode = root["input"];
			if (inputNode == null)
				return false;

			XmlElement inputFile;

			// Every later sibling is taken as an input file, whatever its name, and the cast
			// requires each one to be an element. For example, two file elements holding a and b
			// give the list [a, b].
			for (inputFile = inputNode["file"]; inputFile != null; inputFile = (XmlElement)inputFile.NextSibling)
			{
				// Names added before an empty file element stay in the list even though Parse
				// returns false.
				if (string.IsNullOrEmpty(inputFile.InnerText))
					return false;

				m_inputFiles.Add(inputFile.InnerText);
			}

			if (m_inputFiles.Count == 0)
				return false;

			// do the output node
			XmlElement outputNode = root["output"];

			if (outputNode == null)
				return false;

			// If more than one file element appears, the last one wins.
			foreach (XmlNode node in outputNode.ChildNodes)
			{
				switch (node.Name)
				{
					case "file":
						if (string.IsNullOrEmpty(node.InnerText))
							return false;

						m_outputFile = node.InnerText;
						break;
					case "log":
						XmlElement connectionString = node["connectionString"];
						m_logConnectionString = connectionString.InnerText;

						// The attribute's value goes through bool.Parse, which accepts only true
						// or false in any case and throws on anything else.
						XmlAttribute attr = connectionString.Attributes["encrypted"];
						if (attr != null)
						{
							if (bool.Parse(attr.Value))
							{
								m_logConnectionString = Utils.DecryptConnectionString(m_logConnectionString);
							}
						}

						m_logTableName = node["table"].InnerText;
						m_logProcID = node["proc"].InnerText;
						break;
					default:
						return false;
				}
			}

			XmlElement customerInfo = root["customerInfo"];
			if (customerInfo != null)
			{
				// A listProcessor or mailer element must contain all four children, since each
				// child's InnerText is read directly.
				XmlElement listProcessor = customerInfo["listProcessor"];
				if (listProcessor != null)
				{
					m_listProcessorName = listProcessor["name"].InnerText;
					m_listProcessorStreet = listProcessor["street"].InnerText;
					m_listProcessorLastLine = listProcessor["lastLine"].InnerText;
					m_listProcessorTelephone = listProcessor["telephone"].InnerText;
				}

				XmlElement mailerInfo = customerInfo["mailer"];
				if (mailerInfo != null)
				{
					m_mailerName = mailerInfo["name"].InnerText;
					m_mailerStreet = mailerInfo["street"].InnerText;
					m_mailerLastLine = mailerInfo["lastLine"].InnerText;
					m_mailerTelephone = mailerInfo["telephone"].InnerText;
				}
			}

			// do the options
			XmlElement options = root["options"];
			// When options is absent, UseMixed stays true, UseAlias stays false, and Timeout and
			// Retries stay 0.
			if (options != null)
			{
				m_useMixed = Convert.ToBoolean(options["useMixed"].InnerText);
				m_useAlias = Convert.ToBoolean(options["useAlias"].InnerText);
				m_timeout = Convert.ToInt32(options["timeout"].InnerText);
				m_retries = Convert.ToInt32(options["retries"].InnerText);
			}

			return true;
		}

	}
}
