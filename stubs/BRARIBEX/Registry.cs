// Stand-in for the maker's registry library (BRARIBEX.Shell.Registry): the BRARIBEX device flag, read from Device.ini.
using Microsoft.Phone;

namespace BRARIBEX.Shell.Registry
{
    public class BRARIBEXRegistry
    {
        public enum ACTION_TYPE
        {
            _ACTIONTYPE_READ
        }

        public BRARIBEXRegistry(string strAppName)
        {
        }

        // True when Device.ini says BRARIBEXDevice=1.
        public bool IsBRARIBEXDevice(ACTION_TYPE eAction)
        {
            return DeviceRoot.Get("BRARIBEXDevice") == "1";
        }
    }
}
