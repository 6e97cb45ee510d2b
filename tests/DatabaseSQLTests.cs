using System.Collections.Generic;
using System.IO;
using addressing;
using addressing.APIConfiguration;
using addressing.Core;
using addressing.DataAccess;
using addressing.Scoring;
using Xunit;

namespace Tests
{
    public class DatabaseSQLTests
    {
        private readonly string m_dir = Run.TempDir();
        private string Db => Path.Combine(m_dir, "addresses.db");

        public DatabaseSQLTests()
        {
            Sqlite.Execute(Db,
                "CREATE TABLE Customers (CustID TEXT, CompanyID INTEGER, Line1 TEXT, Line2 TEXT, Town TEXT, Postcode TEXT, Active INTEGER)",
                "CREATE TABLE Companies (CompanyID INTEGER, CompanyName TEXT, Kind TEXT)",
                "INSERT INTO Customers VALUES ('C1', 1, '1 High St', '', 'Leeds', 'LS1 1AA', 1)",
                "INSERT INTO Customers VALUES ('C2', 2, '2 Low Rd', 'Flat 3', 'York', 'YO1 2BB', 1)",
                "INSERT INTO Customers VALUES ('C3', 1, '3 Mid Ln', '', 'Hull', 'HU1 3CC', 1)",
                "INSERT INTO Customers VALUES ('C4', 1, '4 Old Way', '', 'Bath', 'BA1 4DD', 0)",
                "INSERT INTO Customers VALUES ('C5', 3, '5 Shut St', '', 'Ely', 'CB7 5EE', 1)",
                "INSERT INTO Companies VALUES (1, 'Acme Ltd', 'open')",
                "INSERT INTO Companies VALUES (2, 'Bolt plc', 'open')",
                "INSERT INTO Companies VALUES (3, 'Gone Ltd', 'closed')");
        }

        private Configuration Load(bool resume)
        {
            string xml = File.ReadAllText(Run.Data("addressing/config.xml")).Replace("/tmp/addressing", m_dir);
            var cfg = new Configuration(false, resume);
            cfg.Load(xml, Configuration.LoadTypes.XmlString, new Statistics(), true);
            return cfg;
        }

        [Fact]
        public void ReadsWritesAndResumes()
        {
            Configuration cfg = Load(false);
            var db = new DatabaseSQL(cfg, new Statistics(), new Licence { UKAddr = true });
            // Inactive C4 and C5 of a closed company are left out.
            Assert.Equal(3, db.GetTotalRecordCount());

            var addresses = new List<Address>();
            using (var reader = db.Start(false))
                while (reader.Read())
                    addresses.Add(new Address(cfg, reader));
            Assert.Equal(new[] { "C1", "C2", "C3" }, addresses.ConvertAll(a => a.UniqueRef));
            Assert.Equal("Bolt plc", addresses[1].GetInputElement("organisation"));
            Assert.Equal("Flat 3", addresses[1].GetInputElement("address2"));
            Assert.Equal("YO1 2BB", addresses[1].GetInputElement("zip", "postcode"));

            bool repeat = false;
            Address good = addresses[0], failed = addresses[1], unfinished = addresses[2];
            db.LogRecord(good.UniqueRef, 1, ref repeat);
            Assert.False(repeat);
            good.OutputElements[FieldDictionary.AddressField.Organization] = "ACME LIMITED";
            good.OutputElements[FieldDictionary.AddressField.Address1] = "1 HIGH STREET";
            good.OutputElements[FieldDictionary.AddressField.Town] = "LEEDS";
            good.OutputElements[FieldDictionary.AddressField.Postcode] = "LS1 1AB";
            good.OutputElements[FieldDictionary.AddressField.Score] = "105";
            good.OutputElements[FieldDictionary.AddressField.ErrorCode] = "PREMA====VVVV";
            good.ScoreInfo.PassingLevel = Scorer.PassingLevels.Address;
            good.ScoreInfo.VerifiedLevel = Scorer.VerifiedLevels.DeliveryPoint;
            good.ScoreInfo.ScoreLevel = Scorer.ScoreLevels.GB_Verified;
            db.SendData(good, API.UK);
            db.LogRecord(good.UniqueRef, 0, ref repeat);

            db.LogRecord(failed.UniqueRef, 1, ref repeat);
            failed.Fail(cfg.GBSettings.ScoreValidator, "engine down");
            db.SendData(failed, API.UK);
            db.LogRecord(failed.UniqueRef, 0, ref repeat);

            // The mailing format takes the corrected lines, or the source lines of a failed address.
            // The run dies while C3 is being processed.
            db.LogRecord(unfinished.UniqueRef, 1, ref repeat);
            db.LogProgress("<Progress records=\"3\" total=\"3\" />");
            db.Finish();

            Assert.Equal(new[]
            {
                "C1|ACME LIMITED|1 HIGH STREET||LEEDS|LS1 1AB|UK|PREMA====VVVV|105|Address|DeliveryPoint|GB_Verified|||1 HIGH STREET|||||LS1 1AB",
                "C2|Bolt plc|2 Low Rd|Flat 3|York|YO1 2BB|UK|||None|Unknown|None|||Bolt plc|2 Low Rd|Flat 3|York||YO1 2BB",
            }, Sqlite.Rows(Db, "SELECT * FROM CustomersOut ORDER BY CustID"));
            Assert.Equal(new[] { "7|<Progress records=\"3\" total=\"3\" />" }, Sqlite.Rows(Db, "SELECT * FROM ProgressLog"));
            Assert.False(File.Exists(Path.Combine(m_dir, "Import.txt")));

            cfg = Load(true);
            db = new DatabaseSQL(cfg, new Statistics(), new Licence { UKAddr = true });
            var left = new List<string>();
            using (var reader = db.Start(false))
                while (reader.Read())
                    left.Add(new Address(cfg, reader).UniqueRef);
            Assert.Equal(new[] { "C3" }, left);
            db.LogRecord("C3", 1, ref repeat);
            Assert.True(repeat);
            db.Finish();
            Assert.Equal(new[] { "C3" }, Sqlite.Rows(Db, "SELECT UniqueRef FROM JobFaults"));
            Assert.Equal(2, Sqlite.Rows(Db, "SELECT * FROM CustomersOut").Count);
        }
    }
}
