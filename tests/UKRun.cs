using System;
using System.IO;
using addressing;
using addressing.APIConfiguration;
using Microsoft.Win32;

namespace Tests
{
    /// <summary>
    /// A UK batch job as Program.Main runs it behind a granted licence: the UK data folder in the
    /// registry with mcconfig.ini and the reference data, an SQLite source table (or the DBF
    /// tables of data/addressing/dbf) and a configuration.
    /// </summary>
    class UKRun
    {
        public readonly string Dir = Run.TempDir();
        public string Db => Path.Combine(Dir, "uk.db");
        public readonly Statistics Stats = new Statistics();

        private readonly string m_config = "uk.xml";

        public UKRun(params string[] rows)
        {
            string data = Path.Combine(Dir, "ukdata");
            Directory.CreateDirectory(data);
            File.Copy(Run.Data("addressing/PAF.txt"), Path.Combine(data, "PAF.txt"));
            File.Copy(Run.Data("addressing/mcconfig.ini"), Path.Combine(data, "mcconfig.ini"));
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Wow6432Node\addressIT UK"))
                key.SetValue("", data);

            if (rows.Length == 0)
            {
                m_config = "dbf.xml";
                Directory.CreateDirectory(Path.Combine(Dir, "dbf"));
                foreach (string file in Directory.GetFiles(Run.Data("addressing/dbf")))
                    File.Copy(file, Path.Combine(Dir, "dbf", Path.GetFileName(file)));
                return;
            }
            Sqlite.Execute(Db, "CREATE TABLE Customers (CustID TEXT, FullName TEXT, Line1 TEXT, Line2 TEXT, Town TEXT, Postcode TEXT)");
            foreach (string row in rows)
                Sqlite.Execute(Db, "INSERT INTO Customers VALUES (" + row + ")");
        }

        public Configuration Load(bool resume = false, Func<string, string> edit = null)
        {
            string xml = File.ReadAllText(Run.Data("addressing/" + m_config)).Replace("DIR", Dir);
            if (edit != null)
                xml = edit(xml);
            var cfg = new Configuration(false, resume);
            cfg.Load(xml, Configuration.LoadTypes.XmlString, Stats, false);
            return cfg;
        }

        public void Process(Configuration cfg, int? parent = null)
        {
            new Processor(cfg, Stats, parent, false, new Licence { UKAddr = true }).Run();
        }

        public string Progress => File.ReadAllText(Path.Combine(Dir, "Progress.txt")).Replace("\r", "");
    }
}
