using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using suppressITFTPApplication;
using Xunit;

namespace Tests
{
    public class FtpUploadTests : IDisposable
    {
        private readonly string m_home = Run.TempDir(), m_source = Run.TempDir();
        private readonly int m_port = Run.FreePort();
        private readonly Process m_server;
        /// <summary>
        /// The log sits beside the executable, not in a temp folder. Tests delete it first so they
        /// read only this run's entry.
        /// </summary>
        private readonly string m_log = Path.Combine(Path.GetDirectoryName(Run.Exe("suppressITFTPApplication")), "suppressitftpapplication.log");

        public FtpUploadTests()
        {
            // The last server argument is 0 here. The abort test starts a second, slow server with
            // 100000 instead.
            m_server = Run.Python("\"" + Run.Data("ftpserver.py") + "\" " + m_port + " \"" + m_home + "\" 0", m_port, m_home);
        }

        public void Dispose()
        {
            m_server.Kill();
        }

        private string Source(string name, int size)
        {
            string path = Path.Combine(m_source, name);
            var bytes = new byte[size];
            // Seeding with the size makes the content repeatable for each size.
            new Random(size).NextBytes(bytes);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        private static T Field<T>(FTPForm form, string name)
        {
            // GetField returns null for an unknown name, so renaming the field makes this cast
            // throw.
            return (T)typeof(FTPForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private static string Label(FTPForm form) => form.Controls.Find("FTPUploadLabel", true)[0].Text;

        // Builds the form as Program does and pumps its messages until the upload thread ends.
        private FTPForm Upload(string file, string password, bool rename, string jobType, bool autoClose = false)
        {
            var form = new FTPForm(file, "ftp://127.0.0.1:" + m_port, "user", password, rename, "_x", false, jobType, autoClose);
            // Read right after construction; the thread may still be null, so the loop below waits
            // on null as well as on IsAlive.
            var thread = Field<Thread>(form, "m_uploadThread");
            var clock = Stopwatch.StartNew();
            while ((thread == null || thread.IsAlive) && clock.Elapsed.TotalSeconds < 30)
            {
                // DoEvents pumps the form's messages so updates posted from the upload thread get
                // through. The loop is capped at 30 s.
                Application.DoEvents();
                Thread.Sleep(1);
            }
            // Handles whatever the thread posted just before it ended.
            Application.DoEvents();
            return form;
        }

        [Fact]
        public void UploadCompletesWithProgress()
        {
            string file = Source("data.csv", 400000);
            using (var form = Upload(file, "secret", false, "bureau"))
            {
                Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(m_home, "data.csv")));
                Assert.Equal("FTP Upload Complete - You can now close this window. \r\n\r\nWe will email you shortly to confirm that we have received your data.", Label(form));
                Assert.Equal(20, ((ProgressBar)form.Controls.Find("FTPUploadProgBar", true)[0]).Value);
                Assert.Equal("Close", Field<Button>(form, "btnAbort").Text);
            }
        }

        [Fact]
        public void RenameAfterUploadAndNoEmailSentenceForSuppressionLogs()
        {
            using (var form = Upload(Source("a.b.csv", 45), "secret", true, "suppressionlog"))
            {
                Assert.Equal("FTP Upload Complete - You can now close this window. \r\n\r\n", Label(form));
            }
            // The suffix goes before the last extension: "a.b.csv" + "_x" gives "a.b_x.csv", and
            // only the renamed file remains.
            Assert.Equal(new[] { "a.b_x.csv" }, Array.ConvertAll(Directory.GetFiles(m_home), Path.GetFileName));
        }

        [Fact]
        public void ErrorsShowTheContactForTheJobType()
        {
            using (var form = Upload(Source("data.csv", 100), "wrong", false, "diag"))
            {
                Assert.StartsWith("An error has occurred - ", Label(form));
                // The wrong password shows the server's 530 reply in the message.
                Assert.Contains("530", Label(form));
                Assert.EndsWith("or email support@vendor.example.", Label(form));
            }
            using (var form = Upload(Source("empty.csv", 0), "secret", false, "bureau"))
            {
                // A zero-byte file is refused before anything is sent.
                Assert.Equal("An error has occurred - The file being uploaded is empty - Please contact Example Systems Ltd. for assistance on +44 (0) 1632 960000 or email bureau@vendor.example.", Label(form));
            }
            Assert.Empty(Directory.GetFiles(m_home));
        }

        private Process Start(string args)
        {
            var psi = new ProcessStartInfo("mono", "\"" + Run.Exe("suppressITFTPApplication") + "\" " + args) { UseShellExecute = false };
            psi.EnvironmentVariables["LANG"] = "C.UTF-8";
            psi.EnvironmentVariables["DISPLAY"] = Run.Display();
            return Process.Start(psi);
        }

        [Fact]
        public void AutoCloseEndsTheRunAndLogsIt()
        {
            File.Delete(m_log);
            string file = Source("auto.csv", 5000);
            // Arguments follow the FTPForm constructor order: file, URL, user, password, rename,
            // suffix, false, job type, auto close.
            using (var p = Start("\"" + file + "\" ftp://127.0.0.1:" + m_port + " user secret true _x false bureau true"))
            {
                Assert.True(p.WaitForExit(30000));
                Assert.Equal(0, p.ExitCode);
            }
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(m_home, "auto_x.csv")));
            Assert.StartsWith("Upload Successful : ", File.ReadAllText(m_log));

