namespace talreZo
{
    partial class Form1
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
            this.InputFile = new System.Windows.Forms.TextBox();
            this.OutputFile = new System.Windows.Forms.TextBox();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.ButtonInputBrowse = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.ButtonOutputBrowse = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.RadioListAccess = new System.Windows.Forms.RadioButton();
            this.RadioDumpAccess = new System.Windows.Forms.RadioButton();
            this.RadioDumpExcel = new System.Windows.Forms.RadioButton();
            this.ButtonRun = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.AccessTable = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // InputFile
            // 
            this.InputFile.Location = new System.Drawing.Point(81, 128);
            this.InputFile.Name = "InputFile";
            this.InputFile.Size = new System.Drawing.Size(288, 20);
            this.InputFile.TabIndex = 0;
            this.InputFile.TextChanged += new System.EventHandler(this.InputFile_TextChanged);
            // 
            // OutputFile
            // 
            this.OutputFile.Location = new System.Drawing.Point(81, 154);
            this.OutputFile.Name = "OutputFile";
            this.OutputFile.Size = new System.Drawing.Size(288, 20);
            this.OutputFile.TabIndex = 1;
            this.OutputFile.TextChanged += new System.EventHandler(this.OutputFile_TextChanged);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // ButtonInputBrowse
            // 
            this.ButtonInputBrowse.Location = new System.Drawing.Point(375, 126);
            this.ButtonInputBrowse.Name = "ButtonInputBrowse";
            this.ButtonInputBrowse.Size = new System.Drawing.Size(27, 23);
            this.ButtonInputBrowse.TabIndex = 2;
            this.ButtonInputBrowse.Text = "...";
            this.ButtonInputBrowse.UseVisualStyleBackColor = true;
            this.ButtonInputBrowse.Click += new System.EventHandler(this.ButtonInputBrowse_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(17, 131);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(50, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Input file:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(17, 157);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(58, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Output file:";
            // 
            // ButtonOutputBrowse
            // 
            this.ButtonOutputBrowse.Location = new System.Drawing.Point(375, 152);
            this.ButtonOutputBrowse.Name = "ButtonOutputBrowse";
            this.ButtonOutputBrowse.Size = new System.Drawing.Size(27, 23);
            this.ButtonOutputBrowse.TabIndex = 5;
            this.ButtonOutputBrowse.Text = "...";
            this.ButtonOutputBrowse.UseVisualStyleBackColor = true;
            this.ButtonOutputBrowse.Click += new System.EventHandler(this.ButtonOutputBrowse_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.RadioListAccess);
            this.groupBox1.Controls.Add(this.RadioDumpAccess);
            this.groupBox1.Controls.Add(this.RadioDumpExcel);
            this.groupBox1.Location = new System.Drawing.Point(13, 13);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(198, 100);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Task";
            // 
            // RadioListAccess
            // 
            this.RadioListAccess.AutoSize = true;
            this.RadioListAccess.Location = new System.Drawing.Point(7, 68);
            this.RadioListAccess.Name = "RadioListAccess";
            this.RadioListAccess.Size = new System.Drawing.Size(110, 17);
            this.RadioListAccess.TabIndex = 2;
            this.RadioListAccess.TabStop = true;
            this.RadioListAccess.Text = "List Access tables";
            this.RadioListAccess.UseVisualStyleBackColor = true;
            this.RadioListAccess.CheckedChanged += new System.EventHandler(this.RadioListAccess_CheckedChanged);
            // 
            // RadioDumpAccess
            // 
            this.RadioDumpAccess.AutoSize = true;
            this.RadioDumpAccess.Location = new System.Drawing.Point(7, 44);
            this.RadioDumpAccess.Name = "RadioDumpAccess";
            this.RadioDumpAccess.Size = new System.Drawing.Size(117, 17);
            this.RadioDumpAccess.TabIndex = 1;
            this.RadioDumpAccess.TabStop = true;
            this.RadioDumpAccess.Text = "Dump Access table";
            this.RadioDumpAccess.UseVisualStyleBackColor = true;
            this.RadioDumpAccess.CheckedChanged += new System.EventHandler(this.RadioDumpAccess_CheckedChanged);
            // 
            // RadioDumpExcel
            // 
            this.RadioDumpExcel.AutoSize = true;
            this.RadioDumpExcel.Location = new System.Drawing.Point(7, 20);
            this.RadioDumpExcel.Name = "RadioDumpExcel";
            this.RadioDumpExcel.Size = new System.Drawing.Size(134, 17);
            this.RadioDumpExcel.TabIndex = 0;
            this.RadioDumpExcel.TabStop = true;
            this.RadioDumpExcel.Text = "Dump Excel worksheet";
            this.RadioDumpExcel.UseVisualStyleBackColor = true;
            this.RadioDumpExcel.CheckedChanged += new System.EventHandler(this.RadioDumpExcel_CheckedChanged);
            // 
            // ButtonRun
            // 
            this.ButtonRun.Location = new System.Drawing.Point(13, 231);
            this.ButtonRun.Name = "ButtonRun";
            this.ButtonRun.Size = new System.Drawing.Size(75, 23);
            this.ButtonRun.TabIndex = 7;
            this.ButtonRun.Text = "Run";
            this.ButtonRun.UseVisualStyleBackColor = true;
            this.ButtonRun.Click += new System.EventHandler(this.ButtonRun_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(17, 183);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(37, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "Table:";
            // 
            // AccessTable
            // 
            this.AccessTable.Location = new System.Drawing.Point(81, 180);
            this.AccessTable.Name = "AccessTable";
            this.AccessTable.Size = new System.Drawing.Size(100, 20);
            this.AccessTable.TabIndex = 9;
            this.AccessTable.TextChanged += new System.EventHandler(this.AccessTable_TextChanged);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(435, 282);
            this.Controls.Add(this.AccessTable);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.ButtonRun);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.ButtonOutputBrowse);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.ButtonInputBrowse);
            this.Controls.Add(this.OutputFile);
            this.Controls.Add(this.InputFile);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DataImport";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox InputFile;
        private System.Windows.Forms.TextBox OutputFile;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.Button ButtonInputBrowse;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button ButtonOutputBrowse;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton RadioListAccess;
        private System.Windows.Forms.RadioButton RadioDumpAccess;
        private System.Windows.Forms.RadioButton RadioDumpExcel;
        private System.Windows.Forms.Button ButtonRun;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox AccessTable;
    }
}
