using System;
using System.Windows.Forms;

namespace suppressITFTPApplication
{
    static class Program
    {
        /// <summary>
        /// The arguments are the upload constructor's, in its order: file path, server address,
        /// user name, password, rename after upload, rename element, enable SSL, job type and
        /// auto-close. Wrong arguments show the error-only window.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            FTPForm ftpForm;
            try
            {
                if (args.Length != 9)
                    throw new ArgumentException("Usage: suppressITFTPApplication filepath server username password renameUploadedFile renameExtension enableSSLUpload jobType autoClose");

                ftpForm = new FTPForm(args[0], args[1], args[2], args[3], Convert.ToBoolean(args[4]), args[5], Convert.ToBoolean(args[6]), args[7], Convert.ToBoolean(args[8]));
            }
            catch (Exception ex)
            {
                ftpForm = new FTPForm(ex.Message);
            }
            Application.Run(ftpForm);
        }
    }
}
