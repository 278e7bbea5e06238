// Stand-in for the AGS library, the outside DLL that talks to the graphics driver.
// It keeps one AGS instance for its own life, so that what one request did is seen by the next.
using System;

namespace AGS
{
    class AGSInstanceManager : IAGSInstanceManager
    {
        private readonly AGSInstance instance_ = new AGSInstance();

        public IAGS GetAgsObject(string callFromApp)
        {
            return instance_;
        }

        public bool IsError(IntPtr code)
        {
            return code < 0;
        }
    }
}
