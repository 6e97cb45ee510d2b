/*
 * Runs the UK batch engine end to end against a SQLite Customers table. It checks CustomersOut,
 * the progress text, ProgressLog, Faults and the stats file. Rows and Corrected line up index by
 * index, so tests can compare whole outputs or swap in one expected row. Other tests cover a
 * record named in fatalrecord.txt that throws in a processor thread and is then failed alone on
 * resume, cancellation through a named mutex keyed on the process id, and a run that ends when a
 * given parent process exits.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using addressing;
using addressing.APIConfiguration;
using Xunit;

namespace Tests
{
    public class AddressingUKTests
    {
        /// <summary>
        /// Six values per row, CustID first; U5 is all blank and becomes the run's one exception.
        /// </summary>
        private static readonly string[] Rows =
        {
            "'U1', 'John Smith', '1 High Street', '', 'Leeds', 'LS1 1AA'",
            "'U2', '', '22 Chrch Lane', '', 'York', 'YO1 7HH'",
            "'U3', '', '10 Station Road', '', 'Leeds', 'LS6 9ZZ'",
            "'U4', '', '99 Nowhere Road', '', 'Atlantis', 'ZZ9 9ZZ'",
            "'U5', '', '', '', '', ''",
        };

        private const string Select = "SELECT * FROM CustomersOut ORDER BY CustID";

        // Columns: ref, Line1, Line2, Town, Postcode, Ward, then ErrorCode, AddressScore, PafFlag, PafDescription, UpdateLevel.
        private static readonly string[] Corrected =
        {
            "U1|1 High Street||Leeds|LS1 1AA|City Centre|PREMA====VVAVXXXF|110|Y|Address|GB_Verified",
            "U2|Flat 2|22 Church Lane|York|YO1 7HH|Micklegate|PREMA====VCAVXXXF|90|Y|Address|GB_Good",
            "U3|Acme Ltd|Acme House|Leeds|LS6 2BB|Headingley|PREMA==CCVVACXXXF|85|Y|Address|GB_Good",
            "U4|99 Nowhere Road||Atlantis|ZZ9 9ZZ|Atlantis|NOMAN         |0|N|None|None",
            "U5||||||||N|None|None",
        };

        /// <summary>
        /// Replaces the self-closing output table element with one that turns on mailing format and
        /// declares six columns, Mail_address1 to Mail_address5 and Mail_postcode, each at most 40
        /// wide.
        /// </summary>
        private static readonly string MailFormat = "\"dbo.CustomersOut\" useMailingFormat=\"true\"/><mailingFormatColumns>" +
            string.Concat(Array.ConvertAll(new[] { "address1", "address2", "address3", "address4", "address5", "postcode" },
                element => "<" + element + " columnName=\"Mail_" + element + "\" maxColumnWidth=\"40\"/>")) + "</mailingFormatColumns>";

        /// <summary>
        /// Builds count rows X000, X001 and so on, all with the same address except row blankAt,
        /// which is all blank. For example, Many(150, 5) blanks X005; the default -1 never matches
        /// an index, so no row is blank.
        /// </summary>
        private static List<string> Many(int count, int blankAt = -1)
        {
            var rows = new List<string>();
            for (int i = 0; i < count; i++)
                rows.Add(i == blankAt ? "'X" + i.ToString("000") + "', '', '', '', '', ''" : "'X" + i.ToString("000") + "', '', '3 High St', '', 'Leeds', 'LS1 1AA'");
            return rows;
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void BatchRunCorrectsUKAddresses(int threads)
        {
            var run = new UKRun(Rows);
            // The joined accounts table leaves out U6, whose account is closed, and U7, whose account is inactive.
            Sqlite.Execute(run.Db,
                "INSERT INTO Customers VALUES ('U6', '', '1 High Street', '', 'Leeds', 'LS1 1AA'), ('U7', '', '1 High Street', '', 'Leeds', 'LS1 1AA')",
                "CREATE TABLE Accounts (CustID TEXT, Kind TEXT, Active INTEGER)",
                "INSERT INTO Accounts VALUES ('U1', 'open', 1), ('U2', 'open', 1), ('U3', 'open', 1), ('U4', 'open', 1), ('U5', 'open', 1), ('U6', 'closed', 1), ('U7', 'open', 0)");
            // An inner join on CustID whose join condition excludes Kind 'closed' and whose where
            // condition keeps Active = 1, compared as an integer.
            const string accounts = "<table name=\"dbo.Accounts\" uniqueRef=\"CustID\" join=\"dbo.Customers\" joinColumn=\"CustID\" joinType=\"inner\">" +
                "<joinCondition name=\"Kind\" isEqualTo=\"false\" value=\"closed\" isIntegerType=\"false\"/><whereCondition name=\"Active\" isEqualTo=\"true\" value=\"1\" isIntegerType=\"true\"/></table>";
            // Makes three edits: the thread count from the theory data, the mailing-format output
            // table, and the Accounts table added inside sourceTables.
            run.Process(run.Load(edit: x => x.Replace("<threadCount value=\"1\"/>", "<threadCount value=\"" + threads + "\"/>")
                .Replace("\"dbo.CustomersOut\"/>", MailFormat).Replace("</sourceTables>", accounts + "</sourceTables>")));

            // Each row ends in its mailing block: the address lines, town and county, then the postcode.
            string[] mail =
            {
                "|1 High Street|Leeds|West Yorkshire|||LS1 1AA",
                "|Flat 2|22 Church Lane|York|North Yorkshire||YO1 7HH",
                "|Acme Ltd|Acme House|10 Station Road, Headingley|Leeds|West Yorkshire|LS6 2BB",
                "|99 Nowhere Road|Atlantis||||ZZ9 9ZZ",
                "||||||",
            };
            // Zipping with string.Concat appends each mailing block to its corrected row.
            Assert.Equal(Corrected.Zip(mail, string.Concat), Sqlite.Rows(run.Db, Select));
            Assert.Equal("COMPLETE\nExceptions (1)\nError processing record 'U5' - The supplied address was empty.\n\n", run.Progress);
            // total="5" counts only the rows the join let through.
            Assert.Equal(new[] { "3|<Progress records=\"5\" total=\"5\" />" }, Sqlite.Rows(run.Db, "SELECT * FROM ProgressLog"));
            // A run that completes leaves no exceptions file behind.
            Assert.False(File.Exists(Path.Combine(run.Dir, "exceptions_3.txt")));

            string stats = Path.Combine(run.Dir, "stats.txt");
            // The stats are written for the regions the UK-only licence lists, so only the [UK]
            // block appears.
            run.Stats.Output(stats, new Licence { UKAddr = true }.ListRegions());
            Assert.Equal("[UK]\nrecords=5\nnone=1\npostcode=0\nindividual=0\naddress=3\nfailed=1\ndps=3\n", File.ReadAllText(stats));
        }

        [Fact]
        public void NameCorrectionOutputsTheNameScore()
        {
            var run = new UKRun(Rows[0]);
            // Switching processType to NameCorrection adds name score and name flag columns to the
            // output.
            run.Process(run.Load(edit: x => x.Replace("AddressCorrection", "NameCorrection")));
            Assert.Equal(new[] { "U1|1 High Street||Leeds|LS1 1AA|City Centre|PREMI====VVAVXXXF|110|Y|Individual|GB_Verified|100|AVAV" },
                Sqlite.Rows(run.Db, Select));
        }

        [Theory]
        [InlineData(1, "U2|22 Chrch Lane||York|YO1 7HH|York|||N|None|None")]
        // On the last row the fault shows only once the threads have finished.
        [InlineData(4, "U5||||||||N|None|None")]
        public void FatalRecordFailsAloneOnResume(int row, string failed)
        {
            var run = new UKRun(Rows);
            string id = "U" + (row + 1);
            string fatal = Path.Combine(Configuration.GetCurrentFolder(), "fatalrecord.txt");
            // The file names the record that throws. It is deleted in finally, so only the first
            // run sees it; the resume run then fails that record by itself.
            File.WriteAllText(fatal, id);
            Exception error;
            try
            {
                error = Assert.ThrowsAny<Exception>(() => run.Process(run.Load()));
            }
            finally { File.Delete(fatal); }
            Assert.Equal("Processor Error: An error occured in a processor thread", error.Message);
            // The test exception is wrapped twice, and the processor-thread error is the outermost
            // layer.
            Assert.Equal("fatal exception test", error.InnerException.InnerException.Message);
            Assert.Equal(new[] { "1" }, Sqlite.Rows(run.Db, "SELECT Status FROM Progress WHERE UniqueRef = '" + id + "'"));

            // The resume run uses the same database. Every other row matches Corrected, the
            // faulting row is written with its source values and no match, and its id is recorded
            // in Faults and in Progress2.txt.
            run.Process(run.Rerun(resume: true));
            var expected = new List<string>(Corrected);
            expected[row] = failed;
            Assert.Equal(expected, Sqlite.Rows(run.Db, Select));
            Assert.Equal(new[] { id }, Sqlite.Rows(run.Db, "SELECT UniqueRef FROM Faults"));
            Assert.Contains("Error processing record '" + id + "' - A fatal exception was encountered whilst processing the record.", run.ProgressOf("Progress2.txt"));
        }

        [Fact]
        public void CancellationStopsTheRunAndKeepsItsExceptions()
        {
            var run = new UKRun(Many(150, blankAt: 5).ToArray());
            // held tells the test that the mutex is owned; release lets the holder give it up once
            // the run has thrown.
            var held = new ManualResetEvent(false);
            var release = new ManualResetEvent(false);
            var holder = new Thread(() =>
            {
                // Holding this named mutex, suffixed with the current process id, before Process
                // starts makes the run cancel.
                using (var mutex = new Mutex(false, "AddressingCancellationMutex_" + Process.GetCurrentProcess().Id))
                {
                    mutex.WaitOne();
                    held.Set();
                    release.WaitOne();
                    // A mutex must be released by the thread that owns it, which is why a separate
                    // thread both takes and frees it.
                    mutex.ReleaseMutex();
                }
            });
            holder.Start();
            held.WaitOne();
            try
            {
                var error = Assert.ThrowsAny<Exception>(() => run.Process(run.Load()));
                Assert.Equal("Processor Error: The process was cancelled.", error.Message);
            }
            finally
            {
                release.Set();
                holder.Join();
            }
            // Blank row X005 was reached before the cancel, so its exception was stored in
            // exceptions_3.txt in the run folder.
            string store = Path.Combine(run.Dir, "exceptions_3.txt");
            Assert.Equal("Error processing record 'X005' - The supplied address was empty.\n", File.ReadAllText(store).Replace("\r", ""));

            // The next run reports the stored exceptions and removes the store.
            run.Process(run.Rerun(resume: false));
            Assert.StartsWith("COMPLETE\nExceptions (1)\nError processing record 'X005'", run.ProgressOf("Progress2.txt"));
            Assert.False(File.Exists(store));
        }

        [Fact]
        public void ParentExitStopsTheRun()
        {
            // 400 rows keep the run going long enough for Progress.txt to appear and the parent to
            // be killed mid-run.
            var run = new UKRun(Many(400).ToArray());
            using (var parent = Process.Start(new ProcessStartInfo("sleep", "60") { UseShellExecute = false }))
            {
                var killer = new Thread(() =>
                {
                    // Waits for Progress.txt to exist as the sign that the run has started before
                    // killing the parent.
                    while (!File.Exists(Path.Combine(run.Dir, "Progress.txt")))
                        Thread.Sleep(10);
                    parent.Kill();
                });
                killer.Start();
                // parent.Id is passed as the process the run must watch.
                var error = Assert.ThrowsAny<Exception>(() => run.Process(run.Load(), parent.Id));
                killer.Join();
                Assert.Equal("Processor Error: The parent process has exited.", error.Message);
            }
        }
    }
}
