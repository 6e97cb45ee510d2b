using System;
using System.Windows.Forms;

namespace suppressITFTPApplication
{
    public partial class FTPForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label HeaderLabel;
        private System.Windows.Forms.ProgressBar FTPUploadProgBar;
        public System.Windows.Forms.GroupBox ftpUploadGroupBox;
        private System.Windows.Forms.Button btnAbort;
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
            this.HeaderLabel = new System.Windows.Forms.Label();
            this.FTPUploadProgBar = new System.Windows.Forms.ProgressBar();
            this.ftpUploadGroupBox = new System.Windows.Forms.GroupBox();
            this.btnAbort = new System.Windows.Forms.Button();
            System.Windows.Forms.Label FTPUploadLabel = new Label();
            this.ftpUploadGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // FTPUploadLabel
            // 
            FTPUploadLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            FTPUploadLabel.Location = new System.Drawing.Point(7, 19);
            FTPUploadLabel.Name = "FTPUploadLabel";
            FTPUploadLabel.Size = new System.Drawing.Size(342, 60);
            FTPUploadLabel.TabIndex = 0;
            FTPUploadLabel.Text = "Your file is currently uploading - Please do not disconnect from the internet or c" +
                "lose this dialog box until the process is complete.  On Completion, a completed " +
                "message will be displayed.";
            // 
            // HeaderLabel
            // 
            this.HeaderLabel.AutoSize = true;
            this.HeaderLabel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HeaderLabel.Location = new System.Drawing.Point(12, 12);
            this.HeaderLabel.Name = "HeaderLabel";
            this.HeaderLabel.Size = new System.Drawing.Size(271, 19);
            this.HeaderLabel.TabIndex = 0;
            this.HeaderLabel.Text = "matchIT FTP Job Upload Progress";
            // 
            // FTPUploadProgBar
            // 
            this.FTPUploadProgBar.Location = new System.Drawing.Point(16, 41);
            this.FTPUploadProgBar.Name = "FTPUploadProgBar";
            this.FTPUploadProgBar.Size = new System.Drawing.Size(283, 23);
            this.FTPUploadProgBar.TabIndex = 1;
            // 
            // ftpUploadGroupBox
            // 
            this.ftpUploadGroupBox.Controls.Add(FTPUploadLabel);
            this.ftpUploadGroupBox.Location = new System.Drawing.Point(16, 77);
            this.ftpUploadGroupBox.Name = "ftpUploadGroupBox";
            this.ftpUploadGroupBox.Size = new System.Drawing.Size(364, 83);
            this.ftpUploadGroupBox.TabIndex = 2;
            this.ftpUploadGroupBox.TabStop = false;
            this.ftpUploadGroupBox.Text = "matchIT FTP Job Upload";
            // 
            // btnAbort
            // 
            this.btnAbort.Location = new System.Drawing.Point(305, 41);
            this.btnAbort.Name = "btnAbort";
            this.btnAbort.Size = new System.Drawing.Size(75, 23);
            this.btnAbort.TabIndex = 3;
            this.btnAbort.Text = "Abort";
            this.btnAbort.UseVisualStyleBackColor = true;
            this.btnAbort.Click += new System.EventHandler(this.btnAbort_Click);
            // 
            // FTPForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(392, 179);
            this.Controls.Add(this.btnAbort);
            this.Controls.Add(this.ftpUploadGroupBox);
            this.Controls.Add(this.FTPUploadProgBar);
            this.Controls.Add(this.HeaderLabel);
            this.MaximizeBox = false;
            this.Name = "FTPForm";
            this.Text = "matchIT FTP Job Upload";
            this.Load += new System.EventHandler(this.FTPForm_Load);
            this.ftpUploadGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }
}
