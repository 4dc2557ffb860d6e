// Stand-in for Microsoft.Phone.Info.DeviceExtendedProperties: the phone's properties, read from Device.ini.
using System;

namespace Microsoft.Phone.Info
{
    public static class DeviceExtendedProperties
    {
        // DeviceManufacturer, DeviceName, DeviceFirmwareVersion, DeviceHardwareVersion as strings; DeviceUniqueId as byte[].
        public static bool TryGetValue(string strPropertyName, out object objValue)
        {
            objValue = null;

            string strValue = DeviceRoot.Get(strPropertyName);
            if (string.IsNullOrEmpty(strValue))
            {
                return false;
            }

            if (strPropertyName == "DeviceUniqueId")
            {
                objValue = Convert.FromHexString(strValue);
            }
            else
            {
                objValue = strValue;
            }

            return true;
        }
    }
}
