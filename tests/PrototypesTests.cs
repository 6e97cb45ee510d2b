using System.IO;
using Xunit;

namespace Tests
{
    public class PrototypesTests
    {
        [Fact]
        public void DownloadWritesFileAndSize()
        {
            string served = Run.TempDir(), dest = Run.TempDir();
            File.WriteAllText(Path.Combine(served, "data.bin"), new string('x', 12345));
            int port = Run.FreePort();
            // Serves the temp folder on a free local port so the download hits a real server.
            using (var server = Run.Python("-m http.server " + port + " --bind 127.0.0.1", port, served))
            {
                // Kills the server even when an assert throws.
                try
                {
                    string target = Path.Combine(dest, "out.bin");
                    int rc = Run.Mono(Run.Exe("Prototypes"), "http://127.0.0.1:" + port + "/data.bin \"" + target + "\"", out string output);
                    Assert.Equal(0, rc);
                    Assert.Equal("", output);
                    Assert.Equal(12345, new FileInfo(target).Length);
                    // The size lands beside the target as out.size, as decimal text.
                    Assert.Equal("12345", File.ReadAllText(Path.Combine(dest, "out.size")));

                    Run.Mono(Run.Exe("Prototypes"), "http://127.0.0.1:" + port + "/missing.bin \"" + target + "\"", out output);
                    Assert.StartsWith("An error has occured - ", output);
                    Assert.Contains("404", output);
                }
                finally { server.Kill(); }
            }
        }

        [Fact]
        public void WrongArgumentCountIsReported()
        {
            int rc = Run.Mono(Run.Exe("Prototypes"), "http://127.0.0.1/only-one", out string output);
            // A wrong argument count still exits with 0; only the message shows it.
            Assert.Equal(0, rc);
            Assert.Equal("An error has occured - You must specify 2 arguments - URL location and File system destination\n", output);
        }
    }
}
