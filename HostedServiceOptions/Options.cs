/*
 * Presents a tabbed options form that loads a hosted-service XML config into check boxes, radio
 * buttons and text boxes, lets the user edit them, and writes the whole set back to the same path.
 * The constructor reads that config and a separate forecast_settings.xml beside the executable.
 * SetControlsByNationality then reshapes the form for UK, US or Worldwide data, disabling sections
 * and removing the PAF and Dun and Bradstreet tabs outside the UK. Save runs OptionsOK, then
 * SaveSettingsToXML and, when the forecast tab exists, SaveForecastSettings, and then ends the
 * process with exit code 0. Reading relies on nodeOrBlank, which finds elements by name anywhere
 * in the document, so element names written by the save methods must stay unique across sections.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Xml;

namespace HostedServiceOptions
{
    public partial class Options : Form
    {
        /// <summary>
        /// Path of the config file read and written by this form. Like the fields below it is
        /// static, so every instance shares the values stored by the latest constructor call.
        /// </summary>
        private static string XMLConfigFilePath = null;
        /// <summary>
        /// Set by the caller when the data has no telephone field. It disables the telephone
        /// suppression group and stops the saved telephone flags from being reloaded.
        /// </summary>
        private static bool noTelephone = false;
        /// <summary>
        /// Counterpart of noTelephone for email: when true, email verification is disabled,
        /// unchecked and never restored from the file.
        /// </summary>
        private static bool noEmail = false;
        /// <summary>
        /// When true, the Save button reads Continue and the window's control box is removed.
        /// </summary>
        private static bool continueButton = false;
        /// <summary>
        /// Input file name copied into the Data section on save; a null from the caller is stored
        /// as an empty string.
        /// </summary>
        private static string fileName = null;
        /// <summary>
        /// Estimated suppression hit count shown on the cost forecast tab. A value of -1 removes
        /// the tab, and no saving is calculated.
        /// </summary>
        private static int forecastHits = 0;
        /// <summary>
        /// Written unchanged into the UniqueRefLength element on save; no control on the form edits
        /// it.
        /// </summary>
        private static int uniqueRefLength = 0;

        /// <summary>
        /// The order of steps matters. The forecast tab loads before the nationality is known, so
        /// its currency sign is corrected when SetControlsByNationality calls RefreshForecastSaving
        /// later. The nationality layout runs before PopulateFormControls, so saved check states
        /// land on controls that are already shown, hidden or disabled.
        /// </summary>
        public Options(string XMLPath, bool NoTelephone, bool NoEmail, bool ContinueButton, string FileName, int ForecastHits, int UniqueRefLength)
        {
            InitializeComponent();
            XMLConfigFilePath = XMLPath; 
            noTelephone = NoTelephone;
            noEmail = NoEmail;
            continueButton = ContinueButton;
            fileName = ((FileName == null) ? "" : FileName);
            forecastHits = ForecastHits;
            uniqueRefLength = UniqueRefLength;

            // With continueButton set the button reads Continue, but a missing config file further
            // down replaces that text with Create New Config.
            if (continueButton == true)
            {
                btnSave.Text = "Continue";
                ControlBox = false;
            }

            // Removing the tab also keeps ServiceSelected from scanning it and makes btnSave_Click
            // skip SaveForecastSettings, since both look only at pages still in tabControl.
            if (forecastHits == -1)
                tabControl.TabPages.Remove(tabPageCostForecast);
            else
                LoadForecastTab();

            // The region is first set from a validated read; when the file exists,
            // PopulateFormControls overwrites it later with the raw Region text.
            cmbxRegion.Text = GetRegionOfUserFromConfig();

            ShowOrHideTelephoneAndEmailOptions();

            // The config nationality is limited to UK, US or Worldwide, with UK as the fallback,
            // so SetControlsByNationality always meets one of its three branches here.
            cmbxNationality.Text = GetNationalityOfDataFromConfig();
            SetControlsByNationality();

            // Without a config file the controls keep their designer defaults: every check box
            // unchecked, with Permanent and both Individual Level options selected.
            if (File.Exists(XMLConfigFilePath))
                PopulateFormControls();
            else
                btnSave.Text = "Create New Config";

        }

        /// <summary>
        /// Fills the two cost boxes and the hit count, then computes the saving once. The
        /// constructor calls it only when forecastHits is not -1.
        /// </summary>
        protected void LoadForecastTab()
        {
            // These defaults apply when the settings file is absent or an element is missing or
            // empty, so an empty element written by SaveForecastSettings comes back as 0.20.
            string productionCost = "0.20";
            string mailingCost = "0.20";

            // The file sits beside the executable, not beside the config file, so one pair of cost
            // figures is shared by every config edited from that install.
            string forecast_settings_path = Application.StartupPath + "\\forecast_settings.xml";

            if (File.Exists(forecast_settings_path))
            {
                XmlDocument _XmlDoc = new XmlDocument();
                // A null resolver stops the document from fetching external DTDs or entities while
                // loading.
                _XmlDoc.XmlResolver = null;
                // Malformed XML throws here, and neither this method nor the constructor catches
                // the exception.
                _XmlDoc.Load(forecast_settings_path);

                string prodCost = nodeOrBlank("productioncost", _XmlDoc);
                if (!string.IsNullOrEmpty(prodCost))
                    productionCost = prodCost;

                string mailCost = nodeOrBlank("mailingcost", _XmlDoc);
                if (!string.IsNullOrEmpty(mailCost))
                    mailingCost = mailCost;
            }

            mtbProductionCost.Text = productionCost;
            mtbMailingCost.Text = mailingCost;

            // The hit count stays fixed for the life of the form; only the two costs can change
            // the saving.
            lblSuppressionHits.Text = forecastHits.ToString();
            RefreshForecastSaving();
        }

        protected void RefreshForecastSaving()
        {
            double prodCost = (!string.IsNullOrEmpty(mtbProductionCost.Text)) ? Convert.ToDouble(mtbProductionCost.Text) : 0;
            double mailingCost = (!string.IsNullOrEmpty(mtbMailingCost.Text)) ? Convert.ToDouble(mtbMailingCost.Text) : 0;

            // Each suppressed item saves both its production and its mailing cost. Example: costs
            // of 0.20 and 0.20 with 1234 hits give 0.40 × 1234 = 493.6.
            double saving = (prodCost + mailingCost) * forecastHits;

            // Only UK shows pounds. US, Worldwide and an empty nationality (as during the first
            // call from LoadForecastTab) show dollars.
            string currencySymbol = ((cmbxNationality.Text == "UK") ? "£" : "$");
            
            // Rounding uses the default to-even midpoint rule, and ToString drops trailing zeros.
            // So 493.6 displays as £493.6 and 600 as £600, not £600.00.
            lblSaving.Text = currencySymbol + Math.Round(saving, 2).ToString();
        }

        /// <summary>
        /// Called once, from the constructor, so each disabled caption gets its suffix only once; a
        /// second call would append the suffix again.
        /// </summary>
        protected void ShowOrHideTelephoneAndEmailOptions()
        {
            if (noTelephone == true)
            {
                // Disabling the group blocks its two boxes. Unchecking them keeps them out of the
                // saved TelephoneSuppression element and from satisfying ServiceSelected.
                groupBoxTelephoneSuppression.Enabled = false;
                groupBoxTelephoneSuppression.Text = groupBoxTelephoneSuppression.Text + "  (disabled because no telephone field is present in the data)";
                cbConsumerTelephonePreference.Checked = false;
                cbBusinessTelephonePreference.Checked = false;
            }

            if (noEmail == true)
            {
                cbEmailVerification.Enabled = false;
                cbEmailVerification.Text = cbEmailVerification.Text + "  (disabled because no email field is present in the data)";
                cbEmailVerification.Checked = false;
            }
        }

        /// <summary>
        /// Reshapes the form for the nationality text. UK enables the four UK suppression groups
        /// and restores the PAF and Dun and Bradstreet tabs. US and Worldwide disable those groups
        /// with an explanatory caption and remove both tabs. Any other text changes only the title
        /// and the forecast. Check states are left alone, so boxes ticked while UK was selected
        /// stay checked inside disabled groups.
        /// </summary>
        protected void SetControlsByNationality()
        {
            string nationality = cmbxNationality.Text;
            // The title shows whatever text the box holds, for example "Hosted Service US
            // Options".
            this.Text = "Hosted Service " + nationality + " Options";

            if (nationality == "UK")
            {
                lblProductionCost.Text = "Production Cost Per Item:    £";
                lblMailingCost.Text = "Mailing Cost Per Item:    £";

                groupBoxGoneaway.Enabled = true;
                groupBoxGoneaway.Text = "Goneaway Suppressions:";

                groupBoxNewAddress.Enabled = true;
                groupBoxNewAddress.Text = "Provide New Address:";

                groupBoxDeceased.Enabled = true;
                groupBoxDeceased.Text = "Deceased Suppressions:";

                groupBoxMailingPreference.Enabled = true;
                groupBoxMailingPreference.Text = "Mailing Preference Suppressions:";

                // Tabs removed for US or Worldwide are added back at the end of the tab strip. The
                // presence check prevents adding the same page twice when UK is chosen again.
                if (!TabPageIsPresent("tabPagePAF"))
                    tabControl.TabPages.Add(tabPagePAF);

                if (!TabPageIsPresent("tabPageDnBNames"))
                    tabControl.TabPages.Add(tabPageDnBNames);

                cbAddressing.Text = "UK Address Validation/Correction (Royal Mail)";
                cbAddressing.Visible = true;
                cbDPS.Visible = true;
                cbDPS.Text = "Add DPS (Delivery Point Suffix) Codes to Data";
                cbUDPRN.Visible = true;
                cbUDPRN.Text = "Add UDPRN (Unique Delivery Point Reference Number) Codes to Data";
                // The USPS boxes are hidden whenever UK is chosen, leaving DPS and UDPRN in their
                // place.
                cbUSPSDPV.Visible = false;
                cbUSPSNCOA.Visible = false;

                // Positions are relative to cbAddressing, which has Top 47 in the designer. That
                // puts foreign addressing at 147, its geocodes at 177 and email verification at
                // 217, leaving room for the UK or USPS sub-options.
                cbForeignAddressing.Top = cbAddressing.Top + 100;
                cbForeignAddressGeocodes.Top = cbForeignAddressing.Top + 30;
                cbEmailVerification.Top = cbForeignAddressing.Top + 70;
            }
            else if (nationality == "US")
            {
                lblProductionCost.Text = "Production Cost Per Item:    $";
                lblMailingCost.Text = "Mailing Cost Per Item:    $";
                
                groupBoxGoneaway.Enabled = false;
                groupBoxGoneaway.Text = "Goneaway Suppressions: (only available for UK data)";
                groupBoxNewAddress.Enabled = false;
                groupBoxNewAddress.Text = "Provide New Address: (only available for UK data)";
                groupBoxDeceased.Enabled = false;
                groupBoxDeceased.Text = "Deceased Suppressions: (only available for UK data)";
                groupBoxMailingPreference.Enabled = false;
                groupBoxMailingPreference.Text = "Mailing Preference Suppressions: (only available for UK data)";

                // Outside the UK the PAF and Dun and Bradstreet tabs are removed entirely. This
                // also keeps their boxes out of ServiceSelected, and SaveSettingsToXML skips their
                // sections.
                tabControl.TabPages.Remove(tabPagePAF);
                tabControl.TabPages.Remove(tabPageDnBNames);

                cbAddressing.Text = "US Address Validation/Correction/NCOA (USPS)";
                cbAddressing.Visible = true;
                cbDPS.Visible = false;
                cbUDPRN.Visible = false;
                cbUSPSDPV.Visible = true;
                // The USPS boxes take the horizontal slot of the hidden DPS box (Left 77), moving
                // in from their designer position of 340.
                cbUSPSDPV.Left = cbDPS.Left;
                cbUSPSNCOA.Visible = true;
                cbUSPSNCOA.Left = cbDPS.Left;

                cbForeignAddressing.Top = cbAddressing.Top + 100;
                cbForeignAddressGeocodes.Top = cbForeignAddressing.Top + 30;
                cbEmailVerification.Top = cbForeignAddressing.Top + 70;
            }
            else if (nationality == "Worldwide")
            {
                lblProductionCost.Text = "Production Cost Per Item:    $";
                lblMailingCost.Text = "Mailing Cost Per Item:    $";
                
                groupBoxGoneaway.Enabled = false;
                groupBoxGoneaway.Text = "Goneaway Suppressions: (only available for UK data)";
                groupBoxNewAddress.Enabled = false;
                groupBoxNewAddress.Text = "Provide New Address: (only available for UK data)";
                groupBoxDeceased.Enabled = false;
                groupBoxDeceased.Text = "Deceased Suppressions: (only available for UK data)";
                groupBoxMailingPreference.Enabled = false;
                groupBoxMailingPreference.Text = "Mailing Preference Suppressions: (only available for UK data)";

                tabControl.TabPages.Remove(tabPagePAF);
                tabControl.TabPages.Remove(tabPageDnBNames);

                // Worldwide hides the domestic address option and its sub-options, so foreign
                // addressing moves up into that row.
                cbAddressing.Visible = false;
                cbDPS.Visible = false;
                cbUDPRN.Visible = false;
                cbUSPSDPV.Visible = false;
                cbUSPSNCOA.Visible = false;

                // With cbAddressing at 47, this puts foreign addressing at 47, geocodes at 77 and
                // email at 117.
                cbForeignAddressing.Top = cbAddressing.Top;
                cbForeignAddressGeocodes.Top = cbForeignAddressing.Top + 30;
                cbEmailVerification.Top = cbForeignAddressing.Top + 70;
            }

            // Keeps the currency sign and the saving in step with the new nationality. It is
            // skipped when the forecast tab was removed because forecastHits is -1.
            if (forecastHits > -1)
                RefreshForecastSaving();
        }

        /// <summary>
        /// Matches on the designer Name of each page still held by tabControl, so a removed page
        /// reports false even though its TabPage object still exists.
        /// </summary>
        protected bool TabPageIsPresent(string tabPageToSearchFor)
        {
            foreach (TabPage tabPage in tabControl.TabPages)
            {
                if (tabPage.Name == tabPageToSearchFor)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Applies the saved config to the controls. Most flags are only ever set to true, so a
        /// missing element, or one not exactly "true", leaves the designer default of unchecked.
        /// Setting Checked raises the CheckedChanged handlers, so the same dependency rules as user
        /// clicks apply.
        /// </summary>
        protected void PopulateFormControls()
        {
            XmlDocument _XmlDoc = new XmlDocument();
            _XmlDoc.XmlResolver = null;
            _XmlDoc.Load(XMLConfigFilePath);
                        
            // Lookups match element names anywhere in the document, so the Contact, Data and
            // Services nesting written by SaveSettingsToXML is not checked here.
            tbName.Text = nodeOrBlank("Name", _XmlDoc);
            tbCompany.Text = nodeOrBlank("Company", _XmlDoc);
            tbTelephone.Text = nodeOrBlank("Telephone", _XmlDoc);
            tbEmail.Text = nodeOrBlank("Email", _XmlDoc);
            tbCustID.Text = nodeOrBlank("CustID", _XmlDoc);

            // Unlike GetRegionOfUserFromConfig, this assigns the stored text without checking it
            // against allowed values.
            cmbxRegion.Text = nodeOrBlank("Region", _XmlDoc);
            tbComments.Text = nodeOrBlank("Comments", _XmlDoc);

            // Setting cbAddressing.Checked raises cbAddressing_CheckedChanged, which already
            // enables the four sub-options; the explicit Enabled lines make the same change
            // directly.
            if (nodeOrBlank("Addressing", _XmlDoc) == "true")
            {
                cbAddressing.Checked = true;

                cbDPS.Enabled = true;
                cbUDPRN.Enabled = true;
                cbUSPSDPV.Enabled = true;
                cbUSPSNCOA.Enabled = true;

                // UK configs contain only DPS and UDPRN, and other configs only DPV and USPSNCOA,
                // because SaveSettingsToXML writes one pair depending on nationality.
                if (nodeOrBlank("DPS", _XmlDoc) == "true")
                    cbDPS.Checked = true;
                if (nodeOrBlank("UDPRN", _XmlDoc) == "true")
                    cbUDPRN.Checked = true;
                if (nodeOrBlank("DPV", _XmlDoc) == "true")
                    cbUSPSDPV.Checked = true;
                if (nodeOrBlank("USPSNCOA", _XmlDoc) == "true")
                    cbUSPSNCOA.Checked = true;
            }
            else
            {
                // Clearing and disabling the sub-options keeps them consistent with an unchecked
                // address option, matching what cbAddressing_CheckedChanged does on a click.
                cbDPS.Checked = false;
                cbDPS.Enabled = false;
                cbUDPRN.Checked = false;
                cbUDPRN.Enabled = false;
                cbUSPSDPV.Checked = false;
                cbUSPSDPV.Enabled = false;
                cbUSPSNCOA.Checked = false;
                cbUSPSNCOA.Enabled = false;
            }
            
            // Foreign addressing follows the same pattern: its geocodes option is enabled only
            // when the parent flag is true.
            if (nodeOrBlank("ForeignAddressing", _XmlDoc) == "true")
            {
                cbForeignAddressing.Checked = true;

                cbForeignAddressGeocodes.Enabled = true;

                if (nodeOrBlank("ForeignAddressGeocodes", _XmlDoc) == "true")
                    cbForeignAddressGeocodes.Checked = true;
            }
            else
            {
                cbForeignAddressGeocodes.Checked = false;
                cbForeignAddressGeocodes.Enabled = false;
            }

            // When the data has no email field, the box stays unchecked and disabled as
            // ShowOrHideTelephoneAndEmailOptions left it, whatever the file says.
            if (noEmail == false)
            {
                if (nodeOrBlank("EmailVerification", _XmlDoc) == "true")
                    cbEmailVerification.Checked = true;
            }

            // Any value other than the exact Temporary text, including a missing element, selects
            // Permanent.
            if (nodeOrBlank("PermOrTemp", _XmlDoc) == "Temporary Suppressions")
                rbTemp.Checked = true;
            else
                rbPerm.Checked = true;

            // Only the exact Individual text selects Individual; anything else selects Family.
            // Non-UK configs have no Goneaway element, so loading one turns on Family Level even
            // though the designer default is Individual.
            if (nodeOrBlank("GoneawayLevel", _XmlDoc) == "Individual Level (matching on Name and Address)")
                rbGoneawayLevelIndividual.Checked = true;
            else
                rbGoneawayLevelFamily.Checked = true;

            if (nodeOrBlank("disConnectGoneaway", _XmlDoc) == "true")
                cbDisconnectGoneaway.Checked = true;
            if (nodeOrBlank("GAS", _XmlDoc) == "true")
                cbGAS.Checked = true;
            if (nodeOrBlank("MilleniumSmartdepart", _XmlDoc) == "true")
                cbMilleniumSmartdepart.Checked = true;
            if (nodeOrBlank("NCOAUpdate", _XmlDoc) == "true")
                cbNCOAUpdate.Checked = true;
            if (nodeOrBlank("MilleniumSmartlink", _XmlDoc) == "true")
                cbMilleniumSmartlink.Checked = true;
            if (nodeOrBlank("EquifaxReconnect", _XmlDoc) == "true")
                cbEquifaxReconnect.Checked = true;
            if (nodeOrBlank("disconnectDeceased", _XmlDoc) == "true")
                cbDisconnectDeceased.Checked = true;
            if (nodeOrBlank("TBR", _XmlDoc) == "true")
                cbTBR.Checked = true;
            if (nodeOrBlank("Mortascreen", _XmlDoc) == "true")
                cbMortascreen.Checked = true;
            if (nodeOrBlank("NDR", _XmlDoc) == "true")
                cbNDR.Checked = true;
            // MPSDeceased is read before MPS. If MPS is true, cbMPS_CheckedChanged then forces
            // MPSDeceased checked and disabled, so its own stored value no longer matters.
            if (nodeOrBlank("MPSDeceased", _XmlDoc) == "true")
                cbMPSDeceased.Checked = true;

            // As with GoneawayLevel, a missing element, which is the case in every non-UK config,
            // selects Family Level.
            if (nodeOrBlank("MailingPreferenceLevel", _XmlDoc) == "Individual Level (matching on Name and Address)")
                rbMailingPreferenceLevelIndividual.Checked = true;
            else
                rbMailingPreferenceLevelFamily.Checked = true;

            if (nodeOrBlank("MPS", _XmlDoc) == "true")
                cbMPS.Checked = true;
           
            // The same guard as for email: disabled telephone boxes are not re-checked from the
            // file.
            if (noTelephone == false)
            {
                if (nodeOrBlank("ConsumerTelephonePreference", _XmlDoc) == "true")
                    cbConsumerTelephonePreference.Checked = true;
                if (nodeOrBlank("BusinessTelephonePreference", _XmlDoc) == "true")
                    cbBusinessTelephonePreference.Checked = true;
            }

            // PAF, Dun and Bradstreet and Names flags exist only in UK configs. The Select All
            // boxes are never stored, so they always start unchecked.
            if (nodeOrBlank("AddressKey", _XmlDoc) == "true")
                cbAddressKey.Checked = true;
            if (nodeOrBlank("Barcode", _XmlDoc) == "true")
                cbBarcode.Checked = true;
            if (nodeOrBlank("Easting", _XmlDoc) == "true")
                cbEasting.Checked = true;
            if (nodeOrBlank("Northing", _XmlDoc) == "true")
                cbNorthing.Checked = true;
            if (nodeOrBlank("CountryCode", _XmlDoc) == "true")
                cbCountryCode.Checked = true;
            if (nodeOrBlank("Lattitude", _XmlDoc) == "true")
                cbLattitude.Checked = true;
            if (nodeOrBlank("Longitude", _XmlDoc) == "true")
                cbLongitude.Checked = true;
            if (nodeOrBlank("LocalEducationAuthority", _XmlDoc) == "true")
                cbLocalEducationAuthority.Checked = true;
            if (nodeOrBlank("HealthAreaCode", _XmlDoc) == "true")
                cbHealthAreaCode.Checked = true;
            if (nodeOrBlank("PrimaryCareTrust", _XmlDoc) == "true")
                cbPrimaryCareTrust.Checked = true;
            if (nodeOrBlank("WardCountyCode", _XmlDoc) == "true")
                cbWardCountyCode.Checked = true;
            if (nodeOrBlank("WardDistrict", _XmlDoc) == "true")
                cbWardDistrict.Checked = true;
            if (nodeOrBlank("WardCode", _XmlDoc) == "true")
                cbWardCode.Checked = true;
            if (nodeOrBlank("GridQuality", _XmlDoc) == "true")
                cbGridQuality.Checked = true;
            if (nodeOrBlank("GovOfficeRegionCode", _XmlDoc) == "true")
                cbGovOfficeRegionCode.Checked = true;
            if (nodeOrBlank("Constituency", _XmlDoc) == "true")
                cbConstituency.Checked = true;
            if (nodeOrBlank("EuroElectoralRegion", _XmlDoc) == "true")
                cbEuroElectoralRegion.Checked = true;
            if (nodeOrBlank("MultiRes", _XmlDoc) == "true")
                cbMultiRes.Checked = true;

            if (nodeOrBlank("DunsNumber", _XmlDoc) == "true")
                cbDunsNumber.Checked = true;
            if (nodeOrBlank("DunsTelephone", _XmlDoc) == "true")
                cbDunsTelephone.Checked = true;
            if (nodeOrBlank("DunsFax", _XmlDoc) == "true")
                cbDunsFax.Checked = true;
            if (nodeOrBlank("SIC1972", _XmlDoc) == "true")
                cbSIC1972.Checked = true;
            if (nodeOrBlank("SIC2003", _XmlDoc) == "true")
                cbSIC2003.Checked = true;
            if (nodeOrBlank("NumEmployeesAtSite", _XmlDoc) == "true")
                cbNumEmployeesAtSite.Checked = true;
            if (nodeOrBlank("NumEmployeesAtCompany", _XmlDoc) == "true")
                cbNumEmployeesAtCompany.Checked = true;
            if (nodeOrBlank("HeadOfficeFlag", _XmlDoc) == "true")
                cbHeadOfficeFlag.Checked = true;
            if (nodeOrBlank("Turnover", _XmlDoc) == "true")
                cbTurnover.Checked = true;
            if (nodeOrBlank("YearStarted", _XmlDoc) == "true")
                cbYearStarted.Checked = true;
            if (nodeOrBlank("ExecutiveCount", _XmlDoc) == "true")
                cbExecutiveCount.Checked = true;
            if (nodeOrBlank("ExecutiveNames", _XmlDoc) == "true")
                cbExecutiveNames.Checked = true;

            if (nodeOrBlank("FullName", _XmlDoc) == "true")
                cbFullName.Checked = true;
            if (nodeOrBlank("Prefix", _XmlDoc) == "true")
                cbPrefix.Checked = true;
            if (nodeOrBlank("FirstNames", _XmlDoc) == "true")
                cbFirstNames.Checked = true;
            if (nodeOrBlank("MiddleNames", _XmlDoc) == "true")
                cbMiddleNames.Checked = true;
            if (nodeOrBlank("LastName", _XmlDoc) == "true")
                cbLastName.Checked = true;
            if (nodeOrBlank("Gender", _XmlDoc) == "true")
                cbGender.Checked = true;
            if (nodeOrBlank("DateOfBirth", _XmlDoc) == "true")
                cbDateOfBirth.Checked = true;
        }

        /// <summary>
        /// Replaces the config file with the current control state. Flags are written only as
        /// "true" elements when checked, which matches the reader's test for exactly "true".
        /// UK-only sections are omitted for other nationalities. Any exception is passed by its
        /// message to Program.WriteErrorAndClose.
        /// </summary>
        protected void SaveSettingsToXML()
        {
            try
            {
                // Because the old file is deleted first, a write that fails partway leaves a
                // partial file or none, not the previous settings.
                if (File.Exists(XMLConfigFilePath))
                    File.Delete(XMLConfigFilePath);

                // Creates the folder of the config path when it is missing, so XmlWriter.Create
                // can open the file there.
                if (!Directory.Exists(Path.GetDirectoryName(XMLConfigFilePath)))
                    Directory.CreateDirectory(Path.GetDirectoryName(XMLConfigFilePath));

                XmlWriterSettings _XmlWriterSetting = new XmlWriterSettings();
                _XmlWriterSetting.Indent = true;
                _XmlWriterSetting.IndentChars = "\t";
                // With the declaration omitted, WriteStartDocument below adds no XML declaration;
                // it only marks the start of the document for the writer.
                _XmlWriterSetting.OmitXmlDeclaration = true;
                using (XmlWriter xmlWriter = XmlWriter.Create(XMLConfigFilePath, _XmlWriterSetting))
                {
                    xmlWriter.WriteStartDocument();
                    xmlWriter.WriteStartElement("Info");

                    xmlWriter.WriteStartElement("Contact");
                    xmlWriter.WriteElementString("Name", tbName.Text);
                    xmlWriter.WriteElementString("Company", tbCompany.Text);
                    xmlWriter.WriteElementString("Email", tbEmail.Text);
                    xmlWriter.WriteElementString("Telephone", tbTelephone.Text);
                    xmlWriter.WriteElementString("CustID", tbCustID.Text);
                    xmlWriter.WriteElementString("Region", cmbxRegion.Text);
                    xmlWriter.WriteElementString("Comments", tbComments.Text);
                    xmlWriter.WriteEndElement(); //Contact

                    xmlWriter.WriteStartElement("Data");
                    // FileName and UniqueRefLength come from the constructor arguments. Format,
                    // RecordCount and the single Field placeholder are written empty.
                    xmlWriter.WriteElementString("FileName", fileName);
                    xmlWriter.WriteElementString("Format", "");
                    xmlWriter.WriteElementString("RecordCount", "");
                    xmlWriter.WriteElementString("UniqueRefLength", uniqueRefLength.ToString());
                    // Nationality is the value GetNationalityOfDataFromConfig reads back on the
                    // next start.
                    xmlWriter.WriteElementString("Nationality", cmbxNationality.Text);

                    xmlWriter.WriteStartElement("FieldMappings");
                    xmlWriter.WriteElementString("Field", "");
                    xmlWriter.WriteEndElement(); //FieldMappings
                    
                    xmlWriter.WriteEndElement(); //Data

                    xmlWriter.WriteStartElement("Services");

                    // EmailVerification sits directly under Services, outside AddressProcessing;
                    // nodeOrBlank finds it either way.
                    if (cbEmailVerification.Checked)
                        xmlWriter.WriteElementString("EmailVerification", "true");

                    xmlWriter.WriteStartElement("AddressProcessing");
                    
                    if (cbAddressing.Checked)
                    {
                        xmlWriter.WriteElementString("Addressing", "true");

                        // Every non-UK nationality, US or Worldwide, takes the USPS branch.
                        if (cmbxNationality.Text == "UK")
                        {
                            if (cbDPS.Checked)
                                xmlWriter.WriteElementString("DPS", "true");

                            if (cbUDPRN.Checked)
                                xmlWriter.WriteElementString("UDPRN", "true");
                        }
                        else
                        {
                            if (cbUSPSDPV.Checked)
                                xmlWriter.WriteElementString("DPV", "true");

                            if (cbUSPSNCOA.Checked)
                                xmlWriter.WriteElementString("USPSNCOA", "true");
                        }
                    }

                    if (cbForeignAddressing.Checked)
                    {
                        xmlWriter.WriteElementString("ForeignAddressing", "true");

                        if (cbForeignAddressGeocodes.Checked)
                            xmlWriter.WriteElementString("ForeignAddressGeocodes", "true");
                    }

                    xmlWriter.WriteEndElement(); //AddressProcessing
                    
                    xmlWriter.WriteStartElement("Suppression");

                    // PermOrTemp is always written as one of two fixed strings, which
                    // PopulateFormControls compares against.
                    if (rbPerm.Checked)
                        xmlWriter.WriteElementString("PermOrTemp", "Permanent Suppressions");
                    else
                        xmlWriter.WriteElementString("PermOrTemp", "Temporary Suppressions");

                    // The Goneaway, ProvideNewAddress, Deceased and MailingPreference elements are
                    // written only for UK data; their controls are disabled for the other
                    // nationalities.
                    if (cmbxNationality.Text == "UK")
                    {
                        xmlWriter.WriteStartElement("Goneaway");

                        if (cbDisconnectGoneaway.Checked)
                            xmlWriter.WriteElementString("disConnectGoneaway", "true");
                        if (cbGAS.Checked)
                            xmlWriter.WriteElementString("GAS", "true");
                        if (cbMilleniumSmartdepart.Checked)
                            xmlWriter.WriteElementString("MilleniumSmartdepart", "true");

                        // Both level texts are compared by PopulateFormControls, but only the
                        // Individual text must match exactly there; the Family text is never
                        // compared.
                        if (rbGoneawayLevelIndividual.Checked)
                            xmlWriter.WriteElementString("GoneawayLevel", "Individual Level (matching on Name and Address)");
                        else
                            xmlWriter.WriteElementString("GoneawayLevel", "Family Level (matching on Surname and Address)");

                        xmlWriter.WriteEndElement(); //Goneaway

                        xmlWriter.WriteStartElement("ProvideNewAddress");

                        if (cbNCOAUpdate.Checked)
                            xmlWriter.WriteElementString("NCOAUpdate", "true");
                        if (cbMilleniumSmartlink.Checked)
                            xmlWriter.WriteElementString("MilleniumSmartlink", "true");
                        if (cbEquifaxReconnect.Checked)
                            xmlWriter.WriteElementString("EquifaxReconnect", "true");

                        xmlWriter.WriteEndElement(); //ProvideNewAddress

                        xmlWriter.WriteStartElement("Deceased");

                        if (cbDisconnectDeceased.Checked)
                            xmlWriter.WriteElementString("disconnectDeceased", "true");
                        if (cbTBR.Checked)
                            xmlWriter.WriteElementString("TBR", "true");
                        if (cbMortascreen.Checked)
                            xmlWriter.WriteElementString("Mortascreen", "true");
                        if (cbNDR.Checked)
                            xmlWriter.WriteElementString("NDR", "true");
                        if (cbMPSDeceased.Checked)
                            xmlWriter.WriteElementString("MPSDeceased", "true");

                        xmlWriter.WriteEndElement(); //Deceased

                        xmlWriter.WriteStartElement("MailingPreference");
                        
                        if (cbMPS.Checked)
                        {
                            xmlWriter.WriteElementString("MPS", "true");
                        }

                        if (rbMailingPreferenceLevelIndividual.Checked)
                            xmlWriter.WriteElementString("MailingPreferenceLevel", "Individual Level (matching on Name and Address)");
                        else
                            xmlWriter.WriteElementString("MailingPreferenceLevel", "Family Level (matching on Surname and Address)");

                        xmlWriter.WriteEndElement(); //MailingPreference
                    }

                    // TelephoneSuppression is written for every nationality, and is empty when
                    // neither box is checked.
                    xmlWriter.WriteStartElement("TelephoneSuppression");

                    if (cbConsumerTelephonePreference.Checked)
                    {
                        xmlWriter.WriteElementString("ConsumerTelephonePreference", "true");
                    }
                    if (cbBusinessTelephonePreference.Checked)
                    {
                        xmlWriter.WriteElementString("BusinessTelephonePreference", "true");
                    }

                    xmlWriter.WriteEndElement(); //TelephoneSuppression

                    xmlWriter.WriteEndElement(); //Suppression

                    // For UK data only, PAF, DunAndBradstreet and Names are written inside
                    // Services, matching the tabs that only UK keeps.
                    if (cmbxNationality.Text == "UK")
                    {
                        xmlWriter.WriteStartElement("PAF");
                        if (cbAddressKey.Checked)
                            xmlWriter.WriteElementString("AddressKey", "true");
                        if (cbBarcode.Checked)
                            xmlWriter.WriteElementString("Barcode", "true");
                        if (cbEasting.Checked)
                            xmlWriter.WriteElementString("Easting", "true");
                        if (cbNorthing.Checked)
                            xmlWriter.WriteElementString("Northing", "true");
                        if (cbCountryCode.Checked)
                            xmlWriter.WriteElementString("CountryCode", "true");
                        if (cbLattitude.Checked)
                            xmlWriter.WriteElementString("Lattitude", "true");
                        if (cbLongitude.Checked)
                            xmlWriter.WriteElementString("Longitude", "true");
                        if (cbLocalEducationAuthority.Checked)
                            xmlWriter.WriteElementString("LocalEducationAuthority", "true");
                        if (cbHealthAreaCode.Checked)
                            xmlWriter.WriteElementString("HealthAreaCode", "true");
                        if (cbPrimaryCareTrust.Checked)
                            xmlWriter.WriteElementString("PrimaryCareTrust", "true");
                        if (cbWardCountyCode.Checked)
                            xmlWriter.WriteElementString("WardCountyCode", "true");
                        if (cbWardDistrict.Checked)
                            xmlWriter.WriteElementString("WardDistrict", "true");
                        if (cbWardCode.Checked)
                            xmlWriter.WriteElementString("WardCode", "true");
                        if (cbGridQuality.Checked)
                            xmlWriter.WriteElementString("GridQuality", "true");
                        if (cbGovOfficeRegionCode.Checked)
                            xmlWriter.WriteElementString("GovOfficeRegionCode", "true");
                        if (cbConstituency.Checked)
                            xmlWriter.WriteElementString("Constituency", "true");
                        if (cbEuroElectoralRegion.Checked)
                            xmlWriter.WriteElementString("EuroElectoralRegion", "true");
                        if (cbMultiRes.Checked)
                            xmlWriter.WriteElementString("MultiRes", "true");

                        xmlWriter.WriteEndElement(); //PAF

                        xmlWriter.WriteStartElement("DunAndBradstreet");

                        if (cbDunsNumber.Checked)
                            xmlWriter.WriteElementString("DunsNumber", "true");
                        if (cbDunsTelephone.Checked)
                            xmlWriter.WriteElementString("DunsTelephone", "true");
                        if (cbDunsFax.Checked)
                            xmlWriter.WriteElementString("DunsFax", "true");
                        if (cbSIC2003.Checked)
                            xmlWriter.WriteElementString("SIC2003", "true");
                        if (cbSIC1972.Checked)
                            xmlWriter.WriteElementString("SIC1972", "true");
                        if (cbNumEmployeesAtCompany.Checked)
                            xmlWriter.WriteElementString("NumEmployeesAtCompany", "true");
                        if (cbNumEmployeesAtSite.Checked)
                            xmlWriter.WriteElementString("NumEmployeesAtSite", "true");
                        if (cbHeadOfficeFlag.Checked)
                            xmlWriter.WriteElementString("HeadOfficeFlag", "true");
                        if (cbTurnover.Checked)
                            xmlWriter.WriteElementString("Turnover", "true");
                        if (cbYearStarted.Checked)
                            xmlWriter.WriteElementString("YearStarted", "true");
                        if (cbExecutiveCount.Checked)
                            xmlWriter.WriteElementString("ExecutiveCount", "true");
                        if (cbExecutiveNames.Checked)
                            xmlWriter.WriteElementString("ExecutiveNames", "true");

                        xmlWriter.WriteEndElement(); //DunAndBradstreet

                        xmlWriter.WriteStartElement("Names");

                        if (cbFullName.Checked)
                            xmlWriter.WriteElementString("FullName", "true");
                        if (cbPrefix.Checked)
                            xmlWriter.WriteElementString("Prefix", "true");
                        if (cbFirstNames.Checked)
                            xmlWriter.WriteElementString("FirstNames", "true");
                        if (cbMiddleNames.Checked)
                            xmlWriter.WriteElementString("MiddleNames", "true");
                        if (cbLastName.Checked)
                            xmlWriter.WriteElementString("LastName", "true");
                        if (cbGender.Checked)
                            xmlWriter.WriteElementString("Gender", "true");
                        if (cbDateOfBirth.Checked)
                            xmlWriter.WriteElementString("DateOfBirth", "true");

                        xmlWriter.WriteEndElement(); //Names

                        // For UK data this closes Services. For other nationalities the next
                        // WriteEndElement closes Services instead, and WriteEndDocument closes the
                        // still-open Info element, so both paths give the same nesting.
                        xmlWriter.WriteEndElement();
                    }

                    // For UK data this closes Info; for any other nationality it closes Services.
                    xmlWriter.WriteEndElement();

                    // WriteEndDocument closes any element still open, which on the non-UK path is
                    // Info.
                    xmlWriter.WriteEndDocument();
                }
            }
            catch (Exception ex)
            {
                Program.WriteErrorAndClose(ex.Message);
            }
        }

        /// <summary>
        /// Stores the two cost boxes beside the executable for LoadForecastTab to read next time.
        /// btnSave_Click calls it only when the forecast tab is present.
        /// </summary>
        protected void SaveForecastSettings()
        {
            try
            {
                string forecast_settings_path = Application.StartupPath + "\\forecast_settings.xml";

                if (File.Exists(forecast_settings_path))
                    File.Delete(forecast_settings_path);

                XmlWriterSettings _XmlWriterSetting = new XmlWriterSettings();
                _XmlWriterSetting.Indent = true;
                _XmlWriterSetting.IndentChars = "\t";
                _XmlWriterSetting.OmitXmlDeclaration = true;
                using (XmlWriter xmlWriter = XmlWriter.Create(forecast_settings_path, _XmlWriterSetting))
                {
                    xmlWriter.WriteStartDocument();
                    xmlWriter.WriteStartElement("Info");

                    xmlWriter.WriteStartElement("costs");
                    // The box text is stored as shown, already rounded to two places by the Leave
                    // handlers. An empty box becomes an empty element, which LoadForecastTab
                    // replaces with 0.20.
                    xmlWriter.WriteElementString("productioncost", mtbProductionCost.Text);
                    xmlWriter.WriteElementString("mailingcost", mtbMailingCost.Text);
                    xmlWriter.WriteEndElement(); //costs

                    xmlWriter.WriteEndElement(); //Info
                    xmlWriter.WriteEndDocument();
                }
            }
            catch (Exception ex)
            {
                Program.WriteErrorAndClose(ex.Message);
            }
        }

        /// <summary>
        /// Returns UK when the file is missing and also when the Nationality element is missing,
        /// empty or holds any other text. Callers therefore always get one of the three values
        /// SetControlsByNationality handles.
        /// </summary>
        protected string GetNationalityOfDataFromConfig()
        {
            if (!File.Exists(XMLConfigFilePath))
                return "UK";
            else
            {
                XmlDocument _XmlDoc = new XmlDocument();
                _XmlDoc.XmlResolver = null;
                // Each Get...FromConfig method and PopulateFormControls loads the file separately,
                // so the constructor parses it up to three times.
                _XmlDoc.Load(XMLConfigFilePath);

                string text = nodeOrBlank("Nationality", _XmlDoc);

                if (text != "UK" && text != "US" && text != "Worldwide")
                    text = "UK";

                return text;
            }
        }

        /// <summary>
        /// Accepts only the exact strings UK, US/Canada and Other, and returns UK for anything
        /// else, including a missing file or element.
        /// </summary>
        protected string GetRegionOfUserFromConfig()
        {
            if (!File.Exists(XMLConfigFilePath))
                return "UK";
            else
            {
                XmlDocument _XmlDoc = new XmlDocument();
                _XmlDoc.XmlResolver = null;
                _XmlDoc.Load(XMLConfigFilePath);

                string text = nodeOrBlank("Region", _XmlDoc);

                if (text != "UK" && text != "US/Canada" && text != "Other")
                    text = "UK";

                return text;
            }
        }

        /// <summary>
        /// Finds the first element with this exact name anywhere in the document and returns its
        /// inner text, including text from any child elements. When no such element exists it
        /// returns an empty string. Because names must match exactly, MPS never picks up
        /// MPSDeceased.
        /// </summary>
        protected string nodeOrBlank(string node, XmlDocument XMLDoc)
        {
            XmlNode _XmlNode = XMLDoc.SelectSingleNode("//" + node);
            if (_XmlNode == null)
                return "";
            else
                return _XmlNode.InnerText;
        }

        /// <summary>
        /// Runs every check before reporting, so the user sees all problems in one message box. It
        /// returns true only when no check failed.
        /// </summary>
        protected bool OptionsOK()
        {
            StringBuilder validationError = new StringBuilder();

            // Trimming means padded text still needs two real characters: "  A  " fails and "Al"
            // passes.
            if (tbName.Text.Trim().Length < 2)
                validationError.AppendLine("Contact Name must be at least 2 characters long.");

            if (tbCompany.Text.Trim().Length < 2)
                validationError.AppendLine("Company Name must be at least 2 characters long."); 

            if(!TelephoneValid())
                validationError.AppendLine("Telephone number is invalid. This must only contain numeric characters.");

            if (tbEmail.Text.Trim().Contains(" ") || !tbEmail.Text.Trim().Contains(".") || !tbEmail.Text.Trim().Contains("@"))
                validationError.AppendLine("Email address is invalid.");

            // Radio buttons are not counted, so the default Permanent selection alone does not
            // satisfy this check.
            if(!ServiceSelected())
                validationError.AppendLine("Please ensure at least one service option has been selected.");

            if (validationError.Length > 0)
            {
                MessageBox.Show(validationError.ToString());
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Needs at least five characters, of which at least five are digits by Char.IsNumber.
        /// Other characters such as spaces or a plus sign may appear alongside them. "01234 567890"
        /// passes with 11 digits; "+44 12" fails with 4.
        /// </summary>
        protected bool TelephoneValid()
        {
            string text = tbTelephone.Text;

            // The length test is a quick exit; the digit count below would reject the same short
            // strings anyway.
            if (text.Length < 5)
                    return false;

            int numberCount = 0;

            foreach (char ch in text)
            {
                if (Char.IsNumber(ch))
                    numberCount++;
            }

            if (numberCount < 5)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Returns true at the first checked box found directly on a page, or one level inside a
        /// group box, on a page still in tabControl. Boxes in disabled groups and hidden boxes
        /// still count. Pages removed by the constructor or by SetControlsByNationality are
        /// skipped.
        /// </summary>
        protected bool ServiceSelected()
        {
            foreach (TabPage tabPage in tabControl.TabPages)
            {
                foreach (Control ctl in tabPage.Controls)
                {
                    if (ctl is CheckBox)
                    {
                        CheckBox cb = (CheckBox)ctl;

                        if (cb.Checked == true)
                            return true;
                    }

                    else if (ctl is GroupBox)
                    {
                        GroupBox gb = (GroupBox)ctl;

                        foreach (Control ctlInsideGroupBox in gb.Controls)
                        {
                            if (ctlInsideGroupBox is CheckBox)
                            {
                                CheckBox cb = (CheckBox)ctlInsideGroupBox;

                                if (cb.Checked == true)
                                    return true;
                            }
                        }
                    }

                }
            }

            return false;
        }

        #region Form Events

        /// <summary>
        /// Runs when focus leaves the box. A number is rounded to two decimals with the to-even
        /// rule, so 0.257 becomes 0.26 and 0.125 becomes 0.12. Any other text empties the box,
        /// which RefreshForecastSaving treats as 0. Exceptions are swallowed, so leaving the field
        /// never raises one.
        /// </summary>
        private void mtbProductionCost_Leave(object sender, EventArgs e)
        {
            try
            {
                double d;

                if (double.TryParse(mtbProductionCost.Text, out d))
                    mtbProductionCost.Text = Math.Round(Convert.ToDouble(mtbProductionCost.Text), 2).ToString();
                else
                    mtbProductionCost.Text = string.Empty;
                
                RefreshForecastSaving();
            }
            catch(Exception)
            {
            }

        }

        /// <summary>
        /// Applies the same normalisation as mtbProductionCost_Leave, to the mailing cost.
        /// </summary>
        private void mtbMailingCost_Leave(object sender, EventArgs e)
        {
            try
            {
                double d;

                if (double.TryParse(mtbMailingCost.Text, out d))
                    mtbMailingCost.Text = Math.Round(Convert.ToDouble(mtbMailingCost.Text), 2).ToString();
                else
                    mtbMailingCost.Text = string.Empty;

                RefreshForecastSaving();
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Re-applies the nationality layout each time the selection changes; the constructor also
        /// calls SetControlsByNationality directly.
        /// </summary>
        private void cmbxNationality_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetControlsByNationality();
        }

        /// <summary>
        /// Keeps the four sub-options usable only while the main address option is checked.
        /// Unchecking clears them, so re-checking starts with all four off. The UK and USPS boxes
        /// are switched together, whether or not they are visible.
        /// </summary>
        private void cbAddressing_CheckedChanged(object sender, EventArgs e)
        {
            if (cbAddressing.Checked)
            {
                cbDPS.Enabled = true;
                cbUDPRN.Enabled = true;
                cbUSPSDPV.Enabled = true;
                cbUSPSNCOA.Enabled = true;
            }
            else
            {
                cbDPS.Checked = false;
                cbDPS.Enabled = false;
                cbUDPRN.Checked = false;
                cbUDPRN.Enabled = false;
                cbUSPSDPV.Checked = false;
                cbUSPSDPV.Enabled = false;
                cbUSPSNCOA.Checked = false;
                cbUSPSNCOA.Enabled = false;
            }
        }

        /// <summary>
        /// Geocodes are offered only with foreign addressing; unchecking foreign addressing clears
        /// and locks them.
        /// </summary>
        private void cbForeignAddressing_CheckedChanged(object sender, EventArgs e)
        {
            if (cbForeignAddressing.Checked)
                cbForeignAddressGeocodes.Enabled = true;
            else
            {
                cbForeignAddressGeocodes.Checked = false;
                cbForeignAddressGeocodes.Enabled = false;
            }
        }

        /// <summary>
        /// Checking MPS ticks and locks MPS Deceased. Unchecking MPS clears MPS Deceased too, even
        /// if it was ticked on its own before MPS was checked.
        /// </summary>
        private void cbMPS_CheckedChanged(object sender, EventArgs e)
        {
            if (cbMPS.Checked)
            {
                cbMPSDeceased.Checked = true;
                cbMPSDeceased.Enabled = false;
            }
            else
            {
                cbMPSDeceased.Checked = false;
                cbMPSDeceased.Enabled = true;
            }
        }

        /// <summary>
        /// Copies the Select All state to all 18 PAF boxes; unchecking Select All clears every box,
        /// including ones ticked individually.
        /// </summary>
        private void cbPAFDataSelectAll_CheckedChanged(object sender, EventArgs e)
        {
            cbAddressKey.Checked = cbPAFDataSelectAll.Checked;
            cbBarcode.Checked = cbPAFDataSelectAll.Checked;
            cbEasting.Checked = cbPAFDataSelectAll.Checked;
            cbNorthing.Checked = cbPAFDataSelectAll.Checked;
            cbCountryCode.Checked = cbPAFDataSelectAll.Checked;
            cbLattitude.Checked = cbPAFDataSelectAll.Checked;
            cbLongitude.Checked = cbPAFDataSelectAll.Checked;
            cbLocalEducationAuthority.Checked = cbPAFDataSelectAll.Checked;
            cbHealthAreaCode.Checked = cbPAFDataSelectAll.Checked;
            cbPrimaryCareTrust.Checked = cbPAFDataSelectAll.Checked;
            cbWardCountyCode.Checked = cbPAFDataSelectAll.Checked;
            cbWardDistrict.Checked = cbPAFDataSelectAll.Checked;
            cbWardCode.Checked = cbPAFDataSelectAll.Checked;
            cbGridQuality.Checked = cbPAFDataSelectAll.Checked;
            cbGovOfficeRegionCode.Checked = cbPAFDataSelectAll.Checked;
            cbConstituency.Checked = cbPAFDataSelectAll.Checked;
            cbEuroElectoralRegion.Checked = cbPAFDataSelectAll.Checked;
            cbMultiRes.Checked = cbPAFDataSelectAll.Checked;
        }

        /// <summary>
        /// Applies the same pattern to the 12 Dun and Bradstreet boxes.
        /// </summary>
        private void cbDunAndBradstreetSelectAll_CheckedChanged(object sender, EventArgs e)
        {
            cbDunsNumber.Checked = cbDunAndBradstreetSelectAll.Checked;
            cbDunsTelephone.Checked = cbDunAndBradstreetSelectAll.Checked;
            cbDunsFax.Checked = cbDunAndBradstreetSelectAll.Checked;
            cbSIC1972.Checked = cbDunAndBradstreetSelectAll.Checked;
            cbSIC2003.Checked = cbDunAndBradstreetSelectAll.Checked;
            cbNumEmployeesAtSite.Checked = cbDunAndBradstreetSelectAll.Checked;
            cbNumEmployeesAtCompany.Checked = cbDunAndBradstreetSelectAll.Checked;
            cbHeadOfficeFlag.Checked = cbDunAndBradstreetSelectAll.Checked;
            cbTurnover.Checked = cbDunAndBradstreetSelectAll.Checked;
            cbYearStarted.Checked = cbDunAndBradstreetSelectAll.Checked;
            cbExecutiveCount.Checked = cbDunAndBradstreetSelectAll.Checked;
            cbExecutiveNames.Checked = cbDunAndBradstreetSelectAll.Checked;
        }

        /// <summary>
        /// Applies the same pattern to the 7 Names boxes.
        /// </summary>
        private void cbNamesDataSelectAll_CheckedChanged(object sender, EventArgs e)
        {
            cbFullName.Checked = cbNamesDataSelectAll.Checked;
            cbPrefix.Checked = cbNamesDataSelectAll.Checked;
            cbFirstNames.Checked = cbNamesDataSelectAll.Checked;
            cbMiddleNames.Checked = cbNamesDataSelectAll.Checked;
            cbLastName.Checked = cbNamesDataSelectAll.Checked;
            cbGender.Checked = cbNamesDataSelectAll.Checked;
            cbDateOfBirth.Checked = cbNamesDataSelectAll.Checked;
        }

        /// <summary>
        /// Passes the fixed text "cancel" to Program.WriteErrorAndClose; nothing is written to
        /// either settings file.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Program.WriteErrorAndClose("cancel");
        }

        /// <summary>
        /// A validation failure leaves the form open for corrections. Otherwise the config is
        /// written, and the cost settings too when the forecast tab exists. Environment.Exit(0)
        /// then ends the whole process rather than just closing the form.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            if (!OptionsOK())
                return;

            SaveSettingsToXML();

            if (TabPageIsPresent("tabPageCostForecast"))
                SaveForecastSettings();

            Environment.Exit(0);
        }
        #endregion

    }






}
