using System;
using System.Windows.Forms;

namespace HostedServiceOptions
{
    static class Program
    {
        /// <summary>
        /// The arguments are the Options constructor's, in its order: config file path, no telephone,
        /// no email, continue button, file name, forecast hits (-1 for no forecast tab) and unique
        /// reference length.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                if (args.Length != 7)
                    throw new ArgumentException("Usage: HostedServiceOptions XMLPath NoTelephone NoEmail ContinueButton FileName ForecastHits UniqueRefLength");

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new Options(args[0], Convert.ToBoolean(args[1]), Convert.ToBoolean(args[2]), Convert.ToBoolean(args[3]), args[4], Convert.ToInt32(args[5]), Convert.ToInt32(args[6])));
            }
            catch (Exception ex)
            {
                WriteErrorAndClose(ex.Message);
            }
        }

        /// <summary>
        /// Writes the message on standard error for the calling program and ends the process with
        /// exit code 1 (Save ends it with 0).
        /// </summary>
        public static void WriteErrorAndClose(string message)
        {
            Console.Error.WriteLine(message);
            Environment.Exit(1);
        }
    }
}
