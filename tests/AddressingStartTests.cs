/*
 * Covers how the addressing executable starts and how Configuration loads its XML. The first tests
 * run the built program under Mono with bad arguments or no licence, then read back the message it
 * logs. That log is the file named by /errors= or, when the option is not taken, ErrorLog.txt in
 * the temp folder. The remaining tests load configs from test data or strings through
 * Configuration.Load and check parsed settings, defaults for missing nodes, decryption of a
 * protected connection string, server-mode loading and the messages thrown for bad values.
 * NCOAConfig parsing is checked last.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using addressing;
using addressing.APIConfiguration;
using addressing.Core;
using Xunit;

namespace Tests
{
    public class AddressingStartTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own temporary folder
        /// for the errors log.
        /// </summary>
        private readonly string m_dir = Run.TempDir();

        /// <summary>
        /// Runs the executable with args, which must include an /errors= path into m_dir, and
        /// requires exit code 1. The log is read and then deleted, so the next call in the same
        /// test starts with no file.
        /// </summary>
        private string Addressing(string args)
        {
            Assert.Equal(1, Run.Mono(Run.Exe("addressing"), args, out string _));
            string log = Path.Combine(m_dir, "errors.txt");
            string text = File.ReadAllText(log);
            File.Delete(log);
            return text;
        }

        [Fact]
        public void WrongUsageIsLogged()
        {
            // With no arguments there is no /errors= option, so the message goes to the default
            // log; that log is deleted first so the check sees only this run's text.
            string log = Path.Combine(Configuration.GetTempFolder(), "ErrorLog.txt");
            File.Delete(log);
            Assert.Equal(1, Run.Mono(Run.Exe("addressing"), "", out string _));
            // Carriage returns are removed so the check holds whatever line ending the log uses.
            Assert.StartsWith("ERROR\nThis program cannot be run interactively!", File.ReadAllText(log).Replace("\r", ""));

            string errors = "/errors=" + Path.Combine(m_dir, "errors.txt");
            // An unknown option after a valid input and load type is rejected.
            Assert.Contains("\nInvalid usage!", Addressing("cfg.xml FilePath " + errors + " /bogus"));
            // Options before the input make the usage invalid (the option is taken as the input),
            // and so does a missing load type.
            File.Delete(log);
            // Because /errors= comes first and is not honoured, the message lands in the default
            // log rather than in m_dir.
            Assert.Equal(1, Run.Mono(Run.Exe("addressing"), errors + " cfg.xml FilePath", out string _));
            Assert.StartsWith("ERROR\nInvalid usage!", File.ReadAllText(log).Replace("\r", ""));
            Assert.Contains("\nInvalid usage!", Addressing("cfg.xml " + errors));
            // /ncoa and /server together are rejected too.
            Assert.Contains("\nInvalid usage!", Addressing("cfg.xml FilePath /ncoa /server " + errors));
        }

        [Fact]
        public void LicenceCheckRefuses()
        {
            string errors = "/errors=" + Path.Combine(m_dir, "errors.txt");
            // These command lines pass the usage checks and stop at the licence check; /matchit
            // and /ncoa each add a check with its own message.
            Assert.Contains("\nAn error occured while checking for a valid licence: ", Addressing("cfg.xml FilePath " + errors));
            Assert.Contains("\nAn error occured while checking for a valid licence: ", Addressing("cfg.xml XmlString /server " + errors));
            Assert.Contains("\nCould not validate matchIT Call.", Addressing("cfg.xml FilePath /matchit " + errors));
            Assert.Contains("\nA valid NCOA licence could not be detected", Addressing("cfg.xml FilePath /matchit /ncoa " + errors));
        }

        /// <summary>
        /// Loads the XML text directly as an XmlString with a throwaway Statistics; isServer
        /// becomes the constructor's first argument.
        /// </summary>
        private static Configuration Load(string xml, bool isServer = false)
        {
            var cfg = new Configuration(isServer, false);
            cfg.Load(xml, Configuration.LoadTypes.XmlString, new Statistics(), true);
            return cfg;
        }

        [Fact]
        public void LoadParsesAndConvertsSettings()
        {
            // fatalrecord.txt in the current folder is read during the load into
            // DebugSettings.FatalIDs, split on commas and trimmed, so "12, 34 ,5" becomes 12, 34
            // and 5. It is deleted in finally because the UK tests use the same file to make a
            // record throw.
            string fatal = Path.Combine(Configuration.GetCurrentFolder(), "fatalrecord.txt");
            File.WriteAllText(fatal, "12, 34 ,5");
            Configuration cfg;
            try
            {
                cfg = new Configuration(false, true);
                // Another reader that shares the file only for reading does not stop the load.
                using (new FileStream(Run.Data("addressing/config.xml"), FileMode.Open, FileAccess.Read, FileShare.Read))
                    cfg.Load(Run.Data("addressing/config.xml"), Configuration.LoadTypes.FilePath, new Statistics(), true);
            }
            finally { File.Delete(fatal); }

            Assert.Equal(new[] { "12", "34", "5" }, cfg.DebugSettings.FatalIDs);
            var db = cfg.DatabaseSettings;
            Assert.Equal(DatabaseConfiguration.DatabaseTypes.SQLServer, db.DatabaseType);
            // Each column is named in the file as a qualified name; the bad-values test below
            // shows that a bare name without its table is rejected.
            Table main = db.SourceSettings.Tables[0], joined = db.SourceSettings.Tables[1];
            Assert.Equal("WITH (NOLOCK)", main.TableHints);
            Assert.Equal("LEFT", main.JoinType);
            Assert.Equal("INNER", joined.JoinType);
            Assert.Equal("dbo.Customers", db.SourceSettings.Columns[1].TableName);
            Assert.Equal("Line1", db.SourceSettings.Columns[1].ColumnName);

            var output = db.OutputSettings;
            Assert.True(output.CompanyDefinedInOutput);
            // A comma-separated correctedMappings attribute becomes a list of names, and an empty
            // entry in that list is an error (see the bad-values cases).
            Assert.Equal(new[] { "Organization", "Department" }, output.OutputColumns[0].CorrectedMappings);
            Assert.Equal(new[] { "Company", "Line1", "Line2", "Town", "Postcode", "AddressingEngine", "ErrorCode", "AddressScore", "PafDescription", "PafDescriptionExtra", "UpdateLevel", "NameScore", "NameFlags" },
                output.OutputColumns.ConvertAll(c => c.ColumnName));

            Assert.Equal(API.UK, cfg.CommonAPISettings.DefaultAPI);
            Assert.Equal(",", cfg.CommonAPISettings.AddressLineDelimiter);
            Assert.Equal(APIConfiguration.ProcessTypes.NameCorrection, cfg.GBSettings.ProcessType);
            Assert.IsType<addressing.Scoring.MatchcodeScorer>(cfg.GBSettings.ScoreValidator);

            var tiger = cfg.DatatechSettings.TigerData.TigerDataColumns;
            Assert.Equal(DatatechConfiguration.ProcessingTypes.CASS, cfg.DatatechSettings.Processing);
            Assert.Equal(12, tiger[DatatechConfiguration.TIGERDataConfiguration.TIGERDataTypes.Latitude].ColumnWidth);
            Assert.False(tiger[DatatechConfiguration.TIGERDataConfiguration.TIGERDataTypes.Block].Enabled);

            var intl = cfg.WelleraSettings;
            Assert.Equal(WelleraConfiguration.OutputCasingType.Upper, intl.OutputCasing);
            // The file writes 'usa=5', yet the lookup by "USA" finds 5.
            Assert.Equal(5, intl.MinimumVerificationLevelPerCountry["USA"]);
            Assert.True(intl.IsCloudMixedMode());
        }

        [Fact]
        public void LoadFallsBackToDefaults()
        {
            // minimal.xml leaves most nodes out, so the asserts below check the fallback values:
            // file paths under the temp folder, all three engines enabled, one thread and the
            // default reference database.
            var cfg = Load(File.ReadAllText(Run.Data("addressing/minimal.xml")));
            string temp = Configuration.GetTempFolder();
            Assert.Equal(Path.Combine(temp, "Progress.txt"), cfg.ProgressLoggingSettings.FilePath);
            Assert.Equal(DatabaseConfiguration.DatabaseTypes.FoxProDBF, cfg.DatabaseSettings.DatabaseType);
            Assert.Equal(Path.Combine(temp, "Import.txt"), cfg.DatabaseSettings.BulkImportFilePath);
            Assert.Equal("dbo.Progress", cfg.DatabaseSettings.OutputSettings.ProgressTableName);
            Assert.Equal(new[] { "postcode", "AddressingEngine", "ErrorCode", "AddressScore", "PafFlag", "PafDescription", "UpdateLevel" },
                cfg.DatabaseSettings.OutputSettings.OutputColumns.ConvertAll(c => c.ColumnName));
            Assert.Equal(API.Unknown, cfg.CommonAPISettings.DefaultAPI);
            Assert.Equal(1, cfg.CommonAPISettings.ThreadCount);
            Assert.True(cfg.GBSettings.Enabled && cfg.DatatechSettings.Enabled && cfg.WelleraSettings.Enabled);
            Assert.Equal(APIConfiguration.ProcessTypes.AddressCorrection, cfg.GBSettings.ProcessType);
            Assert.Equal("PAF", cfg.GBSettings.ReferenceDatabase);
            Assert.True(cfg.DatatechSettings.TigerData.AppendDefaultPlus4);
            Assert.False(cfg.DatatechSettings.TigerData.Enabled);
            Assert.Equal("matchIT_job", cfg.WelleraSettings.CloudJobname);
            Assert.Equal(Path.Combine(temp, "CloudBatchOutput.txt"), cfg.WelleraSettings.CloudOutputFile);
            Assert.True(cfg.WelleraSettings.IsCloudMixedMode());
            // A missing username reads as the empty string, not null.
            Assert.Equal("", cfg.WelleraSettings.CloudUsername);
        }

        [Fact]
        public void EncryptedConnectionStringIsDecrypted()
        {
            // The connection string is protected with DPAPI in LocalMachine scope, with no extra
            // entropy, and base64-encoded. The loader must decode and unprotect it with the same
            // scope to get the plain text back.
            string secret = Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes("Initial Catalog=secret.db"), null, DataProtectionScope.LocalMachine));
            // The minimal config's plain connection string is swapped for the protected one,
            // marked encrypted="true".
            string xml = File.ReadAllText(Run.Data("addressing/minimal.xml"))
                .Replace("<connectionString value=\"/tmp/addressing/dbf\"/>", "<connectionString value=\"" + secret + "\" encrypted=\"true\"/>");
            Assert.Equal("Initial Catalog=secret.db", Load(xml).DatabaseSettings.ConnectionString);
        }

        [Fact]
        public void ServerLoadsWithoutDatabaseSettings()
        {
            string xml = "<configuration><apiSettings><processType value=\"AddressCorrection\"/></apiSettings></configuration>";
            // In server mode the database and progress-logging sections are never built, so a
            // config holding only apiSettings loads and leaves both null.
            var cfg = Load(xml, isServer: true);
            Assert.Null(cfg.DatabaseSettings);
            Assert.Null(cfg.ProgressLoggingSettings);
            Assert.Equal(APIConfiguration.ProcessTypes.AddressCorrection, cfg.GBSettings.ProcessType);
        }

        [Fact]
        public void BadValuesAreReportedByTheirLoader()
        {
            // Each case holds the text found in config.xml, its replacement and the expected
            // prefix of the error message. Removing only join= leaves joinColumn alone, which
            // breaks the both-or-neither rule. Removing both makes dbo.Companies a second main
            // table. The defaultRegion and processType values are rejected when written in lower
            // case.
            string config = File.ReadAllText(Run.Data("addressing/config.xml"));
            var cases = new[]
            {
                Tuple.Create("databaseType=\"sqlserver\"", "databaseType=\"oracle\"", "An error occured loading the database configuration settings - Unknown database type 'oracle' defined in databaseSettings node."),
                Tuple.Create("joinType=\"inner\"", "joinType=\"outer\"", "An error occured loading the database configuration settings - Configuration Error - 'dbo.Companies' definition - the specified 'joinType' is not permitted - please use either INNER, LEFT or RIGHT"),
                Tuple.Create(" join=\"dbo.Customers\"", "", "An error occured loading the database configuration settings - Configuration Error - 'dbo.Companies' definition - 'join' and 'joincolumn' must either both be defined or not at all"),
                Tuple.Create(" join=\"dbo.Customers\" joinColumn=\"CompanyID\"", "", "An error occured loading the database configuration settings - More than 1 source table has been defined without a Join Table - only one main table (without a Join Table specified) should exist.  Please check the configuration."),
                Tuple.Create("correctedMappings=\"Address1\"", "correctedMappings=\"Address1,,Town\"", "An error occured loading the database configuration settings - Corrected mapping cannot be blank for output column: 'Line1'"),
                Tuple.Create("columnName=\"dbo.Customers.Town\"", "columnName=\"Town\"", "An error occured loading the database configuration settings - Table name missing from column Town"),
                Tuple.Create("<defaultRegion value=\"UK\"/>", "<defaultRegion value=\"uk\"/>", "Invalid value for defaultRegion: uk"),
                Tuple.Create("<processType value=\"NameCorrection\"/>", "<processType value=\"nameCorrection\"/>", "An error occured loading the settings for the GB Group API - "),
                Tuple.Create("<processing value=\"CASS\"/>", "<processing value=\"Full\"/>", "An error occured loading the settings for the Datatech API - "),
                Tuple.Create("GBR=4 usa=5", "GB=4", "An error occured loading the settings for the Wellera API - Unable to parse minimumVerificationLevelPerCountry, invalid country: GB"),
                Tuple.Create("<minimumPostcode value=\"65\"/>", "<minimumPostcode value=\"high\"/>", "An error occured loading the settings for the Wellera API - "),
            };
            foreach (var c in cases)
            {
                // A case whose text is absent from config.xml fails here, rather than at the throw
                // check with a confusing message.
                Assert.Contains(c.Item1, config);
                var ex = Assert.ThrowsAny<Exception>(() => Load(config.Replace(c.Item1, c.Item2)));
                // For the engine sections the message continues with an inner reason after the
                // dash, so only the prefix is compared; the actual message is passed as the
                // failure text.
                Assert.True(ex.Message.StartsWith(c.Item3), ex.Message);
            }
        }

        [Fact]
        public void NcoaConfigParses()
        {
            // Parse reports success or failure by returning a bool.
            var ncoa = new NCOAConfig();
            Assert.True(ncoa.Parse(Run.Data("addressing/ncoa.xml")));
            Assert.Equal(new[] { "/data/ncoa/in1.txt", "/data/ncoa/in2.txt" }, ncoa.InputFiles);
            Assert.Equal("/data/ncoa/out.txt", ncoa.OutputFile);
            Assert.Equal("NcoaLog", ncoa.LogTableName);
            Assert.Equal("42", ncoa.LogProcID);
            Assert.Equal("Mail Co", ncoa.MailerName);
            Assert.Equal("217-555-0100", ncoa.ListProcessorTelephone);
            Assert.False(ncoa.UseMixed);
            Assert.Equal(3, ncoa.Retries);

            string broken = Path.Combine(m_dir, "ncoa.xml");
            // Blanking the output file element is enough to make Parse return false.
            File.WriteAllText(broken, File.ReadAllText(Run.Data("addressing/ncoa.xml")).Replace("<file>/data/ncoa/out.txt</file>", "<file></file>"));
            Assert.False(new NCOAConfig().Parse(broken));
        }
    }
}
