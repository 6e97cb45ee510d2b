using System;
using System.Text;
using System.Threading;
using System.Data;
using System.Diagnostics;
using addressing.Core;
using addressing.APIConfiguration;
using System.IO;
using System.Collections.Generic;

namespace addressing
{
    public class Processor
    {
        #region Members
        /// <summary>
        /// MAX_ERRORS_PER_OBJECT is the cap on errors recorded per object.
        /// </summary>
        public const int MAX_ERRORS_PER_OBJECT = 200;

        bool m_areAllThreadsRunning;
        readonly Configuration m_config;
        readonly Statistics m_stats;
        readonly int? m_parent;
        readonly bool m_matchITCall;
        readonly Licence m_licence;
        DataAccess.Database m_dbObject;
        ManualResetEvent m_endProcessEvent;
        ProcessorThread[] m_processorThreads;
        WaitHandle[] m_threadHandles;
        int m_processedCount;
        int m_totalCount;
        List<string> m_exceptionMessages = new List<string>();
        FileInfo m_fiExceptionsStore;
        Mutex m_cancellationMutex;
        WelleraBatchProcessor m_welleraBP;
        #endregion

        #region Properties
        public Statistics Stats
        {
            get { return m_stats; }
        }

        public Configuration Config
        {
            get { return m_config; }
        }

        public int TotalCount
        {
            get { return m_totalCount; }
        }

        public int ProcessedCount
        {
            get { return m_processedCount; }
        }
        #endregion

