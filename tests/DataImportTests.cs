/*
 * Runs the DataImport executable under Mono, both as a command-line job and as a window driven by
 * xdotool keystrokes on an X display. A command-line job reads a pathname file whose first line is
 * the source and whose second line is the output. The program writes rows tab-separated to the
 * output, and a status line to the output path plus ".complete". Unix exit codes keep only the low
 * byte, so the tests compare each error code as code & 0xff.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Tests
{
    public class DataImportTests
    {
        private readonly string m_dir = Run.TempDir();

        // Writes the pathname file (source on line 1, output on line 2) and runs DataImport.exe.
        private int Import(string source, string switches, string extra = "")
        {
            // The pathname file is rewritten for each job; Out stays the same, so jobs in one test
            // must Clear between runs.
            File.WriteAllText(Path.Combine(m_dir, "args.txt"), Run.Data(source) + "\n" + Out + "\n");
            return Run.Mono(Run.Exe("DataImport"), switches + " \"" + Path.Combine(m_dir, "args.txt") + "\" " + extra, out string _);
        }

        private string Out => Path.Combine(m_dir, "out.txt");

        private string Output => File.ReadAllText(Out).Replace("\r", "");

        /// <summary>
        /// Reads the completion file, trimmed of its line ending.
        /// </summary>
        private string Status => File.ReadAllText(Out + ".complete").Trim();

        /// <summary>
        /// Removes both files so the next job in the same test starts clean; a leftover completion
        /// file would stop that job with 1000.
        /// </summary>
        private void Clear()
        {
            File.Delete(Out);
            File.Delete(Out + ".complete");
        }

        [Fact]
        public void ListTablesListsTheUserTables()
        {
            Assert.Equal(0, Import("sample.mdb", "/LISTTABLES"));
            Assert.Equal("Customers\nOrder Details\n", Output);
            Assert.Equal("STATUS=0", Status);

            Clear();
            // An .xlsx given to /LISTTABLES fails with 1002, the same code as a missing sheet.
            Assert.Equal(1002 & 0xff, Import("sample.xlsx", "/LISTTABLES"));
            Assert.Equal("STATUS=1002", Status);
        }

        [Fact]
        public void DumpAccessWritesHeaderAndCleanedRows()
        {
            Assert.Equal(0, Import("sample.mdb", "/ACCESSHEADER /DUMPACCESS", "Customers"));
            Assert.Equal("ID\tName\tAmount\tJoined\tActive\tNotes\tPrice\n" +
                         "1\tAlice\t12.5\t01/15/2024 00:00:00\tTrue\tline1line2 tab\t9.9900\n" +
                         "2\tBob\t3\t02/01/2024 13:45:00\tFalse\t\t0.0000\n" +
                         "3\tZoë\t-1.75\t\tTrue\tunicode\t\n", Output);
            Assert.Equal("STATUS=0", Status);

            Clear();
            // The database opens, so a missing table is an error of its own, not 1002.
            Assert.Equal(1003 & 0xff, Import("sample.mdb", "/DUMPACCESS", "Missing"));
            Assert.Equal("", Output);
            Assert.Equal("ERROR=Error: No table named \"Missing\" found in the database", Status);
        }

        [Fact]
        public void CountLimitsTheRows()
        {
            // The table name contains a space, so it is quoted inside the extra arguments.
            Assert.Equal(0, Import("sample.mdb", "/DUMPACCESS", "\"Order Details\" /COUNT=3"));
            Assert.Equal("1\t10\n2\t20\n3\t30\n", Output);

            Clear();
            // For the workbook the header line is not counted: /COUNT=1 gives the header plus one
            // data row.
            Assert.Equal(0, Import("sample.xlsx", "/DUMPEXCEL", "/COUNT=1"));
            Assert.Equal("Name\tQty\tPrice\tWhen\tNote\napple\t3\t1.25\t01/15/2024\tred fruit\n", Output);
        }

        [Fact]
        public void DumpExcelWritesTheSheet()
        {
            Assert.Equal(0, Import("sample.xls", "/DUMPEXCEL"));
            Assert.Equal("Name\tQty\tPrice\tWhen\tNote\n" +
                         "apple\t3\t1.25\t01/15/2024\tred fruit\n" +
                         "pear\t10\t0.5\t02/01/2024 13:45:00\t\n" +
                         "plum\t7\t2\t03/03/2024\tx\n", Output);
            Assert.Equal("STATUS=0", Status);

            Clear();
            Assert.Equal(0, Import("sample.xlsx", "/DUMPEXCEL", "/SHEETNAME=Other"));
            Assert.Equal("a\tb\n1\t2\n", Output);

            // Without /SHEETNAME the first sheet in the schema's order; a tab in a cell becomes a space.
            Clear();
            Assert.Equal(0, Import("sheets.xlsx", "/DUMPEXCEL"));
            Assert.Equal("x\ty\n2.5\ttab here\n", Output);

            Clear();
            Assert.Equal(1002 & 0xff, Import("sample.xlsx", "/DUMPEXCEL", "/SHEETNAME=Missing"));
            Assert.Equal("STATUS=1002", Status);
        }

        [Fact]
        public void WrongSwitchesReturn1001()
        {
            // The first two calls pass no pathname file, /ACCESSHEADER alone is not a job, and
            // /DUMPEXCEL does not accept a bare table argument.
            Assert.Equal(1001 & 0xff, Run.Mono(Run.Exe("DataImport"), "/BOGUS", out string _));
            Assert.Equal(1001 & 0xff, Run.Mono(Run.Exe("DataImport"), "/ACCESSHEADER", out string _));
            Assert.Equal(1001 & 0xff, Import("sample.xls", "/DUMPEXCEL", "Sheet"));
            // A usage error exits without writing a completion file.
            Assert.False(File.Exists(Out + ".complete"));
        }

        [Fact]
        public void ExistingCompletionFileStopsTheJob()
        {
            // A completion file that already exists makes the job exit with 1000, write no output
            // and leave the old status untouched.
            File.WriteAllText(Out + ".complete", "old");
            Assert.Equal(1000 & 0xff, Import("sample.xls", "/DUMPEXCEL"));
            Assert.False(File.Exists(Out));
            Assert.Equal("old", Status);
        }

        /// <summary>
        /// Sends each xdotool command in turn, pausing 300 ms after each so the window can react.
        /// </summary>
        private static void Keys(params string[] keys)
        {
            foreach (string key in keys)
            {
                Run.Xdotool(key);
                Thread.Sleep(300);
            }
        }

        /// <summary>
        /// Starts the program with the given switches from m_dir on the test display with a UTF-8
        /// locale, then waits three seconds for the window to appear.
        /// </summary>
        private Process Gui(string args)
        {
            var psi = new ProcessStartInfo("mono", "\"" + Run.Exe("DataImport") + "\" " + args) { UseShellExecute = false, WorkingDirectory = m_dir };
            psi.EnvironmentVariables["LANG"] = "C.UTF-8";
            psi.EnvironmentVariables["DISPLAY"] = Run.Display();
            var p = Process.Start(psi);
            Thread.Sleep(3000);
            return p;
        }

        [Fact]
        public void WindowBrowsesAndRuns()
        {
            using (var p = Gui("/GUI"))
            {
                // Type the output, browse for the input, then Run.
                Keys("key Tab", "type " + Out, "key Tab", "key space", "sleep 1.5");
                Keys("type " + Run.Data("sample.xlsx"), "key Return", "sleep 2");
                // The X focus goes with the dialog, so the keys for Run are sent to the form, again
                // until they arrive.
                const string form = "search --onlyvisible --name ^DataImport$ ";
                // Up to five attempts, each waiting up to three seconds in 100 ms steps for the
                // completion file.
                for (int attempt = 0; attempt < 5 && !File.Exists(Out + ".complete"); attempt++)
                {
                    Keys(form + "windowfocus", form + "key --window %1 Tab Tab Tab space");
                    for (int i = 0; i < 30 && !File.Exists(Out + ".complete"); i++)
                        Thread.Sleep(100);
                }
                // One more Return is sent; the window must still be running afterwards, and it is
                // then killed.
                Keys("key Return");
                Assert.False(p.HasExited);
                p.Kill();
            }
            Assert.StartsWith("Name\tQty\tPrice\tWhen\tNote\napple\t3", Output);
            Assert.Equal("STATUS=0", Status);
        }

        [Fact]
        public void WindowChecksBeforeRun()
        {
            // The existing output content must survive both refused runs.
            File.WriteAllText(Out, "kept");
            using (var p = Gui("/GUI"))
            {
                // A missing input, then an existing output: each shows its warning and writes nothing.
                Keys("type /nowhere/in.xls", "key Tab", "type " + Out, "key Tab Tab Tab Tab", "key space", "key Return");
                // Five Shift+Tabs return to the input box; its text is selected and replaced with
                // a real file, then five Tabs move focus back to Run.
                Keys("key shift+Tab shift+Tab shift+Tab shift+Tab shift+Tab", "key ctrl+a", "type " + Run.Data("sample.xls"), "key Tab Tab Tab Tab Tab", "key space", "key Return");
                Thread.Sleep(1000);
                Assert.False(p.HasExited);
                p.Kill();
            }
            Assert.Equal("kept", File.ReadAllText(Out));
            Assert.False(File.Exists(Out + ".complete"));
        }

        [Fact]
        public void HelpShowsUsage()
        {
            // With /? the program stays open until Return is pressed, then exits with 0.
            using (var p = Gui("/?"))
            {
                Assert.False(p.HasExited);
                Keys("key Return");
                Assert.True(p.WaitForExit(10000));
                Assert.Equal(0, p.ExitCode);
            }
        }
    }
}
