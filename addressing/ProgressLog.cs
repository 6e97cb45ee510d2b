/*
 * Writes progress to a database log and to a text file on each timer tick, and once more with a
 * final message when Stop is called. An Interlocked flag lets only one write run at a time. A tick
 * returns at once if a write is under way, while the final write waits up to fifteen seconds for
 * the flag.
 */
using System;
using System.Timers;
using System.Threading;
using addressing.DataAccess;
using addressing.APIConfiguration;

namespace addressing
{
	public class ProgressLog
	{
		Processor m_processor;
		private System.Timers.Timer m_timer;
		private string m_logFilePath;
		/// <summary>
		/// Zero when free and one while a write runs; it is changed only through Interlocked calls.
		/// </summary>
		private int m_logging;
        private Database m_dbLog; 

		public ProgressLog(Processor processor)
		{
			Initialise(processor);
		}

		public void Start()
		{
			m_timer.Start();
		}

		public void Stop(string finalMessage)
		{
			m_timer.Stop();
			LogProgress(finalMessage);
		}

		public static void LogMessageToFile(string filename, string message)
		{
			using (System.IO.StreamWriter writer =
				new System.IO.StreamWriter(filename, false /* overwrite */))
			{
				writer.Write(message);
				writer.Flush();
				writer.Close();
			}
		}

        private void Initialise(Processor processor)
        {
            m_processor = processor;
            m_timer = new System.Timers.Timer();
            m_timer.Interval = m_processor.Config.ProgressLoggingSettings.Interval;
            m_timer.Elapsed += new ElapsedEventHandler(m_timer_Elapsed);
            m_logFilePath = m_processor.Config.ProgressLoggingSettings.FilePath;

            // Any other database type leaves m_dbLog null; each write then fails in the inner try
            // and reports that failure in the file.
            switch(m_processor.Config.DatabaseSettings.DatabaseType)
            {
                case DatabaseConfiguration.DatabaseTypes.SQLServer:
                    m_dbLog = new DatabaseSQL(m_processor.Config, null, null); 
                    break;
                case DatabaseConfiguration.DatabaseTypes.FoxProDBF:
                    m_dbLog = new DatabaseDBF(m_processor.Config);
                    break;                    
            }
        }

		private void m_timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			LogProgress(null);
		}

		private void LogProgress(string finalMessage)
		{
			try
			{
				if (finalMessage != null)
				{
					int startTime = Environment.TickCount;

					// After 15000 milliseconds the final write goes ahead even if the flag was
					// never taken.
					while (Environment.TickCount - startTime < 15000)
					{
						if (Interlocked.CompareExchange(ref m_logging, 1, 0) == 0)
						{
							break;
						}
						Thread.Sleep(100);
					}
				}
				else
				{
					// A tick returns at once if another write holds the flag.
					if (Interlocked.CompareExchange(ref m_logging, 1, 0) == 1)
					{
						return;
					}
				}

                string sqlExMessage = string.Empty;

                // A database failure does not stop the file write; its message becomes the file's
                // first line.
                try
                {
                    m_dbLog.LogProgress(string.Format("<Progress records=\"{0}\" total=\"{1}\" />", 
                        m_processor.ProcessedCount,m_processor.TotalCount));
                }
                catch (Exception ex)
                {
                    sqlExMessage = ex.Message;
                }

				// The file is overwritten each time, so it holds only the latest state, e.g.
				// "processed=250/1000".
				using (System.IO.StreamWriter writer =
					new System.IO.StreamWriter(m_logFilePath, false /* overwrite */))
				{
                    if (!string.IsNullOrEmpty(sqlExMessage))
                    {
                        writer.WriteLine(string.Format("SQL Log Failure - {0}", sqlExMessage));
                    }
                    if (finalMessage == null)
					{
						writer.WriteLine(string.Format("processed={0}/{1}", 
							m_processor.ProcessedCount, m_processor.TotalCount));
					}
					else
					{
						writer.WriteLine(finalMessage);
					}
					writer.Flush();
					writer.Close();
				}
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine(String.Format("Unable to log progress - {0}", ex.Message));
			}

			// A tick's write releases the flag taken by CompareExchange, including after a caught
			// failure. The final message keeps it, so no later tick overwrites that message.
			if (finalMessage == null)
				Interlocked.Exchange(ref m_logging, 0);
		}
	}
}
