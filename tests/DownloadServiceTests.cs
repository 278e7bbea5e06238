/*
 * Runs DownloadService.DownloadFile against a local HttpListener that answers exactly two
 * requests: /asset.bin with a body, and anything else with 404. It checks that the file is written
 * into a folder that does not exist yet, that the credential is sent as Basic authorization, and
 * that a 404 gives false and leaves no file behind.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using OneApp.IGCCNext.CoreLibrary.CLI.Downloads;
using Xunit;

namespace OneApp.IGCCNext.CoreLibrary.CLI.Tests
{
    public class DownloadServiceTests
    {
        [Fact]
        public async Task DownloadFile_WritesTheFileWithTheCredentialsSent_AndFailsOnNotFound()
        {
            // Binding to port 0 lets the system pick a free port. The probe is stopped so that
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();

            using var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            string authorization = null;
            Task server = Task.Run(async () =>
            {
                // The server serves two requests, one for each DownloadFile call below; a third
                // request would find no server loop.
                for (int i = 0; i < 2; i++)
                {
                    HttpListenerContext context = await listener.GetContextAsync();
                    authorization = context.Request.Headers["Authorization"];
                    if (context.Request.Url.AbsolutePath == "/asset.bin")
                        context.Response.OutputStream.Write(Encoding.UTF8.GetBytes("asset data"));
                    else
                        context.Response.StatusCode = 404;
                    context.Response.Close();
                }
            });

            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // The "new" subfolder does not exist, so the success assertion also shows that
            // DownloadFile creates missing folders.
            string output = Path.Combine(dir, "new", "asset.bin");
            try
            {
                Assert.True(DownloadService.DownloadFile(url + "asset.bin", output, "dXNlcjpwYXNz"));
                Assert.Equal("asset data", File.ReadAllText(output));
                // The header is "Basic " followed by the credential exactly as it was passed.
                Assert.Equal("Basic dXNlcjpwYXNz", authorization);

                Assert.False(DownloadService.DownloadFile(url + "missing.bin", Path.Combine(dir, "missing.bin"), "dXNlcjpwYXNz"));
                Assert.False(File.Exists(Path.Combine(dir, "missing.bin")));
                // WaitAsync throws a TimeoutException if the server loop has not ended within 10
                // seconds.
                await server.WaitAsync(TimeSpan.FromSeconds(10));
            }
            finally
            {
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
            }
        }
    }
}
