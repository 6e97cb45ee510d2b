/*
 * Takes a URL and a destination path from the command line and runs one Download with them.
 */
using System;

namespace Prototypes
{
    public class DownloadLauncher
    {
        private static void Main(string[] args)
        {
            try
            {
                if (args.Length != 2)
                {
                    // Thrown so the catch below prints this usage text the same way as any
                    // download failure.
                    throw new Exception("You must specify 2 arguments - URL location and File system destination");
                }

                var download = new Download(args[0], args[1]);

                download.StartDownload();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"An error has occured - {ex.Message}");
            }
        }
    }
}
