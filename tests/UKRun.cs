using System;
using System.IO;
using addressing;
using addressing.APIConfiguration;
using Microsoft.Win32;

namespace Tests
{
    /// <summary>
    /// A batch job as Program.Main runs it behind a granted licence (UK unless set): the engines'
    /// data folders in the registry (UK with mcconfig.ini and the reference data, US with ACMDATA,
    /// international), an SQLite source table (or the DBF tables of data/addressing/dbf) and a
    /// configuration.
    /// </summary>
    class UKRun
    {
        public readonly string Dir = Run.TempDir();
        public string Db => Path.Combine(Dir, m_config.Replace(".xml", ".db"));
        public readonly Statistics Stats = new Statistics();

        private readonly string m_config;

        /// <summary>The licence the run is granted.</summary>
        public Licence Licence = new Licence { UKAddr = true };

        public UKRun(params string[] rows)
            : this("uk.xml", "CREATE TABLE Customers (CustID TEXT, FullName TEXT, Line1 TEXT, Line2 TEXT, Town TEXT, Postcode TEXT)", rows)
        {
        }

        public UKRun(string config, string createTable, params string[] rows)
        {
            m_config = config;
            string data = Path.Combine(Dir, "ukdata");
            Directory.CreateDirectory(data);
            File.Copy(Run.Data("addressing/PAF.txt"), Path.Combine(data, "PAF.txt"));
            File.Copy(Run.Data("addressing/mcconfig.ini"), Path.Combine(data, "mcconfig.ini"));
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Wow6432Node\addressIT UK"))
                key.SetValue("", data);
            // The US data folder, with the ZIP+4 and TIGER files in ACMDATA.
            Directory.CreateDirectory(Path.Combine(data, "ACMDATA"));
            foreach (string file in Directory.GetFiles(Run.Data("addressing/ACMDATA")))
                File.Copy(file, Path.Combine(data, "ACMDATA", Path.GetFileName(file)));
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Wow6432Node\addressIT US"))
                key.SetValue("", data);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Wow6432Node\addressIT International"))
                key.SetValue("", Run.Data("addressing/intl"));

            if (rows.Length == 0)
            {
                m_config = "dbf.xml";
                Directory.CreateDirectory(Path.Combine(Dir, "dbf"));
                foreach (string file in Directory.GetFiles(Run.Data("addressing/dbf")))
                    File.Copy(file, Path.Combine(Dir, "dbf", Path.GetFileName(file)));
                return;
            }
            Sqlite.Execute(Db, createTable);
            foreach (string row in rows)
                Sqlite.Execute(Db, "INSERT INTO Customers VALUES (" + row + ")");
        }

        public Configuration Load(bool resume = false, Func<string, string> edit = null)
        {
            string xml = File.ReadAllText(Run.Data("addressing/" + m_config)).Replace("DIR", Dir);
            if (edit != null)
                xml = edit(xml);
            var cfg = new Configuration(false, resume);
            // Program adds the AddressingEngine column when more than one engine is licensed.
            bool multipleEngines = Licence.UKAddr ? Licence.USAddr || Licence.IntAddr : Licence.USAddr && Licence.IntAddr;
            cfg.Load(xml, Configuration.LoadTypes.XmlString, Stats, multipleEngines);
            return cfg;
        }

        public void Process(Configuration cfg, int? parent = null)
        {
            new Processor(cfg, Stats, parent, false, Licence).Run();
        }

        public string Progress => ProgressOf("Progress.txt");

        public string ProgressOf(string file) => File.ReadAllText(Path.Combine(Dir, file)).Replace("\r", "");

        /// <summary>
        /// A rerun with a progress file of its own: the timer of a run that failed in this process
        /// still writes the first one.
        /// </summary>
        public Configuration Rerun(bool resume) => Load(resume, x => x.Replace("Progress.txt", "Progress2.txt"));
    }
}