        #region Construction
        public Processor(Configuration config, Statistics stats, int? parent, bool matchITCall, Licence licence)
        {
            m_config = config;
            m_stats = stats;
			m_parent = parent;
            m_matchITCall = matchITCall;
            m_licence = licence;
            m_welleraBP = null;
            Initialise();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Runs the Processor sets up the required threads and process them until the all the available Records have been processed.
        /// </summary>
        /// <exception cref="Exception">Thrown if there is an error in the Processor or any of its threads.</exception>
        public void Run()
        {
            // Every failure, including cancellation and the parent exiting, is rethrown wrapped in
            // one exception with a "Processor Error" prefix.
            try
            {
                // Get previous exceptions.
                RetrieveExceptions();

                // Capture the tick count for timing.
                int tickCount = Environment.TickCount;

                // Setup Processing Statistics
                m_processedCount = 0;
                m_totalCount = m_dbObject.GetTotalRecordCount(); 
                Process matchITParent = null; // Monitor the parent.

                // Get the parent process to monitor.
                if (m_parent != null) matchITParent = Process.GetProcessById(m_parent.Value);

                ProgressLog pLog = new ProgressLog(this);
                pLog.Start();
                // Start the Processing Threads
                if (m_config.IsRespawn)
                    m_processorThreads[0].Start();
                else
                {
                    foreach (ProcessorThread processorThread in m_processorThreads)
                        processorThread.Start();
                }

                // Get the address data reader.
                bool processTiger = (m_licence.USAddr && m_config.DatatechSettings.TigerData.Enabled);
                using (IDataReader dataReader = m_dbObject.Start(processTiger))
                {
                    // Load and process addresses.
                    while (dataReader.Read())
                    {
                        // Create a new address and add it for validation.
                        Address address = new Address(m_config, dataReader);
                        if (m_config.IsRespawn)
                        {
                            // In respawn mode only thread 0 starts at first. The rest start once
                            // the database reports its first block done, and
                            // m_areAllThreadsRunning makes sure they are started only once.
                            if (m_dbObject.FirstBlockProcessed && !m_areAllThreadsRunning)
                            {
                                for (int threadIndex = 1; threadIndex < m_processorThreads.Length; threadIndex++)
                                    m_processorThreads[threadIndex].Start();
                               
                                m_areAllThreadsRunning = true;
                            }
                        }

                        // Check for any thread exceptions.
                        foreach (ProcessorThread processorThread in m_processorThreads)
                        {
                            // A fault in a worker thread is picked up here, before the next record
                            // is handed out. The catch block then aborts every thread and persists
                            // its messages.
                            if (processorThread.ThreadException != null)
                                throw new Exception("An error occured in a processor thread", processorThread.ThreadException);
                        }

                        // Wait for a thread to process the next address.
                        int freeThreadIndex = WaitHandle.WaitAny(m_threadHandles);
                        m_processorThreads[freeThreadIndex].ProcessAddress(address);
                        m_processedCount++;

						// Write status to the debug window and progress displays.
						if (m_processedCount % 1000 == 0)
						{
							// Elapsed time is in whole seconds from TickCount. In the first second
							// it is 0, so the rate is skipped to avoid dividing by zero. For
							// example, 5000 records at 4s gives 1250/sec.
							int elapsed = (Environment.TickCount - tickCount) / 1000;
							if (elapsed != 0)
							{
								int rate = (int)Math.Round((double)m_processedCount / elapsed);
								DebugLog.WriteLine("Processed {0} Addresses @ {1}s ({2}/sec)", m_processedCount, elapsed, rate);
							}
							else
								DebugLog.WriteLine("Processed {0} Addresses @ {1}s", m_processedCount, elapsed);
						}

						// Check for process cancel.
						if (m_processedCount % 100 == 0)
						{
							// Cancellation is polled every 100 records to limit the cost of
							// touching the mutex.
							if (IsProcessCancelled()) throw new Exception("The process was cancelled.");
						}

                        // WaitForExit(0) polls without blocking. It is checked on every record so
                        // the run stops soon after the parent process goes away.
                        if (matchITParent != null && matchITParent.WaitForExit(0))
                            throw new Exception("The parent process has exited.");
                    }

                    // Finish the data access.
                    dataReader.Close();
                }

                DebugLog.WriteLine("Processing finished");

                // Make sure that everything is written to the log.
                m_endProcessEvent.Set();

                bool maxErrorsHit = false;

				// Clean up.
				for (int count = 0; count < m_processorThreads.Length; count++)
				{
					// Finish the process thread.
					m_processorThreads[count].Finish();

					// Output some data.
					DebugLog.WriteLine("Thread {0} : {1} Records", count, m_processorThreads[count].ProcessedCount);

					// Collate all exception messages.
					foreach (string message in m_processorThreads[count].ExceptionMessages)
					{
						// The same message from several threads, or from a stored earlier run, is
						// kept only once.
						if (!m_exceptionMessages.Contains(message))
							m_exceptionMessages.Add(message);
					}

					// If any of the threads have hit the max error limit, set the flag to true.
					if (m_processorThreads[count].MaxErrorLimitHit == true)
						maxErrorsHit = true;
				}

				// A fault on one of the last records shows only once the threads have finished.
				foreach (ProcessorThread processorThread in m_processorThreads)
				{
					if (processorThread.ThreadException != null)
						throw new Exception("An error occured in a processor thread", processorThread.ThreadException);
				}

				DebugLog.WriteLine("All ProcessorThread instances exited");

				// Print some stats.
				if (m_exceptionMessages.Count != 0)
					DebugLog.WriteLine("Exceptions: {0}", m_exceptionMessages.Count);

				int timeTaken = (Environment.TickCount - tickCount) / 1000;
				if (timeTaken != 0)
				{
					int rate = (int)Math.Round((double)m_processedCount / timeTaken);
					DebugLog.WriteLine("Process Time : {0}s ({1}/sec)", timeTaken, rate);
				}
				else
					DebugLog.WriteLine("Process Time : {0}s", timeTaken);

				// Print out any exceptions
				foreach (string exMessage in m_exceptionMessages)
				{
					DebugLog.WriteLine(exMessage);
				}


                StringBuilder logText = new StringBuilder();
                logText.AppendLine("COMPLETE");
                if (m_exceptionMessages.Count > 0)
                {
                    logText.AppendLine(String.Format("Exceptions ({0})", m_exceptionMessages.Count));
                    // Each thread stops recording messages at its limit, so the list may be
                    // incomplete.
                    if (maxErrorsHit)
                        logText.AppendLine("NOTE - More Exceptions may have occurred, as the max limit was hit for one or more processor threads.");
                    foreach (string exMessage in m_exceptionMessages)
                    {
                        logText.AppendLine(exMessage);
                    }
                }
                pLog.Stop(logText.ToString());

                // In cloud mixed mode the batch processor finishes the job instead of the database
                // object.
                if (m_welleraBP != null)
                    m_welleraBP.Run();
                else
                    m_dbObject.Finish();

                // The store is removed only after a successful finish. On failure the catch block
                // adds to it instead.
                DeleteExceptionsStore();
            }
            catch (Exception ex)
            {
                // Store any exceptions that occurred in the threads.
                foreach (ProcessorThread processorThread in m_processorThreads)
                {
                    processorThread.Abort();
                    PersistExceptions(processorThread.ExceptionMessages);
                }
                throw new Exception(String.Format("Processor Error: {0}", ex.Message), ex);
            }
        }
        #endregion

        #region ExceptionStore Methods
        /// <summary>
        /// This loads messages persisted by an earlier failed run so they appear in this run's
        /// report, with duplicates dropped.
        /// </summary>
        void RetrieveExceptions()
        {
            if (m_fiExceptionsStore.Exists)
            {
                using (StreamReader sr = new StreamReader(m_fiExceptionsStore.FullName))
                {
                    while (!sr.EndOfStream)
                    {
                        string line = sr.ReadLine();
                        if (!m_exceptionMessages.Contains(line))
                            m_exceptionMessages.Add(line);
                    }
                }
            }
        }

        /// <summary>
        /// The store is opened with append=true, so messages from each failed run pile up until a
        /// completed run deletes the file. An empty list writes nothing and leaves no file behind.
        /// </summary>
        void PersistExceptions(List<string> exceptions)
        {
            if (exceptions.Count == 0) return;
            using (StreamWriter sw = new StreamWriter(m_fiExceptionsStore.FullName, true))
            {
                foreach (string message in exceptions)
                    sw.WriteLine(message);
            }
        }

        void DeleteExceptionsStore()
        {
            if (m_fiExceptionsStore.Exists)
                m_fiExceptionsStore.Delete();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Initalises the processor.
        /// </summary>
        void Initialise()
        {
            // Work out the log storage directory and point it towards the Jobs Directory.
            DirectoryInfo progressDir = new DirectoryInfo(Path.GetDirectoryName(m_config.ProgressLoggingSettings.FilePath));
            // There is one exceptions store per SQL log identifier, kept next to the progress log
            // file, so different jobs do not share a file.
            m_fiExceptionsStore = new FileInfo(Path.Combine(progressDir.FullName, String.Format("exceptions_{0}.txt", m_config.ProgressLoggingSettings.SqlLog.Identifier)));

            // Create the DataAccess Object.
            switch (m_config.DatabaseSettings.DatabaseType)
            {
                case DatabaseConfiguration.DatabaseTypes.SQLServer:
                    m_dbObject = new DataAccess.DatabaseSQL(m_config, m_stats, m_licence);
                    break;

                case DatabaseConfiguration.DatabaseTypes.FoxProDBF:
                    m_dbObject = new DataAccess.DatabaseDBF(m_config);
                    break;
            }

            // The Batch Processor is required if using the Wellera Cloud API in mixed mode
            if (!string.IsNullOrEmpty(m_config.WelleraSettings.CloudUsername) && m_config.WelleraSettings.IsCloudMixedMode() && m_config.WelleraSettings.Enabled)
                m_welleraBP = new WelleraBatchProcessor(m_config, m_stats, m_licence, m_dbObject);

            // Setup the thread event.
            m_endProcessEvent = new ManualResetEvent(false);

            // Create the processing threads.
            m_processorThreads = new ProcessorThread[m_config.CommonAPISettings.ThreadCount];
            m_threadHandles = new WaitHandle[m_config.CommonAPISettings.ThreadCount];
            for (int count = 0; count < m_config.CommonAPISettings.ThreadCount; count++)
            {
                m_processorThreads[count] = new ProcessorThread(m_config, m_dbObject, m_endProcessEvent, m_stats, m_licence, m_welleraBP);
                m_threadHandles[count] = m_processorThreads[count].FreeEvent;
            }

            // Configure the cancellation mutex name.
            string cancellationMutexName;
            // The mutex name has to match the one the cancelling process opens. A run launched
            // with matchITCall uses the shared name, and any other run adds its own process id so
            // separate runs do not cancel each other.
            if (m_matchITCall)
                cancellationMutexName = "AddressingCancellationMutex";
            else
                cancellationMutexName = String.Format("{0}_{1}", "AddressingCancellationMutex", System.Diagnostics.Process.GetCurrentProcess().Id);

            m_cancellationMutex = new Mutex(false, cancellationMutexName);
            if (m_cancellationMutex == null)
                throw new Exception("Unable to create cancellation mutex!");
        }

        bool IsProcessCancelled()
        {
            // If the Cancel Mutex is unlocked, then the Process has been cancelled.
            bool cancelled = false;
            // WaitOne(0) only tests the mutex: if it can be taken at once, nobody holds it, so it
            // is released straight away and the run goes on. If another holder keeps it locked,
            // the run counts as cancelled. The result is therefore inverted from what the comment
            // above suggests.
            if (m_cancellationMutex.WaitOne(0, false))
                m_cancellationMutex.ReleaseMutex();
            else cancelled = true;

            return cancelled;	// Cancelled = false	(Still running)
            // Cancelled = true		(Cancelled)
        }
        #endregion
    }


    public class DebugLog
    {
        public static void WriteLine(string str)
        {
            System.Console.WriteLine(str);
        }

        public static void WriteLine(string format, params object[] objects)
        {
            WriteLine(String.Format(format, objects));
        }
    }
}
