using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using HostedServiceOptions;
using Xunit;

namespace Tests
{
    /// <summary>Reaches the dialog's protected rules and its private controls.</summary>
    class OptionsProbe : Options
    {
        public OptionsProbe(string path, bool noTelephone = false, bool noEmail = false, int forecastHits = 1500)
            : base(path, noTelephone, noEmail, false, "customers.csv", forecastHits, 8) { }

        public T Get<T>(string name) where T : class
        {
            // The lookup uses typeof(Options), because private fields of a base class are not
            // found through the derived type.
            return (T)typeof(Options).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this);
        }

        public string ControlText(string name) => Get<Control>(name).Text;
        public bool Checked(string name) => Get<CheckBox>(name).Checked;
        /// <summary>
        /// "new" hides each protected member behind a public one of the same name so the tests can
        /// call it.
        /// </summary>
        public new bool TelephoneValid() => base.TelephoneValid();
        public new bool ServiceSelected() => base.ServiceSelected();
        public new bool OptionsOK() => base.OptionsOK();
        public new void RefreshForecastSaving() => base.RefreshForecastSaving();
        public new void SetControlsByNationality() => base.SetControlsByNationality();
        public new bool TabPageIsPresent(string name) => base.TabPageIsPresent(name);
    }

    public class HostedServiceOptionsTests
    {
        private readonly string m_dir = Run.TempDir();

        private string Config(string name = "options_uk.xml")
        {
            string path = Path.Combine(m_dir, "config.xml");
            File.Copy(Run.Data(name), path, true);
            return path;
        }

        private Process Dialog(string path, int forecastHits)
        {
            var psi = new ProcessStartInfo("mono", "\"" + Run.Exe("HostedServiceOptions") + "\" \"" + path + "\" false false false customers.csv " + forecastHits + " 8")
            {
                UseShellExecute = false,
                RedirectStandardError = true
            };
            psi.EnvironmentVariables["LANG"] = "C.UTF-8";
            psi.EnvironmentVariables["DISPLAY"] = Run.Display();
            // Makes Mono ignore case and backslashes in the paths the program uses.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            var p = Process.Start(psi);
            // The title pattern allows for any nationality, since the title changes with it.
            Run.WaitForWindow("^Hosted Service .*Options$");
            return p;
        }

        private static void Key(string keys)
        {
            Run.Xdotool("key " + keys);
            Thread.Sleep(500);
        }

        [Fact]
        public void OpenShowsTheConfigSettings()
        {
            using (var dialog = new OptionsProbe(Config()))
            {
                Assert.Equal("Jane Smith", dialog.ControlText("tbName"));
                Assert.Equal("01234 567890", dialog.ControlText("tbTelephone"));
                Assert.Equal("UK", dialog.ControlText("cmbxNationality"));
                Assert.True(dialog.Checked("cbAddressing"));
                Assert.True(dialog.Checked("cbDPS"));
                Assert.True(dialog.Checked("cbMPS"));
                Assert.Equal("Save", dialog.ControlText("btnSave"));
                Assert.True(dialog.TabPageIsPresent("tabPageCostForecast"));
                // 1500 forecast hits with the config's costs.
                Assert.Equal("£600", dialog.ControlText("lblSaving"));
            }
            // A path that does not exist opens an empty form for a new config. forecastHits -1
            // removes the cost forecast tab.
            using (var dialog = new OptionsProbe(Path.Combine(m_dir, "new.xml"), forecastHits: -1))
            {
                Assert.Equal("Create New Config", dialog.ControlText("btnSave"));
                Assert.False(dialog.TabPageIsPresent("tabPageCostForecast"));
                Assert.Equal("", dialog.ControlText("tbName"));
            }
        }

        [Fact]
        public void FlagsDisableTelephoneAndEmail()
        {
            // The second Config() copies the file again before it is read. The stored preference
            // is true, so the noTelephone flag must override it.
            File.WriteAllText(Config(), File.ReadAllText(Config()).Replace("<MPS>true</MPS>", "<ConsumerTelephonePreference>true</ConsumerTelephonePreference>"));
            using (var dialog = new OptionsProbe(Path.Combine(m_dir, "config.xml"), noTelephone: true, noEmail: true))
            {
                Assert.False(dialog.Get<GroupBox>("groupBoxTelephoneSuppression").Enabled);
                Assert.False(dialog.Checked("cbConsumerTelephonePreference"));
                Assert.False(dialog.Get<CheckBox>("cbEmailVerification").Enabled);
                Assert.False(dialog.Checked("cbEmailVerification"));
            }
        }

        [Fact]
        public void SetControlsByNationalitySwitchesLayouts()
        {
            using (var dialog = new OptionsProbe(Config()))
            {
                dialog.Get<ComboBox>("cmbxNationality").Text = "US";
                dialog.SetControlsByNationality();
                Assert.Equal("Hosted Service US Options", dialog.Text);
                Assert.False(dialog.TabPageIsPresent("tabPagePAF"));
                Assert.False(dialog.TabPageIsPresent("tabPageDnBNames"));
                Assert.False(dialog.Get<GroupBox>("groupBoxGoneaway").Enabled);
                Assert.Equal("$600", dialog.ControlText("lblSaving"));

                dialog.Get<ComboBox>("cmbxNationality").Text = "Worldwide";
                dialog.SetControlsByNationality();
                Assert.False(dialog.Get<CheckBox>("cbAddressing").Visible);
                // In the Worldwide layout the foreign addressing box takes the hidden box's place.
                Assert.Equal(dialog.Get<CheckBox>("cbAddressing").Top, dialog.Get<CheckBox>("cbForeignAddressing").Top);

                dialog.Get<ComboBox>("cmbxNationality").Text = "UK";
                dialog.SetControlsByNationality();
                // Applying the UK layout twice must not add tab pages twice; the count stays at 6.
                dialog.SetControlsByNationality();
                Assert.Equal(6, dialog.Get<TabControl>("tabControl").TabPages.Count);
                Assert.True(dialog.TabPageIsPresent("tabPagePAF"));
                Assert.Equal("Goneaway Suppressions:", dialog.ControlText("groupBoxGoneaway"));
                Assert.Equal("£600", dialog.ControlText("lblSaving"));
            }
        }

        [Fact]
        public void RefreshForecastSavingUsesTheCosts()
        {
            using (var dialog = new OptionsProbe(Config(), forecastHits: 1000))
            {
                dialog.Get<Control>("mtbProductionCost").Text = "0.125";
                dialog.Get<Control>("mtbMailingCost").Text = "";
                dialog.RefreshForecastSaving();
                // 1000 hits × 0.125 = 125; the empty mailing cost adds nothing.
                Assert.Equal("£125", dialog.ControlText("lblSaving"));
            }
        }

        [Fact]
        public void ValidationRules()
        {
            using (var dialog = new OptionsProbe(Config()))
            {
                Assert.True(dialog.OptionsOK());

                dialog.Get<Control>("tbTelephone").Text = "01234 567";
                // A number of digits and spaces passes; a letter or too few digits fails.
                Assert.True(dialog.TelephoneValid());
                dialog.Get<Control>("tbTelephone").Text = "12 34x";
                Assert.False(dialog.TelephoneValid());
                dialog.Get<Control>("tbTelephone").Text = "1234";
                Assert.False(dialog.TelephoneValid());

                Assert.True(dialog.ServiceSelected());
                // With these three cleared, no service is left selected.
                foreach (string box in new[] { "cbEmailVerification", "cbAddressing", "cbMPS" })
                    dialog.Get<CheckBox>(box).Checked = false;
                Assert.False(dialog.ServiceSelected());

                // A PAF box counts for UK data only, where its tab is shown.
                dialog.Get<CheckBox>("cbBarcode").Checked = true;
                Assert.True(dialog.ServiceSelected());
                dialog.Get<ComboBox>("cmbxNationality").Text = "US";
                dialog.SetControlsByNationality();
                // The US layout removes the PAF tab, so the barcode box no longer counts.
                Assert.False(dialog.ServiceSelected());
            }
        }

        [Fact]
        public void SaveWritesConfigAndForecastAndReopens()
        {
            string path = Config();
            // The forecast file is written beside the executable. It is deleted so the check reads
            // this run's file.
            string forecast = Path.Combine(Path.GetDirectoryName(Run.Exe("HostedServiceOptions")), "forecast_settings.xml");
            File.Delete(forecast);
            File.WriteAllText(path, File.ReadAllText(path).Replace("<Nationality>UK", "<Nationality>US"));
            using (var p = Dialog(path, 1500))
            {
                // Three shift+Tabs from the first focus reach Save.
                Key("shift+Tab shift+Tab shift+Tab");
                Key("space");
                Assert.True(p.WaitForExit(10000));
                Assert.Equal(0, p.ExitCode);
            }
            Assert.Contains("<productioncost>0.20</productioncost>", File.ReadAllText(forecast));
            Assert.Contains("<Nationality>US</Nationality>", File.ReadAllText(path));
            using (var dialog = new OptionsProbe(path))
            {
                Assert.Equal("Acme Mailing Ltd", dialog.ControlText("tbCompany"));
                Assert.Equal("US", dialog.ControlText("cmbxNationality"));
                Assert.True(dialog.Checked("cbAddressing"));
                Assert.True(dialog.Checked("cbEmailVerification"));
            }
        }

        [Fact]
        public void SaveWithMissingFieldsWritesNothing()
        {
            string path = Path.Combine(m_dir, "new.xml");
            using (var p = Dialog(path, -1))
            {
                Key("shift+Tab shift+Tab shift+Tab");
                Key("space");
                // Return dismisses the warning. The dialog stays open and no config is written.
                Key("Return");
                Assert.False(p.HasExited);
                p.Kill();
            }
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void CancelWritesCancelAndExits1()
        {
            using (var p = Dialog(Config(), 1500))
            {
                // One shift+Tab reaches Cancel.
                Key("shift+Tab");
                Key("space");
                Assert.True(p.WaitForExit(10000));
                Assert.Equal(1, p.ExitCode);
                // The last line: Mono's X driver may warn first ("Could not set X locale modifiers").
                string[] errors = p.StandardError.ReadToEnd().Trim().Split('\n');
                Assert.Equal("cancel", errors[errors.Length - 1]);
            }
        }
    }
}
