/*
 * Runs us.xml batch jobs with the US engine licensed and checks CustomersOut against a Customers
 * table of US rows. The first test also points the CASS summary at a file in the run folder by
 * setting CassFile on the loaded config before Process. The second test adds a UK row and the UK
 * licence to check that each row goes to the engine for its country.
 */
using System.IO;
using addressing;
using Xunit;

namespace Tests
{
    public class AddressingUSTests
    {
        /// <summary>
        /// The Country column is what lets the second test send rows to different engines.
        /// </summary>
        private const string Table = "CREATE TABLE Customers (CustID TEXT, Line1 TEXT, City TEXT, State TEXT, Zip TEXT, Country TEXT)";

        private static readonly string[] Rows =
        {
            "'A1', '12 Main St', 'New York', 'NY', '10001-1234', 'USA'",
            "'A2', '150 Main Street', 'New York', 'NY', '10001', 'USA'",
            "'A3', '200 Lake Shor Dr', 'Chicago', 'IL', '60601', 'USA'",
            "'A4', '5 Nowhere Ave', 'Springfield', 'ZZ', '99999', 'USA'",
        };

        [Fact]
        public void BatchRunCodesUSAddressesWithTigerAndCass()
        {
            var run = new UKRun("us.xml", Table, Rows) { Licence = new Licence { USAddr = true } };
            var cfg = run.Load();
            string cass = Path.Combine(run.Dir, "cass.txt");
            // Set on the loaded object between Load and Process, because Load's edit only rewrites
            // the XML text.
            cfg.DatatechSettings.CassFile = cass;
            run.Process(cfg);

            // Columns: ref, Line1, City, Region, Zip, Plus4, ErrorCode, AddressScore, UpdateLevel, then TIGER
            // Latitude, Longitude and Tract (only for a verified address with TIGER data).
            Assert.Equal(new[]
            {
                "A1|12 MAIN ST|NEW YORK|NY|10001|1234|AA|100|GB_Verified|40.7506|-73.9972|009700",
                "A2|150 MAIN ST|NEW YORK|NY|10001|1235|AA|100|GB_Verified|||",
                "A3|200 LAKE SHORE DR|CHICAGO|IL|60601|4321|AC|75|GB_Good|||",
                "A4|5 Nowhere Ave|Springfield|ZZ|99999|99999|NF|0|None|||",
            }, Sqlite.Rows(run.Db, "SELECT * FROM CustomersOut ORDER BY CustID"));
            // A1 to A3 are coded to ZIP+4 and A4 is not coded, which gives 3 and 1 out of 4.
            Assert.Equal("CASS Summary Report\nTotal records=4\nZIP+4 coded=3\nZIP coded only=0\nNot coded=1\n", File.ReadAllText(cass).Replace("\r", ""));
        }

        [Fact]
        public void EachCountryGoesToItsEngine()
        {
            var run = new UKRun("us.xml", Table, Rows[0], "'B1', '1 High Street', 'Leeds', '', 'LS1 1AA', 'UK'")
            {
                Licence = new Licence { UKAddr = true, USAddr = true }
            };
            // With TIGER output disabled, the rows have no latitude, longitude or tract columns.
            run.Process(run.Load(edit: x => x.Replace("<TIGERData enabled=\"true\">", "<TIGERData enabled=\"false\">")));
            Assert.Equal(new[]
            {
                "A1|12 MAIN ST|NEW YORK|NY|10001|1234|US|AA|100|GB_Verified",
                "B1|1 High Street|Leeds|West Yorkshire|||UK|PREMA====VVAVXXXF|110|GB_Verified",
            }, Sqlite.Rows(run.Db, "SELECT * FROM CustomersOut ORDER BY CustID"));
        }
    }
}
