// The caller's part, as the client's front end plays it: one JSON request a line on standard input,
// Invoke's answer on a line of standard output; or `download URL OUTPUT CREDENTIALS`.
using System;
using System.Diagnostics;
using OneApp.IGCCNext.CoreLibrary.CLI.AutoGameScan;
using OneApp.IGCCNext.CoreLibrary.CLI.Downloads;

if (args.Length == 4 && args[0] == "download")
{
    Console.WriteLine(DownloadService.DownloadFile(args[1], args[2], args[3]));
    return 0;
}
if (args.Length != 0)
{
    Console.Error.WriteLine("usage: Bridge [download URL OUTPUT CREDENTIALS]");
    return 1;
}

Trace.Listeners.Add(new ConsoleTraceListener(true));
var service = new AGS3Service();
string line;
while ((line = Console.ReadLine()) != null)
    Console.WriteLine(service.Invoke(line));
return 0;
