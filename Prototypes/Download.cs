using System;
using System.IO;
using System.Linq;
using System.Net;

namespace Prototypes
{
    public class Download
    {
        /// <summary>
        /// The location of the download file
        /// </summary>
        private string m_location;

        /// <summary>
        /// The location of where to save the file
        /// </summary>
        private string m_destination;

        /// <summary>
        /// The web client to download the file
        /// </summary>
        private WebClient m_webClient;

        /// <summary>
        /// Constructor
        /// <param name="location">The location of the download file</param>
        /// <param name="destination">The location of where to save the file</param>
        /// </summary>
        public Download(String location, String destination)
        {
            // Nothing is validated here; bad values surface when StartDownload runs.
            m_location = location;
            m_destination = destination;
            m_webClient = new WebClient();
        }

        /// <summary>
        /// Start the download process
        /// </summary>
        public void StartDownload()
        {
            // Extract the directory name of the file to save the file size to later
            var directory = Path.GetDirectoryName(m_destination);

            // Extract the name of the file so we can know what the file size will be from when we want to compare
            var fileName = $"{Path.GetFileNameWithoutExtension(m_destination)}.size";

            // Save the reference to the file size
            var downloadSize = GetDownloadSize();

            // The size file is written before the download starts, so it exists even when the
            // download later fails.
            using (var fileStream = File.Open(Path.Combine(directory, fileName), FileMode.Create))
            {
                using (var writer = new StreamWriter(fileStream))
                {
                    // ContentLength is -1 when the server sends no length, and that value is
                    // written as is.
                    writer.Write(downloadSize);
                }
            }

            // Download the file
            m_webClient.DownloadFile(m_location, m_destination);
        }

        /// <summary>
        /// Retrieve the file size
        /// </summary>
        private long GetDownloadSize()
        {
            // Web download of file
            var webRequest = (HttpWebRequest)WebRequest.Create(m_location);
            // The request uses the default GET method; the response is closed once its length is read.
            using (var response = (HttpWebResponse)webRequest.GetResponse())
            {
                // Only the header value is read; the response body is not downloaded here.
                return response.ContentLength;
            }
        }
    }
}
