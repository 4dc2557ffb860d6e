// Stand-in for Microsoft.Phone.InteropServices: the phone's COM servers are managed classes here, so nothing needs registering.
using System;

namespace Microsoft.Phone.InteropServices
{
    public static class ComBridge
    {
        // 0 (S_OK): the stand-in of the COM server is compiled into its caller.
        public static uint RegisterComDll(string strComDllName, Guid clsid)
        {
            return 0;
        }
    }

    public static class Devices
    {
        public static void Initialize()
        {
        }
    }
}
