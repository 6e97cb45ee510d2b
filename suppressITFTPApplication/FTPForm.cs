using System;
using System.Windows.Forms;
using System.Net;
using System.Threading;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;


namespace suppressITFTPApplication
{
    public partial class FTPForm : Form
    {

        #region Form Variables
        private string m_filepath;
        private string m_ftpAddress;
        private string m_ftpUsername;
        private string m_ftpPassword;
        private bool m_enableSSLUpload;
        private bool m_aborted;
        private bool m_uploadComplete;
        private FtpWebRequest m_uploadRequest;
        private Thread m_uploadThread;
        private string m_jobType;
        private bool m_bAutoClose;
        #endregion

        #region Form Constructors
        public FTPForm(string filepath, string server, string username, string password, bool renameUploadedFile, string renameExtension, bool enableSSLUpload,string sJobType, bool bAutoClose)
        {
            InitializeComponent();
            m_filepath = filepath;
            m_ftpAddress = server;
            m_ftpUsername = username;
            m_ftpPassword = password;
            m_enableSSLUpload = enableSSLUpload;
            // UploadFTPFile cuts the file into this many chunks.
            this.FTPUploadProgBar.Maximum = 20;
            this.FTPUploadProgBar.Minimum = 0;
            this.FTPUploadProgBar.Value = 0;
            this.m_jobType = sJobType;
            this.m_bAutoClose = bAutoClose;
            // The window cannot be closed while uploading. The completion and error handlers turn
            // the close box back on.
            this.ControlBox = false;
            m_aborted = false;
            
            ThreadArgs ftpThreadArgs;
            ftpThreadArgs.filepath = filepath;
            ftpThreadArgs.form = this;
            ftpThreadArgs.renameOnUpload = renameUploadedFile;
            ftpThreadArgs.renameExtension = renameExtension;

            ParameterizedThreadStart ftpThreadStart = new ParameterizedThreadStart(UploadFTPFile);
            m_uploadThread = new Thread(ftpThreadStart);
            // The upload starts as soon as the form is constructed, on a separate thread. All
            // control updates from it go through Invoke, which needs the window handle, so it is
            // created first.
            IntPtr handle = this.Handle;
            m_uploadThread.Start(ftpThreadArgs);
        }

        /// <summary>
        /// This constructor only shows an error. No upload thread is started, and marking the
        /// upload complete makes the button close the form.
        /// </summary>
        public FTPForm(string errorMessage)
        {
            InitializeComponent();
            // The label is a local in InitializeComponent, not a field, so it is found by its
            // Name. Renaming it there breaks this lookup and the ones in FTPUploadException and
            // FTPUploadComplete.
            this.ftpUploadGroupBox.Controls["FTPUploadLabel"].Text = errorMessage;
            this.btnAbort.Text = "Close";
            this.m_uploadComplete = true;
        }
        #endregion

