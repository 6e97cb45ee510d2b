/*
 * Runs one worker thread that processes one address at a time, handed over through two
 * ManualResetEvents. ProcessAddress stores the address, clears FreeEvent and signals the process
 * event; the worker chooses an API, runs it, logs the record and sets FreeEvent again. The
 * constructor decides from the licence and configuration which APIs are enabled and creates an
 * IAddressingAPI object for each. International addresses go to the batch processor instead when
 * one is supplied. Calls run Start, then ProcessAddress each time FreeEvent is set, then Finish or
 * Abort, after which the counts and error properties can be read.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using addressing.Core;
using addressing.DataAccess;
using addressing.APIConfiguration;

namespace addressing
{
	public class ProcessorThread
	{
		private bool m_maxErrorLimitHit;
		/// <summary>
		/// Written by the calling thread in ProcessAddress and read by the worker; the two events
		/// order these accesses.
		/// </summary>
		private Address m_currentAddress;            
		private Configuration m_config;
		/// <summary>
		/// Enabled means licensed and switched on in settings, disabled means licensed but switched
		/// off, and an unlicensed API is neither; routing uses this to tell an unlicensed API from
		/// one that is turned off.
		/// </summary>
		private bool m_enabledUK;
		private bool m_enabledUS;
		private bool m_enabledInt;
		private bool m_enabledIntForUK;
		private bool m_enabledIntForUS;
		private bool m_disabledUK;
		private bool m_disabledUS;
		/// <summary>
		/// Stays unset until Start; the worker sets it whenever it is ready for the next address,
		/// including after an exception.
		/// </summary>
		private ManualResetEvent m_freeEvent = new ManualResetEvent(false);
		private ManualResetEvent m_processEvent = new ManualResetEvent(false);
		/// <summary>
		/// Holds only the APIs created in the constructor; there is no International entry when a
		/// batch processor is supplied.
		/// </summary>
		private Dictionary<API, IAddressingAPI> m_apiDictionary;
		private Database m_dbObj;
		private ManualResetEvent m_endEvent;
		private Thread m_thread;
		private List<string> m_exceptionMessages = new List<string>();
		private Exception m_threadException;
        /// <summary>
        /// When not null, international addresses are appended to its input file rather than
        /// processed by an API object here.
        /// </summary>
        private WelleraBatchProcessor m_welleraBP;

		public int ProcessedCount
		{
			get { return GetProcessedCount(); }
		}

		public List<string> ExceptionMessages
		{
			get { return m_exceptionMessages;  }
		}

		public ManualResetEvent FreeEvent
		{
			get { return m_freeEvent; }
		}

		public Exception ThreadException
		{
			get { return m_threadException; }
		}

		public bool MaxErrorLimitHit
		{
			get { return m_maxErrorLimitHit; }
		}

		public ProcessorThread(Configuration config, Database databaseObject, ManualResetEvent endEvent, Statistics stats, Licence licence, WelleraBatchProcessor welleraBP)
		{
			m_config = config;
			m_dbObj = databaseObject;
			m_endEvent = endEvent;
            m_welleraBP = welleraBP;

            m_enabledUK = licence.UKAddr && m_config.GBSettings.Enabled;
            m_disabledUK = licence.UKAddr && !m_config.GBSettings.Enabled;
			m_enabledUS = licence.USAddr && m_config.DatatechSettings.Enabled;
			m_disabledUS = licence.USAddr && !m_config.DatatechSettings.Enabled;
			m_enabledInt = licence.IntAddr && m_config.WelleraSettings.Enabled;

			if (!m_enabledUK && !m_enabledUS && !m_enabledInt)
			{
				throw new Exception("No addressing APIs have been enabled");
			}

			// Applies only when a licensed API is switched off and international is not enabled.
			// For example, UK licensed but disabled, default UK and international off throws here.
			if ((m_disabledUK || m_disabledUS) && !m_enabledInt)
			{
				if ((config.CommonAPISettings.DefaultAPI == API.UK && !m_enabledUK)
					|| (config.CommonAPISettings.DefaultAPI == API.US && !m_enabledUS))
				{
					throw new Exception("The default addressing API cannot be disabled");
				}
			}
                                    
			// International stands in for UK when UK is unlicensed, or when it is licensed,
			// switched off and EnabledForUK is set. With UK licensed, switched off and
			// EnabledForUK false, this is false and UK addresses are skipped.
			m_enabledIntForUK = (m_enabledInt && (!licence.UKAddr || (m_disabledUK && m_config.WelleraSettings.EnabledForUK)));
			m_enabledIntForUS = (m_enabledInt && (!licence.USAddr || (m_disabledUS && m_config.WelleraSettings.EnabledForUS)));

			m_apiDictionary = new Dictionary<API,IAddressingAPI>();
			if (m_enabledUK)
			{
                m_apiDictionary.Add(API.UK, new MatchcodeAPI(m_config, stats));
            }
			if (m_enabledUS)
            {
                m_apiDictionary.Add(API.US, new DatatechAPI(m_config));
            }
			if (m_enabledInt)
			{
                if ((m_welleraBP == null))
                {
                    m_apiDictionary.Add(API.International, WelleraAPI.Create(m_config));
                }
			}

			// The thread is only created here; it does not run until Start.
			m_thread = new Thread(new ThreadStart(this.ThreadFunc));
		}

		/// <summary>
		/// Only one address slot exists, so callers wait for FreeEvent before handing over the next
		/// address.
		/// </summary>
		public void ProcessAddress(Address address)
		{
			m_currentAddress = address;
			// FreeEvent is cleared before the process event is set, so a caller waiting on it
			// cannot see the worker as free before it takes the address.
			m_freeEvent.Reset();
			m_processEvent.Set();
		}

		public void Start()
		{
			m_thread.Start();
			// Setting FreeEvent after starting the thread lets the caller hand over the first
			// address.
			m_freeEvent.Set();
		}

		public void Abort()
		{
            m_thread.Abort();
			CollectExceptions();
		}

		/// <summary>
		/// Waits for the thread, which returns once the end event given to the constructor is
		/// signalled or after an exception, then calls Finish on each API with the database.
		/// </summary>
		public void Finish()
		{
			if (m_thread.IsAlive)
            {
                m_thread.Join();
            }

            foreach (API api in m_apiDictionary.Keys)
            {
                m_apiDictionary[api].Finish(m_dbObj);
            }

            CollectExceptions();
        }

		private void ThreadFunc()
		{
			DebugLog.WriteLine("ProcessorThread {0} started", Thread.CurrentThread.ManagedThreadId);
			try
			{
				// WaitAny returns the lowest signalled index, so an address that is waiting is
				// processed before the end event is honoured.
				WaitHandle[] handles = { m_processEvent, m_endEvent };
				APIChooser chooser = new APIChooser();
				bool outputGeocodeFields = AreGeocodeFieldsBeingOutput();

                int timeouts = 0;
                
				while (true)
				{	
					int result;
						
                    // A ten-second timeout only logs a count and waits again.
                    result = WaitHandle.WaitAny(handles, 10000);


					if (result == WaitHandle.WaitTimeout)
					{
						DebugLog.WriteLine("ProcessorThread {0}: Timeout {1}",
							Thread.CurrentThread.ManagedThreadId, ++timeouts);
					}
					else if (result == 1)
					{
						return;
					}
					else if (m_currentAddress == null)
					{
						// Thrown inside the try, so it ends the thread and is kept in
						// ThreadException.
						throw new Exception("The current address to be processed is null.");
					}
					else
					{
						bool isRepeat = false;

						// BreakIDs are matched against the lowercased UniqueRef, while FatalIDs
						// below use it unchanged.
						if (m_config.DebugSettings.BreakIDs.Count > 0 && 
								m_config.DebugSettings.BreakIDs.Contains(m_currentAddress.UniqueRef.ToLower()))
						{
							System.Windows.Forms.MessageBox.Show(String.Format("Break on ID {0}", m_currentAddress.UniqueRef));
						}

						// The call fills isRepeat, which later gates the fatal test and is passed
						// to the API.
						m_dbObj.LogRecord(m_currentAddress.UniqueRef, 1, ref isRepeat);

						if (!isRepeat && m_config.DebugSettings.FatalIDs.Count > 0 &&
							m_config.DebugSettings.FatalIDs.Contains(m_currentAddress.UniqueRef))
						{
							throw new Exception("fatal exception test");
						}

						string country;
						API api = chooser.DetermineAPI(m_currentAddress, out country);

						switch (api)
						{
							// An unknown country goes to International when that is enabled;
							// otherwise it stays Unknown for the default choice below.
							case API.Unknown:
								if (m_enabledInt)
								{
									api = API.International;
								}
								break;


							// If UK is not enabled, International is tried first. US is used only
							// when UK is unlicensed rather than switched off. Otherwise the
							// address is released without processing and without the second
							// LogRecord call.
							case API.UK:
								if (!m_enabledUK)
								{
									if (m_enabledIntForUK)
									{
										api = API.International;
									}
									else if (m_enabledUS && !m_disabledUK)
									{
										api = API.US;
									}
									else
									{
										m_processEvent.Reset();
										m_freeEvent.Set();
										continue;   // skip to next loop
									}
								}
								break;

							case API.US:
								if (!m_enabledUS)
								{
									if (m_enabledIntForUS)
									{
										api = API.International;
									}
									else if (m_enabledUK && !m_disabledUS)
									{
										api = API.UK;
									}
									else
									{
										m_processEvent.Reset();
										m_freeEvent.Set();
										continue;   // skip to next loop
									}
								}
								break;

							// A disabled International becomes Unknown and falls through to the
							// default choice below.
							case API.International:
								if (!m_enabledInt)
								{
									api = API.Unknown;
								}
								break;
						}


						// Fallback order is the configured default if enabled, then UK, US and
						// International; the constructor ensures at least one is enabled, so an
						// API is always chosen here.
						if (api == API.Unknown)
						{
							// chooser couldn't determine API
							if (m_config.CommonAPISettings.DefaultAPI == API.UK && m_enabledUK)
							{
								api = API.UK;
							}
							else if (m_config.CommonAPISettings.DefaultAPI == API.US && m_enabledUS)
							{
								api = API.US;
							}
							else if (m_enabledUK)
							{
								api = API.UK;
							}
							else if (m_enabledUS)
							{
								api = API.US;
							}
							else if (m_enabledInt)
							{
								api = API.International;
							}
						}

                        // Queued addresses get no ProcessAddress or PostProcessAddress call here.
                        if (api == API.International && m_welleraBP != null)
                        {
                            m_welleraBP.AddAddressToInputFile(m_currentAddress, country);
                        }
                        else if (m_apiDictionary[api].ProcessAddress(m_currentAddress, country, m_dbObj, isRepeat, false))
						{
							// Only US results are extended, and only when an International API
							// object exists and a geocode field is mapped. A copy built from the
							// current output is processed with no database, and its output
							// elements are added to the current address.
							if (api != API.International
								&& api != API.UK
								&& m_apiDictionary.ContainsKey(API.International)
								&& outputGeocodeFields)
							{
								Address geoAddress = new Address(m_config);
								geoAddress.CopyOutputToInput(m_currentAddress);
								m_apiDictionary[API.International].ProcessAddress(geoAddress, country, null, false, true);
								foreach (KeyValuePair<APIConfiguration.FieldDictionary.AddressField, string> kv in geoAddress.OutputElements)
								{
									m_currentAddress.OutputElements.Add(kv.Key, kv.Value);
								}
							}

                            m_apiDictionary[api].PostProcessAddress(m_currentAddress, m_dbObj);
						}

                        m_dbObj.LogRecord(m_currentAddress.UniqueRef, 0, ref isRepeat);

						// The process event is reset before FreeEvent is set, so the next WaitAny
						// does not reprocess the same address.
						m_processEvent.Reset();
						m_freeEvent.Set();
					}
				}
			}
			catch (Exception ex)
			{
				// FreeEvent is set so a caller waiting for the worker is released; the thread then
				// exits.
				m_threadException = ex;
				m_processEvent.Reset();
				m_freeEvent.Set();
			}

            DebugLog.WriteLine("ProcessorThread {0} exited", Thread.CurrentThread.ManagedThreadId);
        }

		/// <summary>
		/// Called by both Abort and Finish; each call appends the API and database messages to the
		/// list again.
		/// </summary>
		private void CollectExceptions()
		{
			foreach (API api in m_apiDictionary.Keys)
			{
				m_exceptionMessages.AddRange(m_apiDictionary[api].ExceptionMessages);
			}
			m_exceptionMessages.AddRange(m_dbObj.ExceptionMessages);

			// The limit is checked per object, not on the total; two APIs each one error below
			// MAX_ERRORS_PER_OBJECT do not trip it.
			bool apiLimitHit = false;
			foreach (API api in m_apiDictionary.Keys)
			{
				// MAX_ERRORS_PER_OBJECT errors from any one API or from the database sets the max error flag.
				if (m_apiDictionary[api].ExceptionMessages.Count >= Processor.MAX_ERRORS_PER_OBJECT)
				{
					apiLimitHit = true;
				}
			}

			m_maxErrorLimitHit =
				(apiLimitHit || m_dbObj.ExceptionMessages.Count >= Processor.MAX_ERRORS_PER_OBJECT);
		}

		/// <summary>
		/// Sums only the API objects' counts, so addresses queued to the batch processor are not
		/// counted here.
		/// </summary>
		private int GetProcessedCount()
		{
			int count = 0;

			foreach (API api in m_apiDictionary.Keys)
			{
				count += m_apiDictionary[api].ProcessedCount;
			}
			return count;
		}

		/// <summary>
		/// Computed once when the thread starts; true if any output column's corrected mappings
		/// name a field in WelleraAPI.GeocodeFields.
		/// </summary>
		private bool AreGeocodeFieldsBeingOutput()
		{
			foreach (OutputColumn oc in m_config.DatabaseSettings.OutputSettings.OutputColumns)
			{
				foreach (string s in oc.CorrectedMappings)
				{
					if (Array.IndexOf(WelleraAPI.GeocodeFields, s) >= 0)
					{
						return true;
					}
				}
			}

			return false;
		}
	}
}
