/*
 * Checks a batch run over dBASE tables: the first run is expected to throw on record D2, then a
 * resumed run must finish the table. The test reads the written .dbf files straight from their
 * bytes to check the records, the field names, the fault flags and the progress log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using addressing.APIConfiguration;
using Xunit;

namespace Tests
{
    public class AddressingDBFTests
    {
        /// <summary>The records of a .dbf file, each as its trimmed field values joined with '|'.</summary>
        private static List<string> Rows(string path)
        {
            byte[] data = File.ReadAllBytes(path);
            // The dBASE header stores the record count as a 32-bit value at byte 4, then the
            // header length and the record length as 16-bit values at bytes 8 and 10.
            int count = BitConverter.ToInt32(data, 4), header = BitConverter.ToInt16(data, 8), length = BitConverter.ToInt16(data, 10);
            var widths = new List<int>();
            // Field descriptors are 32 bytes each, from byte 32 up to the 0x0D terminator, and
            // byte 16 of each holds the field width.
            for (int f = 32; data[f] != 0x0D; f += 32)
                widths.Add(data[f + 16]);
            var rows = new List<string>();
            for (int r = 0; r < count; r++)
            {
                // Each record starts with a one-byte deletion flag, hence the +1; with a 97-byte
                // header and 40-byte records, record 2 starts at 97 + 80 + 1 = 178.
                int offset = header + r * length + 1;
                var values = new List<string>();
                foreach (int width in widths)
                {
                    values.Add(Encoding.GetEncoding(1252).GetString(data, offset, width).Trim());
                    offset += width;
                }
                rows.Add(string.Join("|", values));
            }
            return rows;
        }

        /// <summary>The field names of a .dbf file.</summary>
        private static List<string> Names(string path)
        {
            byte[] data = File.ReadAllBytes(path);
            var names = new List<string>();
            for (int f = 32; data[f] != 0x0D; f += 32)
                names.Add(Encoding.ASCII.GetString(data, f, 11).TrimEnd('\0'));
            return names;
        }

        [Fact]
        public void BatchRunOverDbfTablesAndResume()
        {
            var run = new UKRun();
            string dbf = Path.Combine(run.Dir, "dbf");
            string fatal = Path.Combine(Configuration.GetCurrentFolder(), "fatalrecord.txt");
            // D2 is the record named in fatalrecord.txt, and the first run is expected to throw
            // while on it; deleting the file in finally keeps it out of the resumed run.
            File.WriteAllText(fatal, "D2");
            try
            {
                Assert.ThrowsAny<Exception>(() => run.Process(run.Load()));
            }
            finally { File.Delete(fatal); }
            // Substring(0, 4) keeps the ID and the first flag, as in "D2|1", so this assumes
            // two-character IDs.
            Assert.Equal(new[] { "D1|0", "D2|1" }, Rows(Path.Combine(dbf, "faults.dbf")).ConvertAll(r => r.Substring(0, 4)));

            run.Process(run.Rerun(resume: true));

            // D5 is inactive; D3 gets its company from the joined table; D2 failed as the record the
            // earlier run died on.
            Assert.Equal(new[]
            {
                "D1|1 High Street||Leeds|LS1 1AA|PREMA====VVAVXXXF|110|Y|Address|DeliveryPoint|GB_Verified",
                "D2|22 Chrch Lane||York|YO1 7HH|||N|None|Unknown|None",
                "D3|Acme Ltd|Acme House|Leeds|LS6 2BB|PREMA==CCVAACXXXF|85|Y|Address|DeliveryPoint|GB_Good",
                "D4|99 Nowhere Road||Atlantis|ZZ9 9ZZ|NOMAN|0|N|None|Unknown|None",
            }, Rows(Path.Combine(dbf, "customers_out.dbf")));
            // Names cut to ten characters stay distinct.
            Assert.Equal(new[] { "ID", "LINE1", "LINE2", "TOWN", "POSTCODE", "ErrorCode", "AddressSco", "PafFlag", "PafDescrip", "PafDescri1", "UpdateLeve" },
                Names(Path.Combine(dbf, "customers_out.dbf")));
            // After the resumed run every record's flag is back to 0, D2's included.
            Assert.Equal(new[] { "D1|0", "D2|0", "D3|0", "D4|0" }, Rows(Path.Combine(dbf, "faults.dbf")));
            Assert.Equal(new[] { "4|<Progress records=\"3\" total=\"4\" />" }, Rows(Path.Combine(dbf, "progresslog.dbf")));
            Assert.Contains("Error processing record 'D2' - A fatal exception was encountered whilst processing the record.", run.ProgressOf("Progress2.txt"));
        }
    }
}
