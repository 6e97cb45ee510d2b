/*
 * Collects an input workbook or database path, an output path and, for one task, a table name,
 * then runs one of three export tasks on a DataImport object and reports its numeric result code.
 * Every radio and text change funnels into UpdateRunButton, which keeps Run disabled until each
 * field the chosen task needs is non-empty. Run then checks the file system again before calling
 * the importer.
 */
using System;
using System.Windows.Forms;

namespace talreZo
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Read once when the form is built, so both file dialogs open in the working directory as
        /// it was at startup.
        /// </summary>
        private readonly string m_initialFolder = Environment.CurrentDirectory;

        public Form1()
        {
            InitializeComponent();

            this.openFileDialog1.InitialDirectory = m_initialFolder;
            this.saveFileDialog1.InitialDirectory = m_initialFolder;
            // Setting Checked raises the CheckedChanged handler wired by InitializeComponent, so
            // this has to come after that call.
            this.RadioDumpExcel.Checked = true;
            this.InputFile.Enabled = true;
            this.OutputFile.Enabled = true;
            this.AccessTable.Enabled = false;

            // All three text boxes are empty at this point, so Run starts disabled.
            this.UpdateRunButton();
        }

        private void RadioDumpExcel_CheckedChanged(object sender, EventArgs e)
        {
            // Only the Access dump task passes the table name, so the field is locked for the
            // other two tasks.
            this.AccessTable.Enabled = false;
            this.UpdateRunButton();
        }

        private void RadioDumpAccess_CheckedChanged(object sender, EventArgs e)
        {
            this.AccessTable.Enabled = true;
            this.UpdateRunButton();
        }

        private void RadioListAccess_CheckedChanged(object sender, EventArgs e)
        {
            this.AccessTable.Enabled = false;
            this.UpdateRunButton();
        }

        /// <summary>
        /// Re-evaluated on every keystroke, so Run enables as soon as the last required field gets
        /// a character.
        /// </summary>
        private void InputFile_TextChanged(object sender, EventArgs e)
        {
            this.UpdateRunButton();
        }

        private void OutputFile_TextChanged(object sender, EventArgs e)
        {
            this.UpdateRunButton();
        }

        private void AccessTable_TextChanged(object sender, EventArgs e)
        {
            this.UpdateRunButton();
        }

        private void ButtonInputBrowse_Click(object sender, EventArgs e)
        {
            // Cleared so the dialog doesn't show the previous pick or the designer's
            // "openFileDialog1" default.
            this.openFileDialog1.FileName = "";
            // Dump Excel filters for workbooks; both Access tasks share the database filter.
            if (this.RadioDumpExcel.Checked)
            {
                this.openFileDialog1.Filter = "Excel files (*.xls, *.xlsx)|*.xls;*.xlsx|All files (*.*)|*.*";
            }
            else {
                this.openFileDialog1.Filter = "Access files (*.mdb, *.accdb)|*.mdb;*.accdb|All files (*.*)|*.*";
            }
            this.openFileDialog1.CheckFileExists = true;
            this.openFileDialog1.Multiselect = false;
            if (this.openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                this.InputFile.Text = this.openFileDialog1.FileName;
            }
            // Runs even when the dialog was cancelled; that case leaves the text unchanged.
            this.UpdateRunButton();
        }

        private void ButtonOutputBrowse_Click(object sender, EventArgs e)
        {
            this.saveFileDialog1.FileName = "output.txt";
            this.saveFileDialog1.Filter = "All files (*.*)|*.*";
            // No overwrite prompt here because Run itself refuses an output path that already
            // exists.
            this.saveFileDialog1.OverwritePrompt = false;
            if (this.saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                this.OutputFile.Text = this.saveFileDialog1.FileName;
            }
            this.UpdateRunButton();
        }

        /// <summary>
        /// The three checks run in order and stop at the first failure, before any import work
        /// starts.
        /// </summary>
        private void ButtonRun_Click(object sender, EventArgs e)
        {
            // Check input file presence
            if (!System.IO.File.Exists(this.InputFile.Text))
            {
                MessageBox.Show("Specified input file doesn't exist!", "DataImport", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Check output file presence
            if (System.IO.File.Exists(this.OutputFile.Text))
            {
                MessageBox.Show("Specified output file already exists!", "DataImport", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Check completion file presence
            if (System.IO.File.Exists(this.OutputFile.Text + ".complete"))
            {
                MessageBox.Show("Completion file already exists!", "DataImport", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // All is OK - run with current parameters
            this.Cursor = Cursors.WaitCursor;
            talreZo.DataImport imp = new talreZo.DataImport();
            // Starts at the success code 0; the constructor checks a radio, so one branch normally
            // replaces it.
            int iRes = 0;
            if (this.RadioDumpExcel.Checked)
            {
                iRes = imp.DumpExcel(this.InputFile.Text, this.OutputFile.Text, 0);
            }
            else if (this.RadioDumpAccess.Checked)
            {
                iRes = imp.DumpAccess(this.InputFile.Text, this.AccessTable.Text, this.OutputFile.Text, 0, false);
            }
            else if (this.RadioListAccess.Checked)
            {
                iRes = imp.ListTables(this.InputFile.Text, this.OutputFile.Text);
            }
            this.Cursor = Cursors.Default;
            // 0 means success, 1001 to 1003 are the known failures, and any other code is reported
            // as unknown.
            switch (iRes)
            {
                case 0:
                    MessageBox.Show("Completed successfully", "DataImport", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    break;
                case 1001:
                    MessageBox.Show("Bad arguments!", "DataImport", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    break;
                case 1002:
                    MessageBox.Show("Unable to open input file!", "DataImport", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    break;
                case 1003:
                    MessageBox.Show("Unable to create output file!", "DataImport", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    break;
                default:
                    MessageBox.Show("Unknown error!", "DataImport", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    break;
            }
        }

        /// <summary>
        /// Tests only that fields are non-empty, not that paths exist. For example, Dump Access
        /// with input and output filled but no table name leaves Run disabled.
        /// </summary>
        private void UpdateRunButton()
        {
            if (this.RadioDumpExcel.Checked)
            {
                this.ButtonRun.Enabled = this.InputFile.Text != "" && this.OutputFile.Text != "";
            }
            else if (this.RadioDumpAccess.Checked)
            {
                this.ButtonRun.Enabled = this.InputFile.Text != "" && this.OutputFile.Text != "" && this.AccessTable.Text != "";
            }
            else if (RadioListAccess.Checked)
            {
                this.ButtonRun.Enabled = this.InputFile.Text != "" && this.OutputFile.Text != "";
            }
        }
    }
}