        #region FTP Upload Code
        private void UploadFTPFile(object obj)
        {
            ThreadArgs ftpThreadArgs = (ThreadArgs)obj;
            String filepath = ftpThreadArgs.filepath;
            FTPForm ftpForm = ftpThreadArgs.form;
            Boolean renameOnUpload = ftpThreadArgs.renameOnUpload;
            String renameExtension = ftpThreadArgs.renameExtension;

            try
            {
                Stream fileStream = File.OpenRead(filepath);
                byte[] fileContents = new byte[fileStream.Length];
                long fileSize = fileStream.Length;
                // An empty file is reported through the catch below, like any other upload error.
                if (fileSize == 0)
                {
                    fileStream.Close();
                    throw new Exception("The file being uploaded is empty");
                }
                fileStream.Read(fileContents, 0, fileContents.Length);
                fileStream.Close();

                String filename = Path.GetFileName(filepath);

                m_uploadRequest = ConnectToFTPServer(filename, ftpForm); //Connect to FTP server
                // A null means ConnectToFTPServer has already shown the error, so nothing more is
                // reported here.
                if (m_uploadRequest == null)
                {
                    return;
                }
                
                m_uploadRequest.Method = WebRequestMethods.Ftp.UploadFile;
                Stream requestStream = m_uploadRequest.GetRequestStream(); //Open request stream

                //Upload chunk size
                long uploadChunk = (int)Math.Ceiling((Convert.ToDouble(fileSize) / ftpForm.FTPUploadProgBar.Maximum));
                // The chunk is the file size divided by the bar's Maximum (20) and rounded up, so
                // there are never more writes than that and the position never passes it. For
                // example, 45 bytes gives a chunk of 3, fifteen writes and a final position of 15.
                long uploadAmount = 0;
                bool firstPass = true;
                int uploadPos = 0;
                while (uploadAmount < fileSize)
                {
                    // The first pass writes from offset 0. After that the offset is advanced
                    // before each write, and reaching the file size ends the loop.
                    if (!firstPass)
                    {
                        uploadAmount = uploadAmount + uploadChunk;
                        if (uploadAmount >= fileSize)
                        {
                            if (this.m_bAutoClose == false)
                            {
                                // Completion is reported as soon as the last byte is written. This
                                // happens before the request stream is closed and before any
                                // rename.
                                ftpForm.Invoke(new CompletedDelegate(FTPUploadComplete)); //Upload Complete
                            }
                            
                            break;
                        }
                        else if ((uploadAmount + uploadChunk) > fileSize)
                        {
                            // Shrinks the last chunk to the remaining bytes so that the write
                            // never runs past the end of the buffer.
                            uploadChunk = fileSize - uploadAmount;
                        }
                    }

                    //Upload next chunk and update Upload Progress Bar
                    requestStream.Write(fileContents, (int)uploadAmount, (int)uploadChunk); //Upload File
                    uploadPos++;

                    ftpForm.Invoke(new SetProgressDelegate(SetFTPUploadProgress), uploadPos);
                    firstPass = false;
                }
                requestStream.Close();
                DisconnectFromFTPServer(m_uploadRequest, ftpForm);

                if (renameOnUpload)
                {
                    // The rename is a separate request on the name as uploaded. The new name comes
                    // from RenameFile.
                    FtpWebRequest ftpRequest = ConnectToFTPServer(filename, ftpForm); //Connect to FTP server
                    ftpRequest.Method = "RENAME";
                    ftpRequest.RenameTo = RenameFile(filename, renameExtension);
                    ftpRequest.GetResponse().Close();
                    DisconnectFromFTPServer(ftpRequest, ftpForm);
                }

                if (this.m_bAutoClose)
                {
                    // With auto-close the form shuts without showing the completion message, once
                    // the request stream is closed and any rename done, so a failure of either is
                    // still shown. The progress bar is not set to full.
                    ftpForm.Invoke(new AutoCloseDelegate(AutoClose)); //Upload Complete
                }
            }
            catch (Exception e)
            {
                //If upload has already been aborted, do not report any errors
                if (m_aborted)
                {
                    // Aborting the request or the thread makes the worker throw. This check keeps
                    // a user abort from being shown and logged as a failure.
                    return;
                }
                // A failed upload releases its request stream and connection.
                if (m_uploadRequest != null)
                    m_uploadRequest.Abort();
                ftpForm.Invoke(new ExceptionDelegate(FTPUploadException), e.Message);
            }

        }

        private FtpWebRequest ConnectToFTPServer(string filename,FTPForm ftpForm)
        {
            try
            {
                FtpWebRequest ftpRequest;
                if (filename != null)
                {
                    ftpRequest = (FtpWebRequest)WebRequest.Create(m_ftpAddress + "/" + filename);
                }
                else
                {
                    ftpRequest = (FtpWebRequest)WebRequest.Create(m_ftpAddress);
                }
                ftpRequest.Credentials = new NetworkCredential(m_ftpUsername, m_ftpPassword);
                ftpRequest.Timeout = 3600000; //1 hour timeout
                ftpRequest.UsePassive = true;
                ftpRequest.Proxy = null;

                //Enable encryption and certificate validation
                if (m_enableSSLUpload)
                {
                    ftpRequest.EnableSsl = true;
                    // The handler is added to the process-wide ServicePointManager on every
                    // connection. It therefore applies to all TLS connections in the process, and
                    // another copy is added each time this runs.
                    ServicePointManager.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback(ValidateRemoteCertificate);
                }
                else
                {
                    ftpRequest.EnableSsl = false;
                }
                return ftpRequest;
            }
            catch (Exception e)
            {
                ftpForm.Invoke(new ExceptionDelegate(FTPUploadException), e.Message);
                return null;
            }

        }

