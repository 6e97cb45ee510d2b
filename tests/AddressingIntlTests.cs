/*
 * Runs batch jobs from intl.xml against a SQLite Customers table of non-UK addresses and checks
 * the CustomersOut rows each run writes. Each test builds a UKRun with its rows and a Licence, may
 * rewrite the config text through Load's edit callback, and passes the loaded config to Process.
 * It then reads the output ordered by CustID and, where relevant, the progress text.
 */
using addressing;
using Xunit;

namespace Tests
{
    public class AddressingIntlTests
    {
        /// <summary>
        /// Every row literal below gives five values in this column order, with CustID first.
        /// </summary>
        private const string Table = "CREATE TABLE Customers (CustID TEXT, Line1 TEXT, Town TEXT, Postcode TEXT, Country TEXT)";
        /// <summary>
        /// Ordering by CustID keeps the exact-array asserts independent of the order in which the
        /// run writes rows.
        /// </summary>
        private const string Select = "SELECT * FROM CustomersOut ORDER BY CustID";

        [Fact]
        public void BatchRunCorrectsForeignAddresses()
        {
            // The countries are given both as names (France, Germany) and as three-letter codes
            // (FRA, CAN), and F2 and C1 carry misspelt streets; X1's country is one the run does
            // not know.
            var run = new UKRun("intl.xml", Table,
                "'F1', '12 Rue de la Paix', 'Paris', '75002', 'France'",
                "'F2', '8 Rue de Rivolli', 'Paris', '75001', 'FRA'",
                "'G1', 'Hauptstraße 5', 'Berlin', '10115', 'Germany'",
                "'C1', '100 Queen Stret', 'Ottawa', 'K1P 1J9', 'CAN'",
                "'X1', '1 Somewhere', 'Nowhere', '', 'Atlantis'")
            {
                Licence = new Licence { IntAddr = true }
            };
            // Load with no edit uses intl.xml unchanged, and only the international engine is
            // licensed.
            run.Process(run.Load());
            // Columns: ref, Line1, Line2, Country, Lat, ErrorCode, AddressScore, PafDescription, UpdateLevel.
            // Germany's minimum of 5 fails a premise match; the unknown country keeps its source values.
            Assert.Equal(new[]
            {
                "C1|100 Queen Street|K1P 1J9 Ottawa|CAN|45.4215|V4-90|90|Address|GB_Good",
                "F1|12 Rue de la Paix|75002 Paris|FRA|48.8686|V4-100|100|Address|GB_Good",
                "F2|8 Rue de Rivoli|75001 Paris|FRA|48.8558|V4-90|90|Address|GB_Good",
                "G1|Hauptstraße 5|Berlin|Germany|10115|V4-100|100|None|GB_Good",
                "X1|1 Somewhere|Nowhere|Atlantis||||None|None",
            }, Sqlite.Rows(run.Db, Select));
            // The unknown country is reported upper-cased in the progress text, and the run still
            // completes and writes the other rows.
            Assert.Contains("Error processing record 'X1' - Unknown country: ATLANTIS", run.Progress);
        }

        [Fact]
        public void USResultsGetInternationalGeocodes()
        {
            var run = new UKRun("intl.xml", Table, "'A1', '12 Main St', 'New York', '10001', 'USA'")
            {
                Licence = new Licence { USAddr = true, IntAddr = true }
            };
            // Renaming the Town address type to City makes the row's 'New York' field read as a
            // city while both the US and international engines are licensed.
            run.Process(run.Load(edit: x => x.Replace("addressType=\"Town\"", "addressType=\"City\"")));
            Assert.Equal(new[] { "A1|12 MAIN ST|||40.7506|US|AC|75|Address|GB_Good" }, Sqlite.Rows(run.Db, Select));
        }

        [Fact]
        public void DisabledUKRecordsGoToInternational()
        {
            var run = new UKRun("intl.xml", Table, "'B1', '1 High Street', 'Leeds', 'LS1 1AA', 'UK'")
            {
                Licence = new Licence { UKAddr = true, IntAddr = true }
            };
            // The edit replaces the threadCount element with enabledUK=false, so the config turns
            // the UK engine off even though UKAddr is licensed; the UK row then comes back with
            // INT in the engine column and GBR as its country.
            run.Process(run.Load(edit: x => x.Replace("<threadCount value=\"1\"/>", "<enabledUK value=\"false\"/>")));
            Assert.Equal(new[] { "B1|1 High Street|LS1 1AA Leeds|GBR|53.7996|INT|V4-100|100|Address|GB_Good" }, Sqlite.Rows(run.Db, Select));
        }
    }
}
