/*
 * Runs addresses through the cloud batch path: each test builds a Customers table from intl.xml,
 * swaps its single-thread setting for cloud credentials, file paths and a mode, and checks the
 * rows written to CustomersOut. Table mode sends every record to the service and fails on an empty
 * password; mixed mode keeps the UK record on the UK engine and sends only the foreign one.
 */
using addressing;
using Xunit;

namespace Tests
{
    public class AddressingCloudTests
    {
        private const string Table = "CREATE TABLE Customers (CustID TEXT, Line1 TEXT, Town TEXT, Postcode TEXT, Country TEXT)";
        private const string Select = "SELECT * FROM CustomersOut ORDER BY CustID";
        /// <summary>
        /// PASSWORD, MODE and DIR are placeholders that Settings and the tests replace before the
        /// configuration is loaded.
        /// </summary>
        private const string Cloud = "<cloudKey value=\"k\"/><cloudUsername value=\"user\"/><cloudPassword value=\"PASSWORD\"/>" +
            "<cloudInput value=\"DIR/in.txt\"/><cloudOutput value=\"DIR/out.txt\"/><cloudMode value=\"MODE\"/>";

        private static UKRun Job(Licence licence, params string[] rows)
        {
            return new UKRun("intl.xml", Table, rows) { Licence = licence };
        }

        private static string Settings(string xml, string password, string mode)
        {
            // Only an exact <threadCount value="1"/> in the file is swapped; without it Replace
            // changes nothing and no cloud settings are added.
            return xml.Replace("<threadCount value=\"1\"/>", Cloud.Replace("PASSWORD", password).Replace("MODE", mode));
        }

        [Fact]
        public void TableModeRunsTheRecordsThroughTheService()
        {
            // Atlantis matches no known country, so its row keeps the input values and gets empty
            // results and None.
            var run = Job(new Licence { IntAddr = true }, "'F1', '12 Rue de la Paix', 'Paris', '75002', 'France'", "'X1', '1 Somewhere', 'Nowhere', '', 'Atlantis'");
            var cfg = run.Load(edit: x => Settings(x, "secret", "table").Replace("DIR", run.Dir));
            Assert.True(new WelleraBatchProcessor(cfg, run.Stats, run.Licence).Run());
            Assert.Equal(new[]
            {
                "F1|12 Rue de la Paix|75002 Paris|FRA|48.8686|V4-100|100|Address|GB_Good",
                "X1|1 Somewhere|Nowhere|Atlantis||||None|None",
            }, Sqlite.Rows(run.Db, Select));

            run = Job(new Licence { IntAddr = true }, "'F1', '12 Rue de la Paix', 'Paris', '75002', 'France'");
            // An empty password makes the batch client refuse the credentials, which Run is
            // expected to report as false.
            cfg = run.Load(edit: x => Settings(x, "", "table").Replace("DIR", run.Dir));
            Assert.False(new WelleraBatchProcessor(cfg, run.Stats, run.Licence).Run());
        }

        [Fact]
        public void MixedModeSendsOnlyForeignRecords()
        {
            var run = Job(new Licence { UKAddr = true, IntAddr = true }, "'B1', '1 High Street', 'Leeds', 'LS1 1AA', 'UK'", "'F1', '12 Rue de la Paix', 'Paris', '75002', 'France'");
            run.Process(run.Load(edit: x => Settings(x, "secret", "mixed").Replace("DIR", run.Dir)));
            Assert.Equal(new[]
            {
                "B1|1 High Street||GBR|53.7996|UK|PREMA====VVAVXXXF|110|Address|GB_Verified",
                "F1|12 Rue de la Paix|75002 Paris|FRA|48.8686|INT|V4-100|100|Address|GB_Good",
            }, Sqlite.Rows(run.Db, Select));
        }
    }
}