            // A log that cannot be written (a folder in its place) does not stop the run.
            File.Delete(m_log);
            // A folder under the log's name makes the log unwritable.
            Directory.CreateDirectory(m_log);
            try
            {
                using (var p = Start("\"" + file + "\" ftp://127.0.0.1:" + m_port + " user secret true _y false bureau true"))
                {
                    Assert.True(p.WaitForExit(30000));
                    Assert.Equal(0, p.ExitCode);
                }
            }
            finally { Directory.Delete(m_log); }
            Assert.True(File.Exists(Path.Combine(m_home, "auto_y.csv")));

            // A failed rename (a folder under the new name) keeps the window open with the error
            // and is logged as a failure.
            Directory.CreateDirectory(Path.Combine(m_home, "auto_z.csv"));
            using (var p = Start("\"" + file + "\" ftp://127.0.0.1:" + m_port + " user secret true _z false bureau true"))
            {
                // Polls up to 30 s for a "Failed" log entry or an early exit.
                for (int i = 0; i < 300 && !(File.Exists(m_log) && File.ReadAllText(m_log).StartsWith("Failed")) && !p.HasExited; i++)
                    Thread.Sleep(100);
                // Despite auto close, the window stays open after the failure until its button is
                // pressed.
                Assert.False(p.WaitForExit(1000));
                Run.Xdotool("search --onlyvisible --name \"FTP Job Upload\" windowfocus key space");
                Assert.True(p.WaitForExit(10000));
                Assert.Equal(0, p.ExitCode);
            }
            Assert.StartsWith("Failed to upload : ", File.ReadAllText(m_log));
        }

        [Fact]
        public void AbortDeletesThePartialFile()
        {
            File.Delete(m_log);
            int port = Run.FreePort();
            string file = Path.Combine(m_source, "big.csv");
            // 40 MB, so the upload is still running on the slow server when it is aborted.
            File.WriteAllBytes(file, new byte[40000000]);
            using (var slow = Run.Python("\"" + Run.Data("ftpserver.py") + "\" " + port + " \"" + m_home + "\" 100000", port, m_home))
            using (var p = Start("\"" + file + "\" ftp://127.0.0.1:" + port + " user secret false _x false bureau false"))
            {
                try
                {
                    // Waits up to 10 s for the partial file to appear on the server before
                    // pressing Abort.
                    for (int i = 0; i < 100 && !File.Exists(Path.Combine(m_home, "big.csv")); i++)
                        Thread.Sleep(100);
                    Thread.Sleep(1000);
                    Run.Xdotool("search --onlyvisible --name \"FTP Job Upload\" windowfocus key space");
                    Thread.Sleep(1000);
                    Run.Xdotool("key Return");
                    Assert.True(p.WaitForExit(20000));
                }
                finally { slow.Kill(); }
            }
            // Aborting removes the partial file from the server.
            Assert.False(File.Exists(Path.Combine(m_home, "big.csv")));
            Assert.StartsWith("Failed to upload - Aborted by User : ", File.ReadAllText(m_log));
        }

        [Fact]
        public void WrongArgumentsShowTheErrorWindow()
        {
            // Two arguments are not enough to start an upload.
            using (var p = Start("only two"))
            {
                Thread.Sleep(3000);
                Assert.False(p.HasExited);
                Run.Xdotool("search --onlyvisible --name \"FTP Job Upload\" windowfocus key space");
                Assert.True(p.WaitForExit(10000));
                Assert.Equal(0, p.ExitCode);
            }
        }
    }
}
