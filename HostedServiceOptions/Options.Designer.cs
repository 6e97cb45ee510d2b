namespace HostedServiceOptions
{
    partial class Options
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Options));
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageCostForecast = new System.Windows.Forms.TabPage();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.lblForecastInfo2 = new System.Windows.Forms.Label();
            this.lblForecastInfo1 = new System.Windows.Forms.Label();
            this.lblSaving = new System.Windows.Forms.Label();
            this.lblEstimatedSaving = new System.Windows.Forms.Label();
            this.lblSuppressionHits = new System.Windows.Forms.Label();
            this.lblEstimatedSuppressions = new System.Windows.Forms.Label();
            this.groupBoxCosts = new System.Windows.Forms.GroupBox();
            this.mtbMailingCost = new System.Windows.Forms.MaskedTextBox();
            this.mtbProductionCost = new System.Windows.Forms.MaskedTextBox();
            this.lblMailingCost = new System.Windows.Forms.Label();
            this.lblProductionCost = new System.Windows.Forms.Label();
            this.tabPageContact = new System.Windows.Forms.TabPage();
            this.lblCustID = new System.Windows.Forms.Label();
            this.tbCustID = new System.Windows.Forms.TextBox();
            this.cmbxRegion = new System.Windows.Forms.ComboBox();
            this.lblRegion = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tbComments = new System.Windows.Forms.TextBox();
            this.lblEmail = new System.Windows.Forms.Label();
            this.lblTelephone = new System.Windows.Forms.Label();
            this.lblCompany = new System.Windows.Forms.Label();
            this.lblName = new System.Windows.Forms.Label();
            this.tbEmail = new System.Windows.Forms.TextBox();
            this.tbTelephone = new System.Windows.Forms.TextBox();
            this.tbCompany = new System.Windows.Forms.TextBox();
            this.tbName = new System.Windows.Forms.TextBox();
            this.tabPageVerification = new System.Windows.Forms.TabPage();
            this.cbForeignAddressGeocodes = new System.Windows.Forms.CheckBox();
            this.cbForeignAddressing = new System.Windows.Forms.CheckBox();
            this.cbUDPRN = new System.Windows.Forms.CheckBox();
            this.cbUSPSNCOA = new System.Windows.Forms.CheckBox();
            this.cbUSPSDPV = new System.Windows.Forms.CheckBox();
            this.cbEmailVerification = new System.Windows.Forms.CheckBox();
            this.cbDPS = new System.Windows.Forms.CheckBox();
            this.cbAddressing = new System.Windows.Forms.CheckBox();
            this.tabPageSuppression = new System.Windows.Forms.TabPage();
            this.groupBoxTelephoneSuppression = new System.Windows.Forms.GroupBox();
            this.cbConsumerTelephonePreference = new System.Windows.Forms.CheckBox();
            this.cbBusinessTelephonePreference = new System.Windows.Forms.CheckBox();
            this.groupBoxNewAddress = new System.Windows.Forms.GroupBox();
            this.cbEquifaxReconnect = new System.Windows.Forms.CheckBox();
            this.cbNCOAUpdate = new System.Windows.Forms.CheckBox();
            this.cbMilleniumSmartlink = new System.Windows.Forms.CheckBox();
            this.rbTemp = new System.Windows.Forms.RadioButton();
            this.rbPerm = new System.Windows.Forms.RadioButton();
            this.groupBoxDeceased = new System.Windows.Forms.GroupBox();
            this.cbMPSDeceased = new System.Windows.Forms.CheckBox();
            this.cbNDR = new System.Windows.Forms.CheckBox();
            this.cbDisconnectDeceased = new System.Windows.Forms.CheckBox();
            this.cbTBR = new System.Windows.Forms.CheckBox();
            this.cbMortascreen = new System.Windows.Forms.CheckBox();
            this.groupBoxMailingPreference = new System.Windows.Forms.GroupBox();
            this.rbMailingPreferenceLevelIndividual = new System.Windows.Forms.RadioButton();
            this.rbMailingPreferenceLevelFamily = new System.Windows.Forms.RadioButton();
            this.cbMPS = new System.Windows.Forms.CheckBox();
            this.groupBoxGoneaway = new System.Windows.Forms.GroupBox();
            this.rbGoneawayLevelIndividual = new System.Windows.Forms.RadioButton();
            this.rbGoneawayLevelFamily = new System.Windows.Forms.RadioButton();
            this.cbDisconnectGoneaway = new System.Windows.Forms.CheckBox();
            this.cbGAS = new System.Windows.Forms.CheckBox();
            this.cbMilleniumSmartdepart = new System.Windows.Forms.CheckBox();
            this.tabPagePAF = new System.Windows.Forms.TabPage();
            this.gbPAFData = new System.Windows.Forms.GroupBox();
            this.cbBarcode = new System.Windows.Forms.CheckBox();
            this.cbEasting = new System.Windows.Forms.CheckBox();
            this.cbNorthing = new System.Windows.Forms.CheckBox();
            this.cbCountryCode = new System.Windows.Forms.CheckBox();
            this.cbLattitude = new System.Windows.Forms.CheckBox();
            this.cbLongitude = new System.Windows.Forms.CheckBox();
            this.cbLocalEducationAuthority = new System.Windows.Forms.CheckBox();
            this.cbHealthAreaCode = new System.Windows.Forms.CheckBox();
            this.cbPrimaryCareTrust = new System.Windows.Forms.CheckBox();
            this.cbWardCountyCode = new System.Windows.Forms.CheckBox();
            this.cbWardDistrict = new System.Windows.Forms.CheckBox();
            this.cbWardCode = new System.Windows.Forms.CheckBox();
            this.cbGridQuality = new System.Windows.Forms.CheckBox();
            this.cbGovOfficeRegionCode = new System.Windows.Forms.CheckBox();
            this.cbConstituency = new System.Windows.Forms.CheckBox();
            this.cbEuroElectoralRegion = new System.Windows.Forms.CheckBox();
            this.cbMultiRes = new System.Windows.Forms.CheckBox();
            this.cbAddressKey = new System.Windows.Forms.CheckBox();
            this.tabPageDnBNames = new System.Windows.Forms.TabPage();
            this.groupBoxNamesData = new System.Windows.Forms.GroupBox();
            this.cbDateOfBirth = new System.Windows.Forms.CheckBox();
            this.cbGender = new System.Windows.Forms.CheckBox();
            this.cbMiddleNames = new System.Windows.Forms.CheckBox();
            this.cbFirstNames = new System.Windows.Forms.CheckBox();
            this.cbLastName = new System.Windows.Forms.CheckBox();
            this.cbPrefix = new System.Windows.Forms.CheckBox();
            this.cbFullName = new System.Windows.Forms.CheckBox();
            this.groupBoxDunAndBradstreet = new System.Windows.Forms.GroupBox();
            this.cbExecutiveCount = new System.Windows.Forms.CheckBox();
            this.cbYearStarted = new System.Windows.Forms.CheckBox();
            this.cbExecutiveNames = new System.Windows.Forms.CheckBox();
            this.cbTurnover = new System.Windows.Forms.CheckBox();
            this.cbHeadOfficeFlag = new System.Windows.Forms.CheckBox();
            this.cbNumEmployeesAtCompany = new System.Windows.Forms.CheckBox();
            this.cbNumEmployeesAtSite = new System.Windows.Forms.CheckBox();
            this.cbSIC1972 = new System.Windows.Forms.CheckBox();
            this.cbSIC2003 = new System.Windows.Forms.CheckBox();
            this.cbDunsFax = new System.Windows.Forms.CheckBox();
            this.cbDunsTelephone = new System.Windows.Forms.CheckBox();
            this.cbDunsNumber = new System.Windows.Forms.CheckBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.cmbxNationality = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.cbPAFDataSelectAll = new System.Windows.Forms.CheckBox();
            this.cbDunAndBradstreetSelectAll = new System.Windows.Forms.CheckBox();
            this.cbNamesDataSelectAll = new System.Windows.Forms.CheckBox();
            this.tabControl.SuspendLayout();
            this.tabPageCostForecast.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBoxCosts.SuspendLayout();
            this.tabPageContact.SuspendLayout();
            this.tabPageVerification.SuspendLayout();
            this.tabPageSuppression.SuspendLayout();
            this.groupBoxTelephoneSuppression.SuspendLayout();
            this.groupBoxNewAddress.SuspendLayout();
            this.groupBoxDeceased.SuspendLayout();
            this.groupBoxMailingPreference.SuspendLayout();
            this.groupBoxGoneaway.SuspendLayout();
            this.tabPagePAF.SuspendLayout();
            this.gbPAFData.SuspendLayout();
            this.tabPageDnBNames.SuspendLayout();
            this.groupBoxNamesData.SuspendLayout();
            this.groupBoxDunAndBradstreet.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabPageCostForecast);
            this.tabControl.Controls.Add(this.tabPageContact);
            this.tabControl.Controls.Add(this.tabPageVerification);
            this.tabControl.Controls.Add(this.tabPageSuppression);
            this.tabControl.Controls.Add(this.tabPagePAF);
            this.tabControl.Controls.Add(this.tabPageDnBNames);
            this.tabControl.Location = new System.Drawing.Point(14, 59);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(914, 551);
            this.tabControl.TabIndex = 1001;
            // 
            // tabPageCostForecast
            // 
            this.tabPageCostForecast.Controls.Add(this.groupBox3);
            this.tabPageCostForecast.Controls.Add(this.groupBoxCosts);
            this.tabPageCostForecast.Location = new System.Drawing.Point(4, 22);
            this.tabPageCostForecast.Name = "tabPageCostForecast";
            this.tabPageCostForecast.Size = new System.Drawing.Size(906, 525);
            this.tabPageCostForecast.TabIndex = 5;
            this.tabPageCostForecast.Text = "Cost Forecast";
            this.tabPageCostForecast.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.lblForecastInfo2);
            this.groupBox3.Controls.Add(this.lblForecastInfo1);
            this.groupBox3.Controls.Add(this.lblSaving);
            this.groupBox3.Controls.Add(this.lblEstimatedSaving);
            this.groupBox3.Controls.Add(this.lblSuppressionHits);
            this.groupBox3.Controls.Add(this.lblEstimatedSuppressions);
            this.groupBox3.Location = new System.Drawing.Point(26, 213);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(849, 273);
            this.groupBox3.TabIndex = 1033;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Projected Suppression Counts and Savings:";
            // 
            // lblForecastInfo2
            // 
            this.lblForecastInfo2.Location = new System.Drawing.Point(59, 204);
            this.lblForecastInfo2.Name = "lblForecastInfo2";
            this.lblForecastInfo2.Size = new System.Drawing.Size(702, 39);
            this.lblForecastInfo2.TabIndex = 12;
            this.lblForecastInfo2.Text = resources.GetString("lblForecastInfo2.Text");
            // 
            // lblForecastInfo1
            // 
            this.lblForecastInfo1.Location = new System.Drawing.Point(59, 154);
            this.lblForecastInfo1.Name = "lblForecastInfo1";
            this.lblForecastInfo1.Size = new System.Drawing.Size(702, 39);
            this.lblForecastInfo1.TabIndex = 11;
            this.lblForecastInfo1.Text = resources.GetString("lblForecastInfo1.Text");
            // 
            // lblSaving
            // 
            this.lblSaving.AutoSize = true;
            this.lblSaving.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSaving.Location = new System.Drawing.Point(294, 92);
            this.lblSaving.Name = "lblSaving";
            this.lblSaving.Size = new System.Drawing.Size(60, 24);
            this.lblSaving.TabIndex = 10;
            this.lblSaving.Text = "£0.00";
            // 
            // lblEstimatedSaving
            // 
            this.lblEstimatedSaving.AutoSize = true;
            this.lblEstimatedSaving.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblEstimatedSaving.Location = new System.Drawing.Point(59, 92);
            this.lblEstimatedSaving.Name = "lblEstimatedSaving";
            this.lblEstimatedSaving.Size = new System.Drawing.Size(214, 24);
            this.lblEstimatedSaving.TabIndex = 9;
            this.lblEstimatedSaving.Text = "Estimated Net Saving:";
            // 
            // lblSuppressionHits
            // 
            this.lblSuppressionHits.AutoSize = true;
            this.lblSuppressionHits.Location = new System.Drawing.Point(294, 41);
            this.lblSuppressionHits.Name = "lblSuppressionHits";
            this.lblSuppressionHits.Size = new System.Drawing.Size(13, 13);
            this.lblSuppressionHits.TabIndex = 8;
            this.lblSuppressionHits.Text = "0";
            // 
            // lblEstimatedSuppressions
            // 
            this.lblEstimatedSuppressions.AutoSize = true;
            this.lblEstimatedSuppressions.Location = new System.Drawing.Point(59, 41);
            this.lblEstimatedSuppressions.Name = "lblEstimatedSuppressions";
            this.lblEstimatedSuppressions.Size = new System.Drawing.Size(174, 13);
            this.lblEstimatedSuppressions.TabIndex = 7;
            this.lblEstimatedSuppressions.Text = "Estimated Number of Suppressions:";
            // 
            // groupBoxCosts
            // 
            this.groupBoxCosts.Controls.Add(this.mtbMailingCost);
            this.groupBoxCosts.Controls.Add(this.mtbProductionCost);
            this.groupBoxCosts.Controls.Add(this.lblMailingCost);
            this.groupBoxCosts.Controls.Add(this.lblProductionCost);
            this.groupBoxCosts.Location = new System.Drawing.Point(26, 67);
            this.groupBoxCosts.Name = "groupBoxCosts";
            this.groupBoxCosts.Size = new System.Drawing.Size(849, 92);
            this.groupBoxCosts.TabIndex = 1032;
            this.groupBoxCosts.TabStop = false;
            this.groupBoxCosts.Text = "Production and Mailing Costs:";
            // 
            // mtbMailingCost
            // 
            this.mtbMailingCost.Location = new System.Drawing.Point(505, 34);
            this.mtbMailingCost.Name = "mtbMailingCost";
            this.mtbMailingCost.Size = new System.Drawing.Size(63, 20);
            this.mtbMailingCost.TabIndex = 10;
            this.mtbMailingCost.Leave += new System.EventHandler(this.mtbMailingCost_Leave);
            // 
            // mtbProductionCost
            // 
            this.mtbProductionCost.Location = new System.Drawing.Point(206, 32);
            this.mtbProductionCost.Name = "mtbProductionCost";
            this.mtbProductionCost.Size = new System.Drawing.Size(63, 20);
            this.mtbProductionCost.TabIndex = 9;
            this.mtbProductionCost.Leave += new System.EventHandler(this.mtbProductionCost_Leave);
            // 
            // lblMailingCost
            // 
            this.lblMailingCost.AutoSize = true;
            this.lblMailingCost.Location = new System.Drawing.Point(377, 39);
            this.lblMailingCost.Name = "lblMailingCost";
            this.lblMailingCost.Size = new System.Drawing.Size(127, 13);
            this.lblMailingCost.TabIndex = 8;
            this.lblMailingCost.Text = "Mailing Cost Per Item:    £";
            // 
            // lblProductionCost
            // 
            this.lblProductionCost.AutoSize = true;
            this.lblProductionCost.Location = new System.Drawing.Point(59, 37);
            this.lblProductionCost.Name = "lblProductionCost";
            this.lblProductionCost.Size = new System.Drawing.Size(145, 13);
            this.lblProductionCost.TabIndex = 6;
            this.lblProductionCost.Text = "Production Cost Per Item:    £";
            // 
            // tabPageContact
            // 
            this.tabPageContact.Controls.Add(this.lblCustID);
            this.tabPageContact.Controls.Add(this.tbCustID);
            this.tabPageContact.Controls.Add(this.cmbxRegion);
            this.tabPageContact.Controls.Add(this.lblRegion);
            this.tabPageContact.Controls.Add(this.label2);
            this.tabPageContact.Controls.Add(this.tbComments);
            this.tabPageContact.Controls.Add(this.lblEmail);
            this.tabPageContact.Controls.Add(this.lblTelephone);
            this.tabPageContact.Controls.Add(this.lblCompany);
            this.tabPageContact.Controls.Add(this.lblName);
            this.tabPageContact.Controls.Add(this.tbEmail);
            this.tabPageContact.Controls.Add(this.tbTelephone);
            this.tabPageContact.Controls.Add(this.tbCompany);
            this.tabPageContact.Controls.Add(this.tbName);
            this.tabPageContact.Location = new System.Drawing.Point(4, 22);
            this.tabPageContact.Name = "tabPageContact";
            this.tabPageContact.Size = new System.Drawing.Size(906, 525);
            this.tabPageContact.TabIndex = 3;
            this.tabPageContact.Text = "Contact Details";
            this.tabPageContact.UseVisualStyleBackColor = true;
            // 
            // lblCustID
            // 
            this.lblCustID.AutoSize = true;
            this.lblCustID.Location = new System.Drawing.Point(25, 209);
            this.lblCustID.Name = "lblCustID";
            this.lblCustID.Size = new System.Drawing.Size(68, 13);
            this.lblCustID.TabIndex = 16;
            this.lblCustID.Text = "Customer ID:";
            // 
            // tbCustID
            // 
            this.tbCustID.Location = new System.Drawing.Point(102, 206);
            this.tbCustID.Name = "tbCustID";
            this.tbCustID.Size = new System.Drawing.Size(73, 20);
            this.tbCustID.TabIndex = 15;
            // 
            // cmbxRegion
            // 
            this.cmbxRegion.FormattingEnabled = true;
            this.cmbxRegion.Items.AddRange(new object[] {
            "UK",
            "US and Canada",
            "Other"});
            this.cmbxRegion.Location = new System.Drawing.Point(495, 206);
            this.cmbxRegion.Name = "cmbxRegion";
            this.cmbxRegion.Size = new System.Drawing.Size(121, 21);
            this.cmbxRegion.TabIndex = 14;
            // 
            // lblRegion
            // 
            this.lblRegion.AutoSize = true;
            this.lblRegion.Location = new System.Drawing.Point(435, 209);
            this.lblRegion.Name = "lblRegion";
            this.lblRegion.Size = new System.Drawing.Size(44, 13);
            this.lblRegion.TabIndex = 10;
            this.lblRegion.Text = "Region:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(25, 279);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(154, 13);
            this.label2.TabIndex = 9;
            this.label2.Text = "Additional Comments (optional):";
            // 
            // tbComments
            // 
            this.tbComments.Location = new System.Drawing.Point(102, 318);
            this.tbComments.MaxLength = 120;
            this.tbComments.Name = "tbComments";
            this.tbComments.Size = new System.Drawing.Size(673, 20);
            this.tbComments.TabIndex = 8;
            // 
            // lblEmail
            // 
            this.lblEmail.AutoSize = true;
            this.lblEmail.Location = new System.Drawing.Point(435, 142);
            this.lblEmail.Name = "lblEmail";
            this.lblEmail.Size = new System.Drawing.Size(35, 13);
            this.lblEmail.TabIndex = 7;
            this.lblEmail.Text = "Email:";
            // 
            // lblTelephone
            // 
            this.lblTelephone.AutoSize = true;
            this.lblTelephone.Location = new System.Drawing.Point(25, 146);
            this.lblTelephone.Name = "lblTelephone";
            this.lblTelephone.Size = new System.Drawing.Size(61, 13);
            this.lblTelephone.TabIndex = 6;
            this.lblTelephone.Text = "Telephone:";
            // 
            // lblCompany
            // 
            this.lblCompany.AutoSize = true;
            this.lblCompany.Location = new System.Drawing.Point(435, 73);
            this.lblCompany.Name = "lblCompany";
            this.lblCompany.Size = new System.Drawing.Size(54, 13);
            this.lblCompany.TabIndex = 5;
            this.lblCompany.Text = "Company:";
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Location = new System.Drawing.Point(25, 73);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(38, 13);
            this.lblName.TabIndex = 4;
            this.lblName.Text = "Name:";
            // 
            // tbEmail
            // 
            this.tbEmail.Location = new System.Drawing.Point(495, 139);
            this.tbEmail.Name = "tbEmail";
            this.tbEmail.Size = new System.Drawing.Size(280, 20);
            this.tbEmail.TabIndex = 3;
            // 
            // tbTelephone
            // 
            this.tbTelephone.Location = new System.Drawing.Point(102, 139);
            this.tbTelephone.Name = "tbTelephone";
            this.tbTelephone.Size = new System.Drawing.Size(280, 20);
            this.tbTelephone.TabIndex = 2;
            // 
            // tbCompany
            // 
            this.tbCompany.Location = new System.Drawing.Point(495, 70);
            this.tbCompany.Name = "tbCompany";
            this.tbCompany.Size = new System.Drawing.Size(280, 20);
            this.tbCompany.TabIndex = 1;
            // 
            // tbName
            // 
            this.tbName.Location = new System.Drawing.Point(102, 70);
            this.tbName.Name = "tbName";
            this.tbName.Size = new System.Drawing.Size(280, 20);
            this.tbName.TabIndex = 0;
            // 
            // tabPageVerification
            // 
            this.tabPageVerification.Controls.Add(this.cbForeignAddressGeocodes);
            this.tabPageVerification.Controls.Add(this.cbForeignAddressing);
            this.tabPageVerification.Controls.Add(this.cbUDPRN);
            this.tabPageVerification.Controls.Add(this.cbUSPSNCOA);
            this.tabPageVerification.Controls.Add(this.cbUSPSDPV);
            this.tabPageVerification.Controls.Add(this.cbEmailVerification);
            this.tabPageVerification.Controls.Add(this.cbDPS);
            this.tabPageVerification.Controls.Add(this.cbAddressing);
            this.tabPageVerification.Location = new System.Drawing.Point(4, 22);
            this.tabPageVerification.Name = "tabPageVerification";
            this.tabPageVerification.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageVerification.Size = new System.Drawing.Size(906, 525);
            this.tabPageVerification.TabIndex = 0;
            this.tabPageVerification.Text = "Address/Email Verification";
            this.tabPageVerification.UseVisualStyleBackColor = true;
            // 
            // cbForeignAddressGeocodes
            // 
            this.cbForeignAddressGeocodes.AutoSize = true;
            this.cbForeignAddressGeocodes.Location = new System.Drawing.Point(77, 177);
            this.cbForeignAddressGeocodes.Name = "cbForeignAddressGeocodes";
            this.cbForeignAddressGeocodes.Size = new System.Drawing.Size(154, 17);
            this.cbForeignAddressGeocodes.TabIndex = 11;
            this.cbForeignAddressGeocodes.Text = "Foreign Address Geocodes";
            this.cbForeignAddressGeocodes.UseVisualStyleBackColor = true;
            // 
            // cbForeignAddressing
            // 
            this.cbForeignAddressing.AutoSize = true;
            this.cbForeignAddressing.Location = new System.Drawing.Point(41, 147);
            this.cbForeignAddressing.Name = "cbForeignAddressing";
            this.cbForeignAddressing.Size = new System.Drawing.Size(157, 17);
            this.cbForeignAddressing.TabIndex = 10;
            this.cbForeignAddressing.Text = "Foreign Address Verification";
            this.cbForeignAddressing.UseVisualStyleBackColor = true;
            this.cbForeignAddressing.CheckedChanged += new System.EventHandler(this.cbForeignAddressing_CheckedChanged);
            // 
            // cbUDPRN
            // 
            this.cbUDPRN.AutoSize = true;
            this.cbUDPRN.Enabled = false;
            this.cbUDPRN.Location = new System.Drawing.Point(77, 107);
            this.cbUDPRN.Name = "cbUDPRN";
            this.cbUDPRN.Size = new System.Drawing.Size(269, 17);
            this.cbUDPRN.TabIndex = 8;
            this.cbUDPRN.Text = "UDPRN (Unique Delivery Point Reference Number)";
            this.cbUDPRN.UseVisualStyleBackColor = true;
            // 
            // cbUSPSNCOA
            // 
            this.cbUSPSNCOA.AutoSize = true;
            this.cbUSPSNCOA.Enabled = false;
            this.cbUSPSNCOA.Location = new System.Drawing.Point(340, 107);
            this.cbUSPSNCOA.Name = "cbUSPSNCOA";
            this.cbUSPSNCOA.Size = new System.Drawing.Size(275, 17);
            this.cbUSPSNCOA.TabIndex = 4;
            this.cbUSPSNCOA.Text = "Add USPS NCOA (National Change of Address) data";
            this.cbUSPSNCOA.UseVisualStyleBackColor = true;
            this.cbUSPSNCOA.Visible = false;
            // 
            // cbUSPSDPV
            // 
            this.cbUSPSDPV.AutoSize = true;
            this.cbUSPSDPV.Enabled = false;
            this.cbUSPSDPV.Location = new System.Drawing.Point(340, 77);
            this.cbUSPSDPV.Name = "cbUSPSDPV";
            this.cbUSPSDPV.Size = new System.Drawing.Size(258, 17);
            this.cbUSPSDPV.TabIndex = 3;
            this.cbUSPSDPV.Text = "Add USPS DPV (Delivery Point Validation) Codes";
            this.cbUSPSDPV.UseVisualStyleBackColor = true;
            this.cbUSPSDPV.Visible = false;
            // 
            // cbEmailVerification
            // 
            this.cbEmailVerification.AutoSize = true;
            this.cbEmailVerification.Location = new System.Drawing.Point(41, 217);
            this.cbEmailVerification.Name = "cbEmailVerification";
            this.cbEmailVerification.Size = new System.Drawing.Size(106, 17);
            this.cbEmailVerification.TabIndex = 2;
            this.cbEmailVerification.Text = "Email Verification";
            this.cbEmailVerification.UseVisualStyleBackColor = true;
            // 
            // cbDPS
            // 
            this.cbDPS.AutoSize = true;
            this.cbDPS.Enabled = false;
            this.cbDPS.Location = new System.Drawing.Point(77, 77);
            this.cbDPS.Name = "cbDPS";
            this.cbDPS.Size = new System.Drawing.Size(244, 17);
            this.cbDPS.TabIndex = 1;
            this.cbDPS.Text = "Add DPS (Delivery Point Suffix) Codes to Data";
            this.cbDPS.UseVisualStyleBackColor = true;
            // 
            // cbAddressing
            // 
            this.cbAddressing.AutoSize = true;
            this.cbAddressing.Location = new System.Drawing.Point(41, 47);
            this.cbAddressing.Name = "cbAddressing";
            this.cbAddressing.Size = new System.Drawing.Size(137, 17);
            this.cbAddressing.TabIndex = 0;
            this.cbAddressing.Text = "UK Address Verification";
            this.cbAddressing.UseVisualStyleBackColor = true;
            this.cbAddressing.CheckedChanged += new System.EventHandler(this.cbAddressing_CheckedChanged);
            // 
            // tabPageSuppression
            // 
            this.tabPageSuppression.Controls.Add(this.groupBoxTelephoneSuppression);
            this.tabPageSuppression.Controls.Add(this.groupBoxNewAddress);
            this.tabPageSuppression.Controls.Add(this.rbTemp);
            this.tabPageSuppression.Controls.Add(this.rbPerm);
            this.tabPageSuppression.Controls.Add(this.groupBoxDeceased);
            this.tabPageSuppression.Controls.Add(this.groupBoxMailingPreference);
            this.tabPageSuppression.Controls.Add(this.groupBoxGoneaway);
            this.tabPageSuppression.Location = new System.Drawing.Point(4, 22);
            this.tabPageSuppression.Name = "tabPageSuppression";
            this.tabPageSuppression.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageSuppression.Size = new System.Drawing.Size(906, 525);
            this.tabPageSuppression.TabIndex = 1;
            this.tabPageSuppression.Text = "Suppression Screening";
            this.tabPageSuppression.UseVisualStyleBackColor = true;
            // 
            // groupBoxTelephoneSuppression
            // 
            this.groupBoxTelephoneSuppression.Controls.Add(this.cbConsumerTelephonePreference);
            this.groupBoxTelephoneSuppression.Controls.Add(this.cbBusinessTelephonePreference);
            this.groupBoxTelephoneSuppression.Location = new System.Drawing.Point(29, 436);
            this.groupBoxTelephoneSuppression.Name = "groupBoxTelephoneSuppression";
            this.groupBoxTelephoneSuppression.Size = new System.Drawing.Size(846, 68);
            this.groupBoxTelephoneSuppression.TabIndex = 1035;
            this.groupBoxTelephoneSuppression.TabStop = false;
            this.groupBoxTelephoneSuppression.Text = "Telephone Suppressions:";
            // 
            // cbConsumerTelephonePreference
            // 
            this.cbConsumerTelephonePreference.AutoSize = true;
            this.cbConsumerTelephonePreference.Location = new System.Drawing.Point(34, 30);
            this.cbConsumerTelephonePreference.Name = "cbConsumerTelephonePreference";
            this.cbConsumerTelephonePreference.Size = new System.Drawing.Size(182, 17);
            this.cbConsumerTelephonePreference.TabIndex = 1027;
            this.cbConsumerTelephonePreference.Text = "Consumer Telephone Preference";
            this.cbConsumerTelephonePreference.UseVisualStyleBackColor = true;
            // 
            // cbBusinessTelephonePreference
            // 
            this.cbBusinessTelephonePreference.AutoSize = true;
            this.cbBusinessTelephonePreference.Location = new System.Drawing.Point(264, 30);
            this.cbBusinessTelephonePreference.Name = "cbBusinessTelephonePreference";
            this.cbBusinessTelephonePreference.Size = new System.Drawing.Size(177, 17);
            this.cbBusinessTelephonePreference.TabIndex = 1028;
            this.cbBusinessTelephonePreference.Text = "Business Telephone Preference";
            this.cbBusinessTelephonePreference.UseVisualStyleBackColor = true;
            // 
            // groupBoxNewAddress
            // 
            this.groupBoxNewAddress.Controls.Add(this.cbEquifaxReconnect);
            this.groupBoxNewAddress.Controls.Add(this.cbNCOAUpdate);
            this.groupBoxNewAddress.Controls.Add(this.cbMilleniumSmartlink);
            this.groupBoxNewAddress.Location = new System.Drawing.Point(27, 166);
            this.groupBoxNewAddress.Name = "groupBoxNewAddress";
            this.groupBoxNewAddress.Size = new System.Drawing.Size(848, 59);
            this.groupBoxNewAddress.TabIndex = 1034;
            this.groupBoxNewAddress.TabStop = false;
            this.groupBoxNewAddress.Text = "Provide New Address:";
            // 
            // cbEquifaxReconnect
            // 
            this.cbEquifaxReconnect.AutoSize = true;
            this.cbEquifaxReconnect.Location = new System.Drawing.Point(36, 25);
            this.cbEquifaxReconnect.Name = "cbEquifaxReconnect";
            this.cbEquifaxReconnect.Size = new System.Drawing.Size(113, 17);
            this.cbEquifaxReconnect.TabIndex = 1020;
            this.cbEquifaxReconnect.Text = "Equifax reConnect";
            this.cbEquifaxReconnect.UseVisualStyleBackColor = true;
            // 
            // cbNCOAUpdate
            // 
            this.cbNCOAUpdate.AutoSize = true;
            this.cbNCOAUpdate.Location = new System.Drawing.Point(239, 25);
            this.cbNCOAUpdate.Name = "cbNCOAUpdate";
            this.cbNCOAUpdate.Size = new System.Drawing.Size(146, 17);
            this.cbNCOAUpdate.TabIndex = 1021;
            this.cbNCOAUpdate.Text = "Royal Mail NCOA Update";
            this.cbNCOAUpdate.UseVisualStyleBackColor = true;
            // 
            // cbMilleniumSmartlink
            // 
            this.cbMilleniumSmartlink.AutoSize = true;
            this.cbMilleniumSmartlink.Location = new System.Drawing.Point(454, 25);
            this.cbMilleniumSmartlink.Name = "cbMilleniumSmartlink";
            this.cbMilleniumSmartlink.Size = new System.Drawing.Size(115, 17);
            this.cbMilleniumSmartlink.TabIndex = 1022;
            this.cbMilleniumSmartlink.Text = "Millenium Smartlink";
            this.cbMilleniumSmartlink.UseVisualStyleBackColor = true;
            // 
            // rbTemp
            // 
            this.rbTemp.AutoSize = true;
            this.rbTemp.Location = new System.Drawing.Point(190, 26);
            this.rbTemp.Name = "rbTemp";
            this.rbTemp.Size = new System.Drawing.Size(141, 17);
            this.rbTemp.TabIndex = 3;
            this.rbTemp.Text = "Temporary Suppressions";
            this.rbTemp.UseVisualStyleBackColor = true;
            // 
            // rbPerm
            // 
            this.rbPerm.AutoSize = true;
            this.rbPerm.Checked = true;
            this.rbPerm.Location = new System.Drawing.Point(27, 26);
            this.rbPerm.Name = "rbPerm";
            this.rbPerm.Size = new System.Drawing.Size(142, 17);
            this.rbPerm.TabIndex = 2;
            this.rbPerm.TabStop = true;
            this.rbPerm.Text = "Permanent Suppressions";
            this.rbPerm.UseVisualStyleBackColor = true;
            // 
            // groupBoxDeceased
            // 
            this.groupBoxDeceased.Controls.Add(this.cbMPSDeceased);
            this.groupBoxDeceased.Controls.Add(this.cbNDR);
            this.groupBoxDeceased.Controls.Add(this.cbDisconnectDeceased);
            this.groupBoxDeceased.Controls.Add(this.cbTBR);
            this.groupBoxDeceased.Controls.Add(this.cbMortascreen);
            this.groupBoxDeceased.Location = new System.Drawing.Point(27, 236);
            this.groupBoxDeceased.Name = "groupBoxDeceased";
            this.groupBoxDeceased.Size = new System.Drawing.Size(848, 63);
            this.groupBoxDeceased.TabIndex = 1033;
            this.groupBoxDeceased.TabStop = false;
            this.groupBoxDeceased.Text = "Deceased Suppressions:";
            // 
            // cbMPSDeceased
            // 
            this.cbMPSDeceased.AutoSize = true;
            this.cbMPSDeceased.Location = new System.Drawing.Point(716, 26);
            this.cbMPSDeceased.Name = "cbMPSDeceased";
            this.cbMPSDeceased.Size = new System.Drawing.Size(101, 17);
            this.cbMPSDeceased.TabIndex = 17;
            this.cbMPSDeceased.Text = "MPS Deceased";
            this.cbMPSDeceased.UseVisualStyleBackColor = true;
            // 
            // cbNDR
            // 
            this.cbNDR.AutoSize = true;
            this.cbNDR.Location = new System.Drawing.Point(613, 26);
            this.cbNDR.Name = "cbNDR";
            this.cbNDR.Size = new System.Drawing.Size(50, 17);
            this.cbNDR.TabIndex = 16;
            this.cbNDR.Text = "NDR";
            this.cbNDR.UseVisualStyleBackColor = true;
            // 
            // cbDisconnectDeceased
            // 
            this.cbDisconnectDeceased.AutoSize = true;
            this.cbDisconnectDeceased.Location = new System.Drawing.Point(36, 26);
            this.cbDisconnectDeceased.Name = "cbDisconnectDeceased";
            this.cbDisconnectDeceased.Size = new System.Drawing.Size(117, 17);
            this.cbDisconnectDeceased.TabIndex = 13;
            this.cbDisconnectDeceased.Text = "Equifax disConnect";
            this.cbDisconnectDeceased.UseVisualStyleBackColor = true;
            // 
            // cbTBR
            // 
            this.cbTBR.AutoSize = true;
            this.cbTBR.Location = new System.Drawing.Point(239, 26);
            this.cbTBR.Name = "cbTBR";
            this.cbTBR.Size = new System.Drawing.Size(112, 17);
            this.cbTBR.TabIndex = 14;
            this.cbTBR.Text = "REaD Group TBR";
            this.cbTBR.UseVisualStyleBackColor = true;
            // 
            // cbMortascreen
            // 
            this.cbMortascreen.AutoSize = true;
            this.cbMortascreen.Location = new System.Drawing.Point(454, 26);
            this.cbMortascreen.Name = "cbMortascreen";
            this.cbMortascreen.Size = new System.Drawing.Size(85, 17);
            this.cbMortascreen.TabIndex = 15;
            this.cbMortascreen.Text = "Mortascreen";
            this.cbMortascreen.UseVisualStyleBackColor = true;
            // 
            // groupBoxMailingPreference
            // 
            this.groupBoxMailingPreference.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.groupBoxMailingPreference.Controls.Add(this.rbMailingPreferenceLevelIndividual);
            this.groupBoxMailingPreference.Controls.Add(this.rbMailingPreferenceLevelFamily);
            this.groupBoxMailingPreference.Controls.Add(this.cbMPS);
            this.groupBoxMailingPreference.Location = new System.Drawing.Point(27, 316);
            this.groupBoxMailingPreference.Name = "groupBoxMailingPreference";
            this.groupBoxMailingPreference.Size = new System.Drawing.Size(848, 107);
            this.groupBoxMailingPreference.TabIndex = 1032;
            this.groupBoxMailingPreference.TabStop = false;
            this.groupBoxMailingPreference.Text = "Mailing Preference Suppressions:";
            // 
            // rbMailingPreferenceLevelIndividual
            // 
            this.rbMailingPreferenceLevelIndividual.AutoSize = true;
            this.rbMailingPreferenceLevelIndividual.Checked = true;
            this.rbMailingPreferenceLevelIndividual.Location = new System.Drawing.Point(17, 24);
            this.rbMailingPreferenceLevelIndividual.Name = "rbMailingPreferenceLevelIndividual";
            this.rbMailingPreferenceLevelIndividual.Size = new System.Drawing.Size(99, 17);
            this.rbMailingPreferenceLevelIndividual.TabIndex = 1025;
            this.rbMailingPreferenceLevelIndividual.TabStop = true;
            this.rbMailingPreferenceLevelIndividual.Text = "Individual Level";
            this.rbMailingPreferenceLevelIndividual.UseVisualStyleBackColor = true;
            // 
            // rbMailingPreferenceLevelFamily
            // 
            this.rbMailingPreferenceLevelFamily.AutoSize = true;
            this.rbMailingPreferenceLevelFamily.Location = new System.Drawing.Point(128, 24);
            this.rbMailingPreferenceLevelFamily.Name = "rbMailingPreferenceLevelFamily";
            this.rbMailingPreferenceLevelFamily.Size = new System.Drawing.Size(83, 17);
            this.rbMailingPreferenceLevelFamily.TabIndex = 1026;
            this.rbMailingPreferenceLevelFamily.Text = "Family Level";
            this.rbMailingPreferenceLevelFamily.UseVisualStyleBackColor = true;
            // 
            // cbMPS
            // 
            this.cbMPS.AutoSize = true;
            this.cbMPS.Location = new System.Drawing.Point(36, 62);
            this.cbMPS.Name = "cbMPS";
            this.cbMPS.Size = new System.Drawing.Size(239, 17);
            this.cbMPS.TabIndex = 1023;
            this.cbMPS.Text = "MPS (includes MPS Deceased suppressions)";
            this.cbMPS.UseVisualStyleBackColor = true;
            this.cbMPS.CheckedChanged += new System.EventHandler(this.cbMPS_CheckedChanged);
            // 
            // groupBoxGoneaway
            // 
            this.groupBoxGoneaway.Controls.Add(this.rbGoneawayLevelIndividual);
            this.groupBoxGoneaway.Controls.Add(this.rbGoneawayLevelFamily);
            this.groupBoxGoneaway.Controls.Add(this.cbDisconnectGoneaway);
            this.groupBoxGoneaway.Controls.Add(this.cbGAS);
            this.groupBoxGoneaway.Controls.Add(this.cbMilleniumSmartdepart);
            this.groupBoxGoneaway.Location = new System.Drawing.Point(27, 64);
            this.groupBoxGoneaway.Name = "groupBoxGoneaway";
            this.groupBoxGoneaway.Size = new System.Drawing.Size(848, 92);
            this.groupBoxGoneaway.TabIndex = 1031;
            this.groupBoxGoneaway.TabStop = false;
            this.groupBoxGoneaway.Text = "Goneaway Suppressions:";
            // 
            // rbGoneawayLevelIndividual
            // 
            this.rbGoneawayLevelIndividual.AutoSize = true;
            this.rbGoneawayLevelIndividual.Checked = true;
            this.rbGoneawayLevelIndividual.Location = new System.Drawing.Point(17, 25);
            this.rbGoneawayLevelIndividual.Name = "rbGoneawayLevelIndividual";
            this.rbGoneawayLevelIndividual.Size = new System.Drawing.Size(99, 17);
            this.rbGoneawayLevelIndividual.TabIndex = 10;
            this.rbGoneawayLevelIndividual.TabStop = true;
            this.rbGoneawayLevelIndividual.Text = "Individual Level";
            this.rbGoneawayLevelIndividual.UseVisualStyleBackColor = true;
            // 
            // rbGoneawayLevelFamily
            // 
            this.rbGoneawayLevelFamily.AutoSize = true;
            this.rbGoneawayLevelFamily.Location = new System.Drawing.Point(139, 25);
            this.rbGoneawayLevelFamily.Name = "rbGoneawayLevelFamily";
            this.rbGoneawayLevelFamily.Size = new System.Drawing.Size(83, 17);
            this.rbGoneawayLevelFamily.TabIndex = 11;
            this.rbGoneawayLevelFamily.Text = "Family Level";
            this.rbGoneawayLevelFamily.UseVisualStyleBackColor = true;
            // 
            // cbDisconnectGoneaway
            // 
            this.cbDisconnectGoneaway.AutoSize = true;
            this.cbDisconnectGoneaway.Location = new System.Drawing.Point(36, 58);
            this.cbDisconnectGoneaway.Name = "cbDisconnectGoneaway";
            this.cbDisconnectGoneaway.Size = new System.Drawing.Size(175, 17);
            this.cbDisconnectGoneaway.TabIndex = 6;
            this.cbDisconnectGoneaway.Text = "Equifax disConnect Gone Away";
            this.cbDisconnectGoneaway.UseVisualStyleBackColor = true;
            // 
            // cbGAS
            // 
            this.cbGAS.AutoSize = true;
            this.cbGAS.Location = new System.Drawing.Point(239, 58);
            this.cbGAS.Name = "cbGAS";
            this.cbGAS.Size = new System.Drawing.Size(112, 17);
            this.cbGAS.TabIndex = 5;
            this.cbGAS.Text = "REaD Group GAS";
            this.cbGAS.UseVisualStyleBackColor = true;
            // 
            // cbMilleniumSmartdepart
            // 
            this.cbMilleniumSmartdepart.AutoSize = true;
            this.cbMilleniumSmartdepart.Location = new System.Drawing.Point(454, 58);
            this.cbMilleniumSmartdepart.Name = "cbMilleniumSmartdepart";
            this.cbMilleniumSmartdepart.Size = new System.Drawing.Size(129, 17);
            this.cbMilleniumSmartdepart.TabIndex = 7;
            this.cbMilleniumSmartdepart.Text = "Millenium Smartdepart";
            this.cbMilleniumSmartdepart.UseVisualStyleBackColor = true;
            // 
            // tabPagePAF
            // 
            this.tabPagePAF.Controls.Add(this.gbPAFData);
            this.tabPagePAF.Location = new System.Drawing.Point(4, 22);
            this.tabPagePAF.Name = "tabPagePAF";
            this.tabPagePAF.Size = new System.Drawing.Size(906, 525);
            this.tabPagePAF.TabIndex = 2;
            this.tabPagePAF.Text = "Additional Royal Mail PAF Data";
            this.tabPagePAF.UseVisualStyleBackColor = true;
            // 
            // gbPAFData
            // 
            this.gbPAFData.Controls.Add(this.cbPAFDataSelectAll);
            this.gbPAFData.Controls.Add(this.cbBarcode);
            this.gbPAFData.Controls.Add(this.cbEasting);
            this.gbPAFData.Controls.Add(this.cbNorthing);
            this.gbPAFData.Controls.Add(this.cbCountryCode);
            this.gbPAFData.Controls.Add(this.cbLattitude);
            this.gbPAFData.Controls.Add(this.cbLongitude);
            this.gbPAFData.Controls.Add(this.cbLocalEducationAuthority);
            this.gbPAFData.Controls.Add(this.cbHealthAreaCode);
            this.gbPAFData.Controls.Add(this.cbPrimaryCareTrust);
            this.gbPAFData.Controls.Add(this.cbWardCountyCode);
            this.gbPAFData.Controls.Add(this.cbWardDistrict);
            this.gbPAFData.Controls.Add(this.cbWardCode);
            this.gbPAFData.Controls.Add(this.cbGridQuality);
            this.gbPAFData.Controls.Add(this.cbGovOfficeRegionCode);
            this.gbPAFData.Controls.Add(this.cbConstituency);
            this.gbPAFData.Controls.Add(this.cbEuroElectoralRegion);
            this.gbPAFData.Controls.Add(this.cbMultiRes);
            this.gbPAFData.Controls.Add(this.cbAddressKey);
            this.gbPAFData.Location = new System.Drawing.Point(27, 40);
            this.gbPAFData.Name = "gbPAFData";
            this.gbPAFData.Size = new System.Drawing.Size(850, 446);
            this.gbPAFData.TabIndex = 1055;
            this.gbPAFData.TabStop = false;
            this.gbPAFData.Text = "PAF Data:";
            // 
            // cbBarcode
            // 
            this.cbBarcode.AutoSize = true;
            this.cbBarcode.Location = new System.Drawing.Point(84, 105);
            this.cbBarcode.Name = "cbBarcode";
            this.cbBarcode.Size = new System.Drawing.Size(66, 17);
            this.cbBarcode.TabIndex = 1072;
            this.cbBarcode.Text = "Barcode";
            this.cbBarcode.UseVisualStyleBackColor = true;
            // 
            // cbEasting
            // 
            this.cbEasting.AutoSize = true;
            this.cbEasting.Location = new System.Drawing.Point(84, 144);
            this.cbEasting.Name = "cbEasting";
            this.cbEasting.Size = new System.Drawing.Size(61, 17);
            this.cbEasting.TabIndex = 1071;
            this.cbEasting.Text = "Easting";
            this.cbEasting.UseVisualStyleBackColor = true;
            // 
            // cbNorthing
            // 
            this.cbNorthing.AutoSize = true;
            this.cbNorthing.Location = new System.Drawing.Point(84, 183);
            this.cbNorthing.Name = "cbNorthing";
            this.cbNorthing.Size = new System.Drawing.Size(66, 17);
            this.cbNorthing.TabIndex = 1070;
            this.cbNorthing.Text = "Northing";
            this.cbNorthing.UseVisualStyleBackColor = true;
            // 
            // cbCountryCode
            // 
            this.cbCountryCode.AutoSize = true;
            this.cbCountryCode.Location = new System.Drawing.Point(84, 222);
            this.cbCountryCode.Name = "cbCountryCode";
            this.cbCountryCode.Size = new System.Drawing.Size(90, 17);
            this.cbCountryCode.TabIndex = 1069;
            this.cbCountryCode.Text = "Country Code";
            this.cbCountryCode.UseVisualStyleBackColor = true;
            // 
            // cbLattitude
            // 
            this.cbLattitude.AutoSize = true;
            this.cbLattitude.Location = new System.Drawing.Point(84, 261);
            this.cbLattitude.Name = "cbLattitude";
            this.cbLattitude.Size = new System.Drawing.Size(67, 17);
            this.cbLattitude.TabIndex = 1068;
            this.cbLattitude.Text = "Lattitude";
            this.cbLattitude.UseVisualStyleBackColor = true;
            // 
            // cbLongitude
            // 
            this.cbLongitude.AutoSize = true;
            this.cbLongitude.Location = new System.Drawing.Point(84, 300);
            this.cbLongitude.Name = "cbLongitude";
            this.cbLongitude.Size = new System.Drawing.Size(73, 17);
            this.cbLongitude.TabIndex = 1067;
            this.cbLongitude.Text = "Longitude";
            this.cbLongitude.UseVisualStyleBackColor = true;
            // 
            // cbLocalEducationAuthority
            // 
            this.cbLocalEducationAuthority.AutoSize = true;
            this.cbLocalEducationAuthority.Location = new System.Drawing.Point(84, 339);
            this.cbLocalEducationAuthority.Name = "cbLocalEducationAuthority";
            this.cbLocalEducationAuthority.Size = new System.Drawing.Size(147, 17);
            this.cbLocalEducationAuthority.TabIndex = 1066;
            this.cbLocalEducationAuthority.Text = "Local Education Authority";
            this.cbLocalEducationAuthority.UseVisualStyleBackColor = true;
            // 
            // cbHealthAreaCode
            // 
            this.cbHealthAreaCode.AutoSize = true;
            this.cbHealthAreaCode.Location = new System.Drawing.Point(84, 378);
            this.cbHealthAreaCode.Name = "cbHealthAreaCode";
            this.cbHealthAreaCode.Size = new System.Drawing.Size(110, 17);
            this.cbHealthAreaCode.TabIndex = 1065;
            this.cbHealthAreaCode.Text = "Health Area Code";
            this.cbHealthAreaCode.UseVisualStyleBackColor = true;
            // 
            // cbPrimaryCareTrust
            // 
            this.cbPrimaryCareTrust.AutoSize = true;
            this.cbPrimaryCareTrust.Location = new System.Drawing.Point(326, 66);
            this.cbPrimaryCareTrust.Name = "cbPrimaryCareTrust";
            this.cbPrimaryCareTrust.Size = new System.Drawing.Size(112, 17);
            this.cbPrimaryCareTrust.TabIndex = 1064;
            this.cbPrimaryCareTrust.Text = "Primary Care Trust";
            this.cbPrimaryCareTrust.UseVisualStyleBackColor = true;
            // 
            // cbWardCountyCode
            // 
            this.cbWardCountyCode.AutoSize = true;
            this.cbWardCountyCode.Location = new System.Drawing.Point(326, 105);
            this.cbWardCountyCode.Name = "cbWardCountyCode";
            this.cbWardCountyCode.Size = new System.Drawing.Size(116, 17);
            this.cbWardCountyCode.TabIndex = 1063;
            this.cbWardCountyCode.Text = "Ward County Code";
            this.cbWardCountyCode.UseVisualStyleBackColor = true;
            // 
            // cbWardDistrict
            // 
            this.cbWardDistrict.AutoSize = true;
            this.cbWardDistrict.Location = new System.Drawing.Point(326, 144);
            this.cbWardDistrict.Name = "cbWardDistrict";
            this.cbWardDistrict.Size = new System.Drawing.Size(87, 17);
            this.cbWardDistrict.TabIndex = 1062;
            this.cbWardDistrict.Text = "Ward District";
            this.cbWardDistrict.UseVisualStyleBackColor = true;
            // 
            // cbWardCode
            // 
            this.cbWardCode.AutoSize = true;
            this.cbWardCode.Location = new System.Drawing.Point(326, 183);
            this.cbWardCode.Name = "cbWardCode";
            this.cbWardCode.Size = new System.Drawing.Size(80, 17);
            this.cbWardCode.TabIndex = 1061;
            this.cbWardCode.Text = "Ward Code";
            this.cbWardCode.UseVisualStyleBackColor = true;
            // 
            // cbGridQuality
            // 
            this.cbGridQuality.AutoSize = true;
            this.cbGridQuality.Location = new System.Drawing.Point(326, 222);
            this.cbGridQuality.Name = "cbGridQuality";
            this.cbGridQuality.Size = new System.Drawing.Size(80, 17);
            this.cbGridQuality.TabIndex = 1060;
            this.cbGridQuality.Text = "Grid Quality";
            this.cbGridQuality.UseVisualStyleBackColor = true;
            // 
            // cbGovOfficeRegionCode
            // 
            this.cbGovOfficeRegionCode.AutoSize = true;
            this.cbGovOfficeRegionCode.Location = new System.Drawing.Point(326, 261);
            this.cbGovOfficeRegionCode.Name = "cbGovOfficeRegionCode";
            this.cbGovOfficeRegionCode.Size = new System.Drawing.Size(180, 17);
            this.cbGovOfficeRegionCode.TabIndex = 1059;
            this.cbGovOfficeRegionCode.Text = "Government Office Region Code";
            this.cbGovOfficeRegionCode.UseVisualStyleBackColor = true;
            // 
            // cbConstituency
            // 
            this.cbConstituency.AutoSize = true;
            this.cbConstituency.Location = new System.Drawing.Point(326, 300);
            this.cbConstituency.Name = "cbConstituency";
            this.cbConstituency.Size = new System.Drawing.Size(87, 17);
            this.cbConstituency.TabIndex = 1058;
            this.cbConstituency.Text = "Constituency";
            this.cbConstituency.UseVisualStyleBackColor = true;
            // 
            // cbEuroElectoralRegion
            // 
            this.cbEuroElectoralRegion.AutoSize = true;
            this.cbEuroElectoralRegion.Location = new System.Drawing.Point(326, 339);
            this.cbEuroElectoralRegion.Name = "cbEuroElectoralRegion";
            this.cbEuroElectoralRegion.Size = new System.Drawing.Size(153, 17);
            this.cbEuroElectoralRegion.TabIndex = 1057;
            this.cbEuroElectoralRegion.Text = "European Electoral Region";
            this.cbEuroElectoralRegion.UseVisualStyleBackColor = true;
            // 
            // cbMultiRes
            // 
            this.cbMultiRes.AutoSize = true;
            this.cbMultiRes.Location = new System.Drawing.Point(326, 378);
            this.cbMultiRes.Name = "cbMultiRes";
            this.cbMultiRes.Size = new System.Drawing.Size(67, 17);
            this.cbMultiRes.TabIndex = 1056;
            this.cbMultiRes.Text = "MultiRes";
            this.cbMultiRes.UseVisualStyleBackColor = true;
            // 
            // cbAddressKey
            // 
            this.cbAddressKey.AutoSize = true;
            this.cbAddressKey.Location = new System.Drawing.Point(84, 66);
            this.cbAddressKey.Name = "cbAddressKey";
            this.cbAddressKey.Size = new System.Drawing.Size(85, 17);
            this.cbAddressKey.TabIndex = 1055;
            this.cbAddressKey.Text = "Address Key";
            this.cbAddressKey.UseVisualStyleBackColor = true;
            // 
            // tabPageDnBNames
            // 
            this.tabPageDnBNames.Controls.Add(this.groupBoxNamesData);
            this.tabPageDnBNames.Controls.Add(this.groupBoxDunAndBradstreet);
            this.tabPageDnBNames.Location = new System.Drawing.Point(4, 22);
            this.tabPageDnBNames.Name = "tabPageDnBNames";
            this.tabPageDnBNames.Size = new System.Drawing.Size(906, 525);
            this.tabPageDnBNames.TabIndex = 4;
            this.tabPageDnBNames.Text = "Dun and Bradstreet Data/Names Data";
            this.tabPageDnBNames.UseVisualStyleBackColor = true;
            // 
            // groupBoxNamesData
            // 
            this.groupBoxNamesData.Controls.Add(this.cbNamesDataSelectAll);
            this.groupBoxNamesData.Controls.Add(this.cbDateOfBirth);
            this.groupBoxNamesData.Controls.Add(this.cbGender);
            this.groupBoxNamesData.Controls.Add(this.cbMiddleNames);
            this.groupBoxNamesData.Controls.Add(this.cbFirstNames);
            this.groupBoxNamesData.Controls.Add(this.cbLastName);
            this.groupBoxNamesData.Controls.Add(this.cbPrefix);
            this.groupBoxNamesData.Controls.Add(this.cbFullName);
            this.groupBoxNamesData.Location = new System.Drawing.Point(21, 311);
            this.groupBoxNamesData.Name = "groupBoxNamesData";
            this.groupBoxNamesData.Size = new System.Drawing.Size(861, 188);
            this.groupBoxNamesData.TabIndex = 1089;
            this.groupBoxNamesData.TabStop = false;
            this.groupBoxNamesData.Text = "Names Data:";
            // 
            // cbDateOfBirth
            // 
            this.cbDateOfBirth.AutoSize = true;
            this.cbDateOfBirth.Location = new System.Drawing.Point(216, 121);
            this.cbDateOfBirth.Name = "cbDateOfBirth";
            this.cbDateOfBirth.Size = new System.Drawing.Size(85, 17);
            this.cbDateOfBirth.TabIndex = 1094;
            this.cbDateOfBirth.Text = "Date of Birth";
            this.cbDateOfBirth.UseVisualStyleBackColor = true;
            // 
            // cbGender
            // 
            this.cbGender.AutoSize = true;
            this.cbGender.Location = new System.Drawing.Point(216, 90);
            this.cbGender.Name = "cbGender";
            this.cbGender.Size = new System.Drawing.Size(61, 17);
            this.cbGender.TabIndex = 1093;
            this.cbGender.Text = "Gender";
            this.cbGender.UseVisualStyleBackColor = true;
            // 
            // cbMiddleNames
            // 
            this.cbMiddleNames.AutoSize = true;
            this.cbMiddleNames.Location = new System.Drawing.Point(69, 149);
            this.cbMiddleNames.Name = "cbMiddleNames";
            this.cbMiddleNames.Size = new System.Drawing.Size(93, 17);
            this.cbMiddleNames.TabIndex = 1092;
            this.cbMiddleNames.Text = "Middle Names";
            this.cbMiddleNames.UseVisualStyleBackColor = true;
            // 
            // cbFirstNames
            // 
            this.cbFirstNames.AutoSize = true;
            this.cbFirstNames.Location = new System.Drawing.Point(69, 121);
            this.cbFirstNames.Name = "cbFirstNames";
            this.cbFirstNames.Size = new System.Drawing.Size(81, 17);
            this.cbFirstNames.TabIndex = 1091;
            this.cbFirstNames.Text = "First Names";
            this.cbFirstNames.UseVisualStyleBackColor = true;
            // 
            // cbLastName
            // 
            this.cbLastName.AutoSize = true;
            this.cbLastName.Location = new System.Drawing.Point(216, 59);
            this.cbLastName.Name = "cbLastName";
            this.cbLastName.Size = new System.Drawing.Size(77, 17);
            this.cbLastName.TabIndex = 1090;
            this.cbLastName.Text = "Last Name";
            this.cbLastName.UseVisualStyleBackColor = true;
            // 
            // cbPrefix
            // 
            this.cbPrefix.AutoSize = true;
            this.cbPrefix.Location = new System.Drawing.Point(70, 90);
            this.cbPrefix.Name = "cbPrefix";
            this.cbPrefix.Size = new System.Drawing.Size(52, 17);
            this.cbPrefix.TabIndex = 1089;
            this.cbPrefix.Text = "Prefix";
            this.cbPrefix.UseVisualStyleBackColor = true;
            // 
            // cbFullName
            // 
            this.cbFullName.AutoSize = true;
            this.cbFullName.Location = new System.Drawing.Point(70, 59);
            this.cbFullName.Name = "cbFullName";
            this.cbFullName.Size = new System.Drawing.Size(73, 17);
            this.cbFullName.TabIndex = 1088;
            this.cbFullName.Text = "Full Name";
            this.cbFullName.UseVisualStyleBackColor = true;
            // 
            // groupBoxDunAndBradstreet
            // 
            this.groupBoxDunAndBradstreet.Controls.Add(this.cbDunAndBradstreetSelectAll);
            this.groupBoxDunAndBradstreet.Controls.Add(this.cbExecutiveCount);
            this.groupBoxDunAndBradstreet.Controls.Add(this.cbYearStarted);
            this.groupBoxDunAndBradstreet.Controls.Add(this.cbExecutiveNames);
            this.groupBoxDunAndBradstreet.Controls.Add(this.cbTurnover);
            this.groupBoxDunAndBradstreet.Controls.Add(this.cbHeadOfficeFlag);
            this.groupBoxDunAndBradstreet.Controls.Add(this.cbNumEmployeesAtCompany);
            this.groupBoxDunAndBradstreet.Controls.Add(this.cbNumEmployeesAtSite);
            this.groupBoxDunAndBradstreet.Controls.Add(this.cbSIC1972);
            this.groupBoxDunAndBradstreet.Controls.Add(this.cbSIC2003);
            this.groupBoxDunAndBradstreet.Controls.Add(this.cbDunsFax);
            this.groupBoxDunAndBradstreet.Controls.Add(this.cbDunsTelephone);
            this.groupBoxDunAndBradstreet.Controls.Add(this.cbDunsNumber);
            this.groupBoxDunAndBradstreet.Location = new System.Drawing.Point(21, 29);
            this.groupBoxDunAndBradstreet.Name = "groupBoxDunAndBradstreet";
            this.groupBoxDunAndBradstreet.Size = new System.Drawing.Size(861, 252);
            this.groupBoxDunAndBradstreet.TabIndex = 1088;
            this.groupBoxDunAndBradstreet.TabStop = false;
            this.groupBoxDunAndBradstreet.Text = "Dun and Bradstreet Data:";
            // 
            // cbExecutiveCount
            // 
            this.cbExecutiveCount.AutoSize = true;
            this.cbExecutiveCount.Location = new System.Drawing.Point(355, 178);
            this.cbExecutiveCount.Name = "cbExecutiveCount";
            this.cbExecutiveCount.Size = new System.Drawing.Size(104, 17);
            this.cbExecutiveCount.TabIndex = 1092;
            this.cbExecutiveCount.Text = "Executive Count";
            this.cbExecutiveCount.UseVisualStyleBackColor = true;
            // 
            // cbYearStarted
            // 
            this.cbYearStarted.AutoSize = true;
            this.cbYearStarted.Location = new System.Drawing.Point(355, 147);
            this.cbYearStarted.Name = "cbYearStarted";
            this.cbYearStarted.Size = new System.Drawing.Size(85, 17);
            this.cbYearStarted.TabIndex = 1091;
            this.cbYearStarted.Text = "Year Started";
            this.cbYearStarted.UseVisualStyleBackColor = true;
            // 
            // cbExecutiveNames
            // 
            this.cbExecutiveNames.AutoSize = true;
            this.cbExecutiveNames.Location = new System.Drawing.Point(355, 209);
            this.cbExecutiveNames.Name = "cbExecutiveNames";
            this.cbExecutiveNames.Size = new System.Drawing.Size(109, 17);
            this.cbExecutiveNames.TabIndex = 1090;
            this.cbExecutiveNames.Text = "Executive Names";
            this.cbExecutiveNames.UseVisualStyleBackColor = true;
            // 
            // cbTurnover
            // 
            this.cbTurnover.AutoSize = true;
            this.cbTurnover.Location = new System.Drawing.Point(355, 116);
            this.cbTurnover.Name = "cbTurnover";
            this.cbTurnover.Size = new System.Drawing.Size(69, 17);
            this.cbTurnover.TabIndex = 1089;
            this.cbTurnover.Text = "Turnover";
            this.cbTurnover.UseVisualStyleBackColor = true;
            // 
            // cbHeadOfficeFlag
            // 
            this.cbHeadOfficeFlag.AutoSize = true;
            this.cbHeadOfficeFlag.Location = new System.Drawing.Point(355, 85);
            this.cbHeadOfficeFlag.Name = "cbHeadOfficeFlag";
            this.cbHeadOfficeFlag.Size = new System.Drawing.Size(106, 17);
            this.cbHeadOfficeFlag.TabIndex = 1088;
            this.cbHeadOfficeFlag.Text = "Head Office Flag";
            this.cbHeadOfficeFlag.UseVisualStyleBackColor = true;
            // 
            // cbNumEmployeesAtCompany
            // 
            this.cbNumEmployeesAtCompany.AutoSize = true;
            this.cbNumEmployeesAtCompany.Location = new System.Drawing.Point(355, 54);
            this.cbNumEmployeesAtCompany.Name = "cbNumEmployeesAtCompany";
            this.cbNumEmployeesAtCompany.Size = new System.Drawing.Size(188, 17);
            this.cbNumEmployeesAtCompany.TabIndex = 1087;
            this.cbNumEmployeesAtCompany.Text = "Number of Employees at Company";
            this.cbNumEmployeesAtCompany.UseVisualStyleBackColor = true;
            // 
            // cbNumEmployeesAtSite
            // 
            this.cbNumEmployeesAtSite.AutoSize = true;
            this.cbNumEmployeesAtSite.Location = new System.Drawing.Point(69, 209);
            this.cbNumEmployeesAtSite.Name = "cbNumEmployeesAtSite";
            this.cbNumEmployeesAtSite.Size = new System.Drawing.Size(162, 17);
            this.cbNumEmployeesAtSite.TabIndex = 1086;
            this.cbNumEmployeesAtSite.Text = "Number of Employees at Site";
            this.cbNumEmployeesAtSite.UseVisualStyleBackColor = true;
            // 
            // cbSIC1972
            // 
            this.cbSIC1972.AutoSize = true;
            this.cbSIC1972.Location = new System.Drawing.Point(69, 178);
            this.cbSIC1972.Name = "cbSIC1972";
            this.cbSIC1972.Size = new System.Drawing.Size(116, 17);
            this.cbSIC1972.TabIndex = 1085;
            this.cbSIC1972.Text = "UK 1972 SIC Code";
            this.cbSIC1972.UseVisualStyleBackColor = true;
            // 
            // cbSIC2003
            // 
            this.cbSIC2003.AutoSize = true;
            this.cbSIC2003.Location = new System.Drawing.Point(69, 147);
            this.cbSIC2003.Name = "cbSIC2003";
            this.cbSIC2003.Size = new System.Drawing.Size(116, 17);
            this.cbSIC2003.TabIndex = 1084;
            this.cbSIC2003.Text = "UK 2003 SIC Code";
            this.cbSIC2003.UseVisualStyleBackColor = true;
            // 
            // cbDunsFax
            // 
            this.cbDunsFax.AutoSize = true;
            this.cbDunsFax.Location = new System.Drawing.Point(69, 116);
            this.cbDunsFax.Name = "cbDunsFax";
            this.cbDunsFax.Size = new System.Drawing.Size(83, 17);
            this.cbDunsFax.TabIndex = 1083;
            this.cbDunsFax.Text = "Fax Number";
            this.cbDunsFax.UseVisualStyleBackColor = true;
            // 
            // cbDunsTelephone
            // 
            this.cbDunsTelephone.AutoSize = true;
            this.cbDunsTelephone.Location = new System.Drawing.Point(69, 85);
            this.cbDunsTelephone.Name = "cbDunsTelephone";
            this.cbDunsTelephone.Size = new System.Drawing.Size(117, 17);
            this.cbDunsTelephone.TabIndex = 1082;
            this.cbDunsTelephone.Text = "Telephone Number";
            this.cbDunsTelephone.UseVisualStyleBackColor = true;
            // 
            // cbDunsNumber
            // 
            this.cbDunsNumber.AutoSize = true;
            this.cbDunsNumber.Location = new System.Drawing.Point(69, 54);
            this.cbDunsNumber.Name = "cbDunsNumber";
            this.cbDunsNumber.Size = new System.Drawing.Size(97, 17);
            this.cbDunsNumber.TabIndex = 1081;
            this.cbDunsNumber.Text = "DUNS Number";
            this.cbDunsNumber.UseVisualStyleBackColor = true;
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(798, 629);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(124, 27);
            this.btnSave.TabIndex = 1002;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // cmbxNationality
            // 
            this.cmbxNationality.FormattingEnabled = true;
            this.cmbxNationality.Items.AddRange(new object[] {
            "UK",
            "US",
            "Worldwide"});
            this.cmbxNationality.Location = new System.Drawing.Point(130, 16);
            this.cmbxNationality.Name = "cmbxNationality";
            this.cmbxNationality.Size = new System.Drawing.Size(161, 21);
            this.cmbxNationality.TabIndex = 1003;
            this.cmbxNationality.SelectedIndexChanged += new System.EventHandler(this.cmbxNationality_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(94, 13);
            this.label1.TabIndex = 1004;
            this.label1.Text = "Nationality of Data";
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(21, 629);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(124, 27);
            this.btnCancel.TabIndex = 1005;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // cbPAFDataSelectAll
            // 
            this.cbPAFDataSelectAll.AutoSize = true;
            this.cbPAFDataSelectAll.Location = new System.Drawing.Point(29, 29);
            this.cbPAFDataSelectAll.Name = "cbPAFDataSelectAll";
            this.cbPAFDataSelectAll.Size = new System.Drawing.Size(70, 17);
            this.cbPAFDataSelectAll.TabIndex = 1056;
            this.cbPAFDataSelectAll.Text = "Select All";
            this.cbPAFDataSelectAll.UseVisualStyleBackColor = true;
            this.cbPAFDataSelectAll.CheckedChanged += new System.EventHandler(this.cbPAFDataSelectAll_CheckedChanged);
            // 
            // cbDunAndBradstreetSelectAll
            // 
            this.cbDunAndBradstreetSelectAll.AutoSize = true;
            this.cbDunAndBradstreetSelectAll.Location = new System.Drawing.Point(30, 25);
            this.cbDunAndBradstreetSelectAll.Name = "cbDunAndBradstreetSelectAll";
            this.cbDunAndBradstreetSelectAll.Size = new System.Drawing.Size(70, 17);
            this.cbDunAndBradstreetSelectAll.TabIndex = 1090;
            this.cbDunAndBradstreetSelectAll.Text = "Select All";
            this.cbDunAndBradstreetSelectAll.UseVisualStyleBackColor = true;
            this.cbDunAndBradstreetSelectAll.CheckedChanged += new System.EventHandler(this.cbDunAndBradstreetSelectAll_CheckedChanged);
            // 
            // cbNamesDataSelectAll
            // 
            this.cbNamesDataSelectAll.AutoSize = true;
            this.cbNamesDataSelectAll.Location = new System.Drawing.Point(30, 27);
            this.cbNamesDataSelectAll.Name = "cbNamesDataSelectAll";
            this.cbNamesDataSelectAll.Size = new System.Drawing.Size(70, 17);
            this.cbNamesDataSelectAll.TabIndex = 1095;
            this.cbNamesDataSelectAll.Text = "Select All";
            this.cbNamesDataSelectAll.UseVisualStyleBackColor = true;
            this.cbNamesDataSelectAll.CheckedChanged += new System.EventHandler(this.cbNamesDataSelectAll_CheckedChanged);
            // 
            // Options
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(942, 670);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cmbxNationality);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.tabControl);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Options";
            this.Text = "Hosted Service Options";
            this.tabControl.ResumeLayout(false);
            this.tabPageCostForecast.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBoxCosts.ResumeLayout(false);
            this.groupBoxCosts.PerformLayout();
            this.tabPageContact.ResumeLayout(false);
            this.tabPageContact.PerformLayout();
            this.tabPageVerification.ResumeLayout(false);
            this.tabPageVerification.PerformLayout();
            this.tabPageSuppression.ResumeLayout(false);
            this.tabPageSuppression.PerformLayout();
            this.groupBoxTelephoneSuppression.ResumeLayout(false);
            this.groupBoxTelephoneSuppression.PerformLayout();
            this.groupBoxNewAddress.ResumeLayout(false);
            this.groupBoxNewAddress.PerformLayout();
            this.groupBoxDeceased.ResumeLayout(false);
            this.groupBoxDeceased.PerformLayout();
            this.groupBoxMailingPreference.ResumeLayout(false);
            this.groupBoxMailingPreference.PerformLayout();
            this.groupBoxGoneaway.ResumeLayout(false);
            this.groupBoxGoneaway.PerformLayout();
            this.tabPagePAF.ResumeLayout(false);
            this.gbPAFData.ResumeLayout(false);
            this.gbPAFData.PerformLayout();
            this.tabPageDnBNames.ResumeLayout(false);
            this.groupBoxNamesData.ResumeLayout(false);
            this.groupBoxNamesData.PerformLayout();
            this.groupBoxDunAndBradstreet.ResumeLayout(false);
            this.groupBoxDunAndBradstreet.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabPageVerification;
        private System.Windows.Forms.CheckBox cbEmailVerification;
        private System.Windows.Forms.CheckBox cbDPS;
        private System.Windows.Forms.CheckBox cbAddressing;
        private System.Windows.Forms.TabPage tabPageSuppression;
        private System.Windows.Forms.CheckBox cbBusinessTelephonePreference;
        private System.Windows.Forms.CheckBox cbConsumerTelephonePreference;
        private System.Windows.Forms.RadioButton rbMailingPreferenceLevelFamily;
        private System.Windows.Forms.RadioButton rbMailingPreferenceLevelIndividual;
        private System.Windows.Forms.CheckBox cbMPS;
        private System.Windows.Forms.CheckBox cbMilleniumSmartlink;
        private System.Windows.Forms.CheckBox cbNCOAUpdate;
        private System.Windows.Forms.CheckBox cbEquifaxReconnect;
        private System.Windows.Forms.CheckBox cbMortascreen;
        private System.Windows.Forms.CheckBox cbTBR;
        private System.Windows.Forms.CheckBox cbDisconnectDeceased;
        private System.Windows.Forms.RadioButton rbGoneawayLevelFamily;
        private System.Windows.Forms.RadioButton rbGoneawayLevelIndividual;
        private System.Windows.Forms.CheckBox cbMilleniumSmartdepart;
        private System.Windows.Forms.CheckBox cbDisconnectGoneaway;
        private System.Windows.Forms.CheckBox cbGAS;
        private System.Windows.Forms.RadioButton rbTemp;
        private System.Windows.Forms.RadioButton rbPerm;
        private System.Windows.Forms.TabPage tabPagePAF;
        private System.Windows.Forms.TabPage tabPageContact;
        private System.Windows.Forms.Label lblEmail;
        private System.Windows.Forms.Label lblTelephone;
        private System.Windows.Forms.Label lblCompany;
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.TextBox tbEmail;
        private System.Windows.Forms.TextBox tbTelephone;
        private System.Windows.Forms.TextBox tbCompany;
        private System.Windows.Forms.TextBox tbName;
        private System.Windows.Forms.TabPage tabPageDnBNames;
        private System.Windows.Forms.GroupBox groupBoxDeceased;
        private System.Windows.Forms.GroupBox groupBoxMailingPreference;
        private System.Windows.Forms.GroupBox groupBoxGoneaway;
        private System.Windows.Forms.GroupBox groupBoxNewAddress;
        private System.Windows.Forms.GroupBox groupBoxTelephoneSuppression;
        private System.Windows.Forms.CheckBox cbUSPSNCOA;
        private System.Windows.Forms.CheckBox cbUSPSDPV;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.ComboBox cmbxNationality;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox cbNDR;
        private System.Windows.Forms.CheckBox cbUDPRN;
        private System.Windows.Forms.CheckBox cbMPSDeceased;
        private System.Windows.Forms.GroupBox gbPAFData;
        private System.Windows.Forms.CheckBox cbBarcode;
        private System.Windows.Forms.CheckBox cbEasting;
        private System.Windows.Forms.CheckBox cbNorthing;
        private System.Windows.Forms.CheckBox cbCountryCode;
        private System.Windows.Forms.CheckBox cbLattitude;
        private System.Windows.Forms.CheckBox cbLongitude;
        private System.Windows.Forms.CheckBox cbLocalEducationAuthority;
        private System.Windows.Forms.CheckBox cbHealthAreaCode;
        private System.Windows.Forms.CheckBox cbPrimaryCareTrust;
        private System.Windows.Forms.CheckBox cbWardCountyCode;
        private System.Windows.Forms.CheckBox cbWardDistrict;
        private System.Windows.Forms.CheckBox cbWardCode;
        private System.Windows.Forms.CheckBox cbGridQuality;
        private System.Windows.Forms.CheckBox cbGovOfficeRegionCode;
        private System.Windows.Forms.CheckBox cbConstituency;
        private System.Windows.Forms.CheckBox cbEuroElectoralRegion;
        private System.Windows.Forms.CheckBox cbMultiRes;
        private System.Windows.Forms.CheckBox cbAddressKey;
        private System.Windows.Forms.GroupBox groupBoxNamesData;
        private System.Windows.Forms.CheckBox cbDateOfBirth;
        private System.Windows.Forms.CheckBox cbGender;
        private System.Windows.Forms.CheckBox cbFirstNames;
        private System.Windows.Forms.CheckBox cbLastName;
        private System.Windows.Forms.CheckBox cbPrefix;
        private System.Windows.Forms.CheckBox cbFullName;
        private System.Windows.Forms.GroupBox groupBoxDunAndBradstreet;
        private System.Windows.Forms.CheckBox cbExecutiveCount;
        private System.Windows.Forms.CheckBox cbYearStarted;
        private System.Windows.Forms.CheckBox cbExecutiveNames;
        private System.Windows.Forms.CheckBox cbTurnover;
        private System.Windows.Forms.CheckBox cbHeadOfficeFlag;
        private System.Windows.Forms.CheckBox cbNumEmployeesAtCompany;
        private System.Windows.Forms.CheckBox cbNumEmployeesAtSite;
        private System.Windows.Forms.CheckBox cbSIC1972;
        private System.Windows.Forms.CheckBox cbSIC2003;
        private System.Windows.Forms.CheckBox cbDunsFax;
        private System.Windows.Forms.CheckBox cbDunsTelephone;
        private System.Windows.Forms.CheckBox cbDunsNumber;
        private System.Windows.Forms.CheckBox cbMiddleNames;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tbComments;
        private System.Windows.Forms.CheckBox cbForeignAddressGeocodes;
        private System.Windows.Forms.CheckBox cbForeignAddressing;
        private System.Windows.Forms.TabPage tabPageCostForecast;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.GroupBox groupBoxCosts;
        private System.Windows.Forms.Label lblMailingCost;
        private System.Windows.Forms.Label lblProductionCost;
        private System.Windows.Forms.Label lblForecastInfo2;
        private System.Windows.Forms.Label lblForecastInfo1;
        private System.Windows.Forms.Label lblSaving;
        private System.Windows.Forms.Label lblEstimatedSaving;
        private System.Windows.Forms.Label lblSuppressionHits;
        private System.Windows.Forms.Label lblEstimatedSuppressions;
        private System.Windows.Forms.ComboBox cmbxRegion;
        private System.Windows.Forms.Label lblRegion;
        private System.Windows.Forms.MaskedTextBox mtbMailingCost;
        private System.Windows.Forms.MaskedTextBox mtbProductionCost;
        private System.Windows.Forms.Label lblCustID;
        private System.Windows.Forms.TextBox tbCustID;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.CheckBox cbPAFDataSelectAll;
        private System.Windows.Forms.CheckBox cbNamesDataSelectAll;
        private System.Windows.Forms.CheckBox cbDunAndBradstreetSelectAll;
    }
}
