/*
 * Parses the command line, works out which addressing regions (UK, US, international) are both
 * licensed and enabled, and then runs either a server loop or a one-off batch job, returning a
 * process exit code. Main reads the arguments first. It then gets a Licence, either from the
 * matchIT engine via CheckLicence or, when started with /matchit, through the named-mutex check in
 * ValidateMatchITCall. The licence flags are ANDed with the Enabled settings from the loaded
 * Configuration, and the result chooses between Server, WelleraBatchProcessor and Processor. An
 * exception thrown inside the try block is written, together with its inner-exception chain, to an
 * error log and becomes exit code 1, or 999 for the fatal test message.
 */
namespace addressing
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;
    using addressing.APIConfiguration;
    using addressing.Core;
    using matchIT;
    using Z4DLL;
    using System.Diagnostics;
using CapClAsm;

    public class Program
    {
        /// <summary>
        /// Options that carry a value put it after '='. They are matched against the lowercased
        /// argument, so "/STATS=x" also works.
        /// </summary>
        private const string PARAM_PREFIX_STATS = "/stats=";
        private const string PARAM_PREFIX_CASS = "/cass=";
        private const string PARAM_PREFIX_ERRORS = "/errors=";
        private const string PARAM_PREFIX_PARENT = "/parent=";
        /// <summary>
        /// Despite the PREFIX name, /matchit is compared for exact equality, as are /ncoa, /server
        /// and /resume.
        /// </summary>
        private const string PARAM_PREFIX_MATCHIT = "/matchit";
        private const string PARAM_NCOA = "/ncoa";
        private const string PARAM_SERVER = "/server";
        private const string PARAM_RESUME = "/resume";
        /// <summary>
        /// Name of a mutex that must already exist in the system for ValidateMatchITCall to
        /// succeed.
        /// </summary>
        private const string MATCHIT_MUTEX_ID = "dbc1a116-fc32-4233-8392-e7d7ebc650e4";
        /// <summary>
        /// Returned instead of 1 when any exception in the chain has a message containing "fatal
        /// exception test".
        /// </summary>
        private const int FATAL_EXIT_CODE = 999;

        [MTAThread]
        private static int Main(string[] args)
        {
            // Declared outside the try block because the catch block uses both to choose where the
            // error log is written.
            bool matchIT = false;
            string errorFilePath = null;
            try
            {
                if (args.Length == 0)
                {
                    throw new ArgumentException("This program cannot be run interactively!");
                }

                string arg_InputFilePath = null;
                Configuration.LoadTypes loadType = Configuration.LoadTypes.Unknown;
                string arg_StatsFilePath = null;
                string arg_CassFilePath = null;
                int? parentID = null;
                bool ncoa = false;
                bool server = false;
                bool resume = false;

                bool validParams = true;
                // The LoadTypes names are lowercased so that an argument such as "FILEPATH"
                // selects LoadTypes.FilePath whatever its case.
                string[] loadTypeNames = Enum.GetNames(typeof(Configuration.LoadTypes));
                for (int i = 0; i < loadTypeNames.Length; i++)
                {
                    loadTypeNames[i] = loadTypeNames[i].ToLower();
                }

                foreach (string originalArg in args)
                {
                    string arg = originalArg.ToLower();
                    // The load-type test comes first, so a load type name is never taken as the
                    // input path, even when it is the first argument.
                    if (Array.IndexOf(loadTypeNames, arg) >= 0)
                    {
                        loadType = (Configuration.LoadTypes)Enum.Parse(typeof(Configuration.LoadTypes), originalArg, true);
                    }
                    else if (arg_InputFilePath == null)
                    {
                        // The first argument that is not a load type becomes the input path, even
                        // if it starts with '/'. Options must therefore come after it: "/server
                        // in.xml FilePath" takes "/server" as the path and then rejects "in.xml".
                        arg_InputFilePath = originalArg;
                    }
                    else if (arg.StartsWith(PARAM_PREFIX_STATS))
                    {
                        // The value is cut from originalArg rather than arg, so the path keeps its
                        // original casing.
                        arg_StatsFilePath = originalArg.Substring(PARAM_PREFIX_STATS.Length);
                    }
                    else if (arg.StartsWith(PARAM_PREFIX_CASS))
                    {
                        arg_CassFilePath = originalArg.Substring(PARAM_PREFIX_CASS.Length);
                    }
                    else if (arg.StartsWith(PARAM_PREFIX_ERRORS))
                    {
                        errorFilePath = originalArg.Substring(PARAM_PREFIX_ERRORS.Length);
                    }
                    else if (arg.StartsWith(PARAM_PREFIX_PARENT))
                    {
                        // A non-numeric value makes int.Parse throw. The catch block below logs it
                        // and returns 1.
                        parentID = int.Parse(originalArg.Substring(PARAM_PREFIX_PARENT.Length));
                    }
                    else if (arg == PARAM_PREFIX_MATCHIT)
                    {
                        matchIT = true;
                    }
                    else if (arg == PARAM_NCOA)
                    {
                        ncoa = true;
                    }
                    else if (arg == PARAM_SERVER)
                    {
                        server = true;
                    }
                    else if (arg == PARAM_RESUME)
                    {
                        resume = true;
                    }
                    else
                    {
                        // Any unrecognised argument stops parsing at once and makes the usage
                        // invalid.
                        validParams = false;
                        break;
                    }
                }

                // Usage requires an input path and a known load type. /ncoa with a load type other
                // than FilePath also needs /stats= or /cass=, and /ncoa cannot be combined with
                // /server.
                if (!validParams || arg_InputFilePath == null || loadType == Configuration.LoadTypes.Unknown ||
                    (ncoa && loadType != Configuration.LoadTypes.FilePath && arg_StatsFilePath == null && arg_CassFilePath == null) ||
                    (ncoa && server)
                    )
                {
                    throw new ArgumentException("Invalid usage!");
                }

                Licence licence = null;
                // Passed to cfg.Load. It is set below only on the licence-checked path.
                bool ukLicence = false;
                if (matchIT)
                {
                    // Under matchIT the engine is not queried; the licence has only UKAddr set.
                    licence = new Licence() { UKAddr = matchIT };
                }
                else
                {
                    licence = CheckLicence();
                }
                if (ncoa)
                {
                    if (licence.NCOA)
                        throw new Exception("NCOA not available on this platform - please contact talreZo systems.");
                    else
                        throw new Exception("A valid NCOA licence could not be detected - please contact talreZo systems.");
                }

                bool processUK = false;
                bool processUS = false;
                bool processInt = false;

                if (matchIT)
                {
                    // When this returns true, only UK processing is switched on.
                    if (!ValidateMatchITCall())
                    {
                        throw new Exception("Could not validate matchIT Call.");
                    }
                    else
                    {
                        processUK = true;
                    }
                }
                else
                {
                    processUK = licence.UKAddr;
                    processUS = licence.USAddr;
                    processInt = licence.IntAddr;

                    // The branches below make ukLicence true exactly when at least two of the
                    // three regions are licensed. UK alone gives false, UK+US gives true, and
                    // US+Int without UK gives true.
                    if (!licence.UKAddr && !licence.USAddr && !licence.IntAddr)
                        throw new Exception("A valid addressing licence could not be detected - please contact talreZo systems.");
                    else if (licence.UKAddr)
                        ukLicence = licence.USAddr || licence.IntAddr;
                    else
                        ukLicence = licence.USAddr && licence.IntAddr;
                }

                Statistics stats = new Statistics();
                APIConfiguration.Configuration cfg = new APIConfiguration.Configuration(server, resume);
                cfg.Load(arg_InputFilePath, loadType, stats, ukLicence);
                // A region runs only when it is both licensed and enabled in the loaded
                // configuration.
                processUK &= cfg.GBSettings.Enabled;
                processUS &= cfg.DatatechSettings.Enabled;
                processInt &= cfg.WelleraSettings.Enabled;

                if (!processUK && !processUS && !processInt)
                    throw new Exception("At least one addressing API must be enabled.");

                if (processUS)
                {
                    // Whenever US processing runs, the shared thread count is forced to 1,
                    // whatever the configuration says.
                    cfg.CommonAPISettings.ThreadCount = 1;
                }

                if (!string.IsNullOrEmpty(cfg.WelleraSettings.CloudUsername))
                {
                    if (processInt && !processUK && !processUS)
                    {
                        // With a cloud username set and only international processing active,
                        // cloud mode is switched to "table".
                        cfg.WelleraSettings.CloudMode = "table";
                    }
                }

                if (server)
                {
                    // The effective flags are written back so the server sees only regions that
                    // are both licensed and enabled.
                    cfg.GBSettings.Enabled = processUK;
                    cfg.DatatechSettings.Enabled = processUS;
                    cfg.WelleraSettings.Enabled = processInt;
                    using (Server.Server s = new Server.Server(cfg, stats, parentID))
                    {
                        s.Run();
                    }
                }
                else
                {
                    // The dedicated Wellera batch processor is used only when a cloud username is
                    // set and the settings are not in mixed cloud mode. Every other case goes
                    // through Processor.
                    if (!string.IsNullOrEmpty(cfg.WelleraSettings.CloudUsername) && !cfg.WelleraSettings.IsCloudMixedMode())
                    {
                        DebugLog.WriteLine("Beginning process...");

                        if (!processInt)
                            throw new Exception("A valid international addressing licence could not be detected - please contact talreZo systems.");

                        WelleraBatchProcessor processor = new WelleraBatchProcessor(cfg, stats, licence);
                        // A false result returns 1 directly, so no error log is written and no
                        // stats are output.
                        if (!processor.Run())
                            return 1;

                        if (arg_StatsFilePath != null)
                            stats.Output(arg_StatsFilePath, licence.ListRegions());

                        DebugLog.WriteLine("...process complete!");
                    }
                    else
                    {
                        DebugLog.WriteLine("Beginning process...");
                        // The /cass= path reaches the configuration only on this Processor branch.
                        cfg.DatatechSettings.CassFile = arg_CassFilePath;
                        Processor processor = new Processor(cfg, stats, parentID, matchIT, licence);
                        processor.Run();

                        if (arg_StatsFilePath != null)
                            stats.Output(arg_StatsFilePath, licence.ListRegions());

                        DebugLog.WriteLine("...process complete!");
                    }
                }
            }
            catch (Exception ex)
            {
                DebugLog.WriteLine("Error - {0}", ex.Message);
                StringBuilder b = new StringBuilder();
                b.AppendLine("ERROR");
                DumpException(b, ex);
                for (Exception innerEx = ex.InnerException; innerEx != null; innerEx = innerEx.InnerException)
                {
                    b.AppendLine();
                    b.AppendLine("INNER EXCEPTION");
                    DumpException(b, innerEx);
                }

                // Without /errors=, the log goes to ErrorLog.txt in the current folder under
                // matchIT, otherwise in the temp folder.
                string path = errorFilePath ?? Path.Combine(matchIT ? Configuration.GetCurrentFolder() : Configuration.GetTempFolder(), "ErrorLog.txt");
                ProgressLog.LogMessageToFile(path, b.ToString());

                // The walk starts at the outer exception, so the test message is found at any
                // depth.
                for (Exception innerEx = ex; innerEx != null; innerEx = innerEx.InnerException)
                {
                    if (innerEx.Message.Contains("fatal exception test"))
                        return FATAL_EXIT_CODE;
                }

                return 1;
            }
            return 0;
        }

        private static Licence CheckLicence()
        {
            NamesAndWords names = null;
            Engine engine = null;
            try
            {
                string dateString = DateTime.Now.ToString("yyyyMMdd");
                // Whole minutes of TickCount, cut to the low 8 bits by the byte cast. For example,
                // 300 minutes gives 44.
                byte timeFactor = (byte)(Math.Abs(Environment.TickCount) / 60000);
                string text = string.Format("matchIT_SQL_{0}", dateString);
                byte[] buffer2 = System.Text.Encoding.ASCII.GetBytes(text);
                for (int j = 0; j < buffer2.Length; j++)
                {
                    // Each ASCII byte of the date-stamped text is XORed with the same timeFactor
                    // byte.
                    buffer2[j] = (byte)(buffer2[j] ^ timeFactor);
                }
                // The mutex name is the Base64 of the XORed bytes with '=' padding trimmed. The
                // mutex is requested as initially owned and held in the using block around the
                // engine queries.
                string mutexID = Convert.ToBase64String(buffer2).Trim(new char[] { '=' }); ;
                using (Mutex workMutex = new Mutex(true, mutexID))
                {

                    names = new NamesAndWordsClass();
                    names.Initialize("", matchIT.Country.coUnitedKingdom);
                    engine = new EngineClass();
                    engine.Initialize(names);

                    Licence licence = new Licence();

                    // GetInfo returns a string that is parsed as an int. Only a value of 1 counts
                    // as licensed or configurable, and region flags are read only when both hold.
                    bool licensed = int.Parse(((IEngineEx)engine.Extensions).GetInfo(32774 /* INFO_LICENSED */, 32768 /* INFO_FUNC_ADDR */)) == 1;
                    if (licensed)
                    {
                        bool configurable = int.Parse(((IEngineEx)engine.Extensions).GetInfo(32774 /* INFO_LICENSED */, 32769 /* INFO_FUNC_CONFIG */)) == 1;
                        if (configurable)
                        {
                            int addressPermissions = int.Parse(((IEngineEx)engine.Extensions).GetInfo(32774 /* INFO_LICENSED */, 32771 /* INFO_FUNC_ADDRESS_REGIONS */));

                            // Region bits: 1 is UK, 2 is US, 8 is NCOA and 64 is international.
                            // For example, 67 = 64+2+1 grants UK, US and international but not
                            // NCOA.
                            if ((addressPermissions & 1) == 1)
                                licence.UKAddr = true;

                            if ((addressPermissions & 2) == 2)
                                licence.USAddr = true;

                            if ((addressPermissions & 8) == 8)
                                licence.NCOA = true;

                            if ((addressPermissions & 64) == 64)
                                licence.IntAddr = true;
                        }
                    }

                    return licence;
                }
            }
            catch (Exception ex)
            {
                // The engine's LastError is preferred when the engine exists and reports one;
                // otherwise the caught exception's message is used.
                string error = engine == null || string.IsNullOrEmpty(engine.LastError) ? ex.Message : engine.LastError;
                throw new Exception("An error occured while checking for a valid licence: " + error);
            }
            finally
            {
                // The COM objects are released in the finally block on both success and failure,
                // the engine before the names object it was initialised with.
                if (engine != null) { Marshal.ReleaseComObject(engine); }
                if (names != null) { Marshal.ReleaseComObject(names); }
            }
        }

        /// <summary>
        /// Appends one block of the error log: the message, a blank line, the exception type and
        /// the stack trace.
        /// </summary>
        static void DumpException(StringBuilder sb, Exception ex)
        {
            sb.AppendLine(ex.Message);
            sb.AppendLine();
            sb.AppendLine(ex.GetType().ToString());
            sb.AppendLine(ex.StackTrace);
        }

        private static bool ValidateMatchITCall()
        {
            try
            {
                bool isNew;
                // The mutex is opened without taking ownership. isNew is false only when a mutex
                // with this name already existed, and that is what the method returns as true.
                new Mutex(false, MATCHIT_MUTEX_ID, out isNew);
                return !isNew;
            }
            catch (Exception ex)
            {
                // Any failure opening the mutex is rethrown with context. Main's catch block then
                // logs it and returns 1.
                throw new Exception("An error occured validating whether the call was from matchIT: " + ex.Message);
            }
        }


    }
}
