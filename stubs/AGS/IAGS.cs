// Stand-in for the AGS library, the outside DLL that talks to the graphics driver: see AGSInstance.
using System;

namespace AGS
{
    interface IAGS : IDisposable
    {
        IntPtr InitializeOfflinePackage(string packagePath);
        IntPtr Detect(bool rescan, out string detectedGames);
        IntPtr ApplySettings(int titleId, int profile);
        IntPtr RestoreSettings(int titleId);
        IntPtr IsProfileActive(int titleId, int profile);
        IntPtr StartGame(int titleId);
        IntPtr RunExternalExecutable(string path, string arguments);
        IntPtr UpdateAllAssets();
        IntPtr EnableGenericIGT(int titleId);
        IntPtr DisableGenericIGT(int titleId);
    }
}
