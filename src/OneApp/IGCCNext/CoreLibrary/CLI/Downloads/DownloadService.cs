/*
 * Downloads a URL with HTTP GET and a Basic Authorization header into a file, returning true only
 * when the server answers 200 OK and the body has been copied to outputPath.
 */
using System;
using System.IO;
using System.Net;

namespace OneApp.IGCCNext.CoreLibrary.CLI.Downloads
{
    class DownloadService
    {
        public static bool DownloadFile(string urlPath, string outputPath, string networkCredentials)
        {
            HttpWebResponse response = null;
            try
            {
                // Check that urlPath is valid and then set response to the HttpResponse of the item to download.
                if (WebRequest.Create(new Uri(urlPath)) is HttpWebRequest request)
                {
                    request.PreAuthenticate = true;
                    // The header value is the networkCredentials string after
                    // StringCipher.Decrypt, placed after "Basic ".
                    request.Headers.Add("Authorization", "Basic " + StringCipher.Decrypt(networkCredentials));
                    request.Method = "GET";
                    request.Proxy = WebRequest.GetSystemWebProxy();
                    // Blocks on the asynchronous call; failures such as an invalid URI or an error
                    // status arrive as exceptions and return false.
                    response = request.GetResponseAsync().Result as HttpWebResponse;
                }
            }
            catch (Exception)
            {
                return false;
            }

            if (response != null && response.StatusCode == HttpStatusCode.OK)
            {
                // Creates the parent directory if needed; an existing file at outputPath is
                // overwritten by File.Create.
                new FileInfo(outputPath).Directory.Create();

                using (var fileStream = File.Create(outputPath))
                using (var networkStream = response.GetResponseStream())
                    networkStream?.CopyTo(fileStream);

                return true;
            }
            response?.Dispose();
            return false;
        }
    }
}