        // Only allow certificates that pass validation.
        public bool ValidateRemoteCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors policyErrors)
        {
            // Any policy error is rejected, such as a name mismatch or an untrusted or self-signed
            // chain.
            return policyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Disconnect FTP connection
        /// </summary>
        /// <param name="ftpRequest">FTP Request Object</param>
        private void DisconnectFromFTPServer(FtpWebRequest ftpRequest, FTPForm ftpForm)
        {
            try
            {
                ftpRequest = null;
            }
            catch (Exception e)
            {
                ftpForm.Invoke(new ExceptionDelegate(FTPUploadException), e.Message);
            }
        }

        /// <summary>
        /// Method to handle FTP upload exception.
        /// </summary>
        /// <param name="errorMessage">Returned error message</param>
        private void FTPUploadException(string errorMessage)
        {
            String contactMessage = "";
            // A null job type falls to the default branch, as with any unlisted value.
            switch( this.m_jobType )
            {
                case "suppressionlog":
                    contactMessage = "support@vendor.example";
                    break;

                case "diag":
                    contactMessage = "support@vendor.example";
                    break;

                default:
                    contactMessage = "bureau@vendor.example";
                    break;
            }

            this.ftpUploadGroupBox.Controls["FTPUploadLabel"].Text = "An error has occurred - " + errorMessage +
                " - Please contact Example Systems Ltd. for assistance on +44 (0) 1632 960000 or email "+contactMessage+".";
            this.ControlBox = true;

            // Write to log file for failed upload
            this.WriteLog(false, "");

            this.btnAbort.Text = "Close";
            // From here on the button closes the form instead of asking to abort.
            this.m_uploadComplete = true;
        }

        /// <summary>
        /// Method to handle FTP upload progress updates
        /// </summary>
        /// <param name="value">Progress bar position (0-20)</param>
        private void SetFTPUploadProgress(int value)
        {
            this.FTPUploadProgBar.Value = value;

        }

        /// <summary>
        /// Method to write a message to the log file stating that the upload was successful
        /// </summary>
        /// <param name="bSuccessState">Successful state. True = Success, False = Failure</param>
        private void WriteLog(bool bSuccessState, string sMessage)
        {
            try
            {
                // Build path to log file, based on the applications path
                string sLogFile = Application.ExecutablePath;
                // Drops the last 28 characters of the executable path. The log therefore lands
                // beside the executable only when the executable's file name is exactly 28
                // characters. A new StreamWriter overwrites the file, so the log holds only the
                // latest outcome.
                sLogFile = sLogFile.Substring(0, sLogFile.Length - 28) + @"suppressitftpapplication.log";

                // Open the file
                TextWriter tw = new StreamWriter(sLogFile);

                // Write to log
                string sMessageState = "Failed to upload";
                if( bSuccessState )
                {
                    sMessageState = "Upload Successful";
                }
                sMessageState += sMessage;
                tw.WriteLine(sMessageState + " : " + DateTime.Now);

                // Close the file
                tw.Close();
            }
            catch (Exception ex)
            {
                // A failure log that cannot be written is not reported again, as reporting it
                // would write the failure log once more.
                if (bSuccessState)
                    this.FTPUploadException(ex.Message);
            }
        }


        /// <summary>
        /// Method called when upload is complete, called from background thread.
        /// </summary>
        private void AutoClose()
        {
            this.m_uploadComplete = true;

            // Write to log
            this.WriteLog(true, "");

            // Auto close
            this.Close();
        }

        /// <summary>
        /// Method called when upload is complete, called from background thread.
        /// </summary>
        private void FTPUploadComplete()
        {
            String completedText = "FTP Upload Complete - You can now close this window. \r\n\r\n";
            switch( this.m_jobType )
            {
                case "suppressionlog":
                    // Suppression log jobs get no confirmation-email sentence.
                    break;

                default:
                    completedText += "We will email you shortly to confirm that we have received your data.";
                    break;
            }
            this.ftpUploadGroupBox.Controls["FTPUploadLabel"].Text = completedText;
            this.ControlBox = true;
            // The last progress write can leave the bar below 20, as with the 45-byte example, so
            // it is filled here.
            this.FTPUploadProgBar.Value = this.FTPUploadProgBar.Maximum;
            this.m_uploadComplete = true;

            // Write to log for when a job is succesful
            this.WriteLog(true, "");

            this.btnAbort.Text = "Close";
        }

        /// <summary>
        /// Method to close the form
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseWindow(Object sender, EventArgs e)
        {
            this.Close();
        }
       

        /// <summary>
        /// Method to abort FTP uploaded file while still being uploaded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAbort_Click(object sender, EventArgs e)
        {
            // Once the upload has finished or failed, the button only closes the form.
            if (m_uploadComplete)
            {
                this.Close();
            }
            else if (MessageBox.Show("Are you sure you want to abort the FTP Upload?", "FTP Upload Abort", System.Windows.Forms.MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                try
                {
                    //Cancel connection
                    m_aborted = true;
                    // The worker may not have created its request yet; aborting the thread stops it.
                    if (m_uploadRequest != null)
                        m_uploadRequest.Abort();

                    //Abort Thread
                    m_uploadThread.Abort();

                    //Delete uploaded file from FTP
                    String filename = Path.GetFileName(m_filepath);
                    // The partial upload is deleted under the local file's name.
                    DeleteFTPFile(filename);

                    // Write to log for when a job is aborted by the user
                    this.WriteLog(false, " - Aborted by User");

                    this.Close();
                }
                catch (Exception ex)
                {
                    this.FTPUploadException(ex.Message);
                }

            }
        }

        /// <summary>
        /// Delete an uploaded file from the remote FTP
        /// </summary>
        /// <param name="filename">Filename to remove, including extension but not folder</param>
        private void DeleteFTPFile(String filename)
        {
            FtpWebRequest ftpRequest = ConnectToFTPServer(filename,this); //Connect to FTP server
            ftpRequest.Method = WebRequestMethods.Ftp.DeleteFile;
            ftpRequest.GetResponse().Close();
            DisconnectFromFTPServer(ftpRequest,this);
        }

        /// <summary>
        /// Rename the uploaded file by inserting an element before its extension
        /// </summary>
        /// <param name="filename">Filename to rename, including file extension but not folder</param>
        /// <param name="newElement">Element to insert before the file extension</param>
        /// <returns>New filename</returns>
        private string RenameFile(String filename, String newElement)
        {
            // Inserts the element before the last dot-separated part. For example, "data.csv" with
            // "_x" becomes "data_x.csv", and "a.b.csv" becomes "a.b_x.csv". A name with no dot
            // gets the element in front: "data" becomes "_x.data".
            String[] splitStr = filename.Split('.');
            int strLength = splitStr.Length;

            String newFilename = "";
            for (int i = 0; i < strLength; i++)
            {
                if (i == strLength - 1)
                {
                    newFilename = newFilename + newElement + "." + splitStr[i];
                }
                else
                {
                    newFilename = newFilename + splitStr[i] + (i < strLength - 2 ? "." : "");
                }
            }
            return newFilename;
        }
        #endregion

        /// <summary>
        /// Method called to load form.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FTPForm_Load(object sender, EventArgs e)
        {
        }
        
        #region Delegates
        private delegate void AutoCloseDelegate();
        private delegate void CompletedDelegate();
        private delegate void ExceptionDelegate(string errorMessage);
        private delegate void SetProgressDelegate(int value);
        #endregion

        #region Thread Arguments
        /// <summary>
        /// Passed to the thread as an object, so the thread receives a boxed copy.
        /// </summary>
        private struct ThreadArgs
        {
            public string filepath;
            public FTPForm form;
            public bool renameOnUpload;
            public string renameExtension;
        }
        #endregion

    }
}
