// Stand-in for the phone image's GetInfoComDll COM server: SIM, RIL and SYSINFO from Device.ini, OEM public info from the .dat files.
using System;
using System.IO;
using System.Text;
using Microsoft.Phone;

namespace BRARIBEX.DeviceInfo
{
    class CGetInfoClass : IGetInfoInterface
    {
        // RIL_DEVICEINFO_* of the phone's RIL.
        private const UInt32 RIL_DEVICEINFO_MANUFACTURER = 1;
        private const UInt32 RIL_DEVICEINFO_MODEL = 2;
        private const UInt32 RIL_DEVICEINFO_REVISION = 3;
        private const UInt32 RIL_DEVICEINFO_SERIALNUMBER = 4;

        public void Init()
        {
        }

        public void GetDeviceInfo(out SYSINFO sInfo)
        {
            sInfo = new SYSINFO();
            sInfo.wcCPUType = DeviceRoot.Get("CPUType");
            sInfo.wSpeed = fnGetNumber("CPUSpeed");
            sInfo.wRAMSize = fnGetNumber("RAMSize");
            sInfo.wFlashSize = fnGetNumber("FlashSize");
            sInfo.wcROMVersion = fnGetOEMValue(BRARIBEXDeviceInfo.FILE_DEVICE_TARGETING_INFO, BRARIBEXDeviceInfo.ROM_VERSION);
            sInfo.wcOperatorVersion = DeviceRoot.Get("OperatorVersion");
            sInfo.wcLcdType = DeviceRoot.Get("LcdType");
            sInfo.wColor = fnGetNumber("Color");
            sInfo.wcModelID = DeviceRoot.Get("ModelID");
            sInfo.wcIMEI = DeviceRoot.Get("IMEI");
            sInfo.wcRadioVersion = DeviceRoot.Get("RadioVersion");
            sInfo.wcServicePack = DeviceRoot.Get("ServicePack");
            sInfo.wcManufactureName = DeviceRoot.Get("DeviceManufacturer");
            sInfo.wcCID = DeviceRoot.Get("CID");
            sInfo.wcReserve = "";
        }

        // The SIM's IMSI.
        public void GetMccMnc(StringBuilder psIMSI)
        {
            psIMSI.Clear().Append(DeviceRoot.Get("IMSI"));
        }

        public void GetIMEI(StringBuilder strIMEI)
        {
            strIMEI.Clear().Append(DeviceRoot.Get("IMEI"));
        }

        public void GetSubscribNumber(StringBuilder strSubscribNum)
        {
            strSubscribNum.Clear().Append(DeviceRoot.Get("SubscriberNumber"));
        }

        public void GetRilDevInfo(StringBuilder strDevInfo, UInt32 uInfoID)
        {
            strDevInfo.Clear();

            switch (uInfoID)
            {
                case RIL_DEVICEINFO_MANUFACTURER:
                    strDevInfo.Append(DeviceRoot.Get("DeviceManufacturer"));
                    break;
                case RIL_DEVICEINFO_MODEL:
                    strDevInfo.Append(DeviceRoot.Get("ModelID"));
                    break;
                case RIL_DEVICEINFO_REVISION:
                    strDevInfo.Append(DeviceRoot.Get("RadioVersion"));
                    break;
                case RIL_DEVICEINFO_SERIALNUMBER:
                    strDevInfo.Append(DeviceRoot.Get("IMEI"));
                    break;
            }
        }

        // The content of the named OEM public info file under the device root, cut to the buffer (uBufLen characters with the terminator).
        public void GetGetOEMPublicInfo(StringBuilder strData, UInt32 uBufLen, StringBuilder strFile)
        {
            strData.Clear();

            string strPath = DeviceRoot.Map(strFile.ToString());
            if (File.Exists(strPath))
            {
                string strContent = File.ReadAllText(strPath);
                strData.Append(strContent, 0, (int)Math.Min((UInt32)strContent.Length, uBufLen - 1));
            }
        }

        // The total size of the drive that holds the device root.
        public void GetSystemStorageSize(out UInt64 u64Size)
        {
            u64Size = (UInt64)new DriveInfo(DeviceRoot.Path).TotalSize;
        }

        private static UInt32 fnGetNumber(string strKey)
        {
            UInt32 uValue = 0;
            UInt32.TryParse(DeviceRoot.Get(strKey), out uValue);
            return uValue;
        }

        private static string fnGetOEMValue(string strFile, string strKey)
        {
            string strValue = "";
            DeviceRoot.ReadKeyValues(strFile).TryGetValue(strKey, out strValue);
            return strValue ?? "";
        }
    }//end of CGetInfoClass
}//end of namespace BRARIBEX.DeviceInfo
