// Stand-in for the AGS library, the outside DLL that talks to the graphics driver: see AGSInstanceManager.
using System;

namespace AGS
{
    interface IAGSInstanceManager
    {
        IAGS GetAgsObject(string callFromApp);
        bool IsError(IntPtr code);
    }
}
