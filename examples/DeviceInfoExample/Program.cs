// Example of the device-info library: every public call of BRARIBEXDeviceInfo and its answer, for a device root.
// Usage: dotnet run --project examples/DeviceInfoExample -- [DEVICE-ROOT]
using System;
using BRARIBEX.DeviceInfo;

namespace DeviceInfoExample
{
    class Program
    {
        static void Main(string[] args)
        {
            // Only the first argument is read; with none, DeviceRoot.Path keeps its current value,
            // and that value is what gets printed.
            if (args.Length > 0)
            {
                // Set before the info object is made and before any query below, so every call
                // runs with this root in place.
                Microsoft.Phone.DeviceRoot.Path = args[0];
            }
            Console.WriteLine("DeviceRoot: {0}", Microsoft.Phone.DeviceRoot.Path);

            BRARIBEXDeviceInfo info = new BRARIBEXDeviceInfo("ConnectionSetup");

            // {0} formats the result with its ToString, and a null result prints as an empty value
            // rather than failing; the same holds for each line below.
            Console.WriteLine("GetSysInfo: {0}", info.GetSysInfo());
            SYSINFO sInfo = info.GetInfoStruct();
            // Fourteen fields, each placeholder number matching the argument at the same position,
            // {0} for wcCPUType through {13} for wcCID; a field added here needs both a new
            // placeholder and a new argument.
            Console.WriteLine("GetInfoStruct: CPUType={0}, Speed={1}, RAMSize={2}, FlashSize={3}, ROMVersion={4}, OperatorVersion={5}, LcdType={6}, Color={7}, ModelID={8}, IMEI={9}, RadioVersion={10}, ServicePack={11}, ManufactureName={12}, CID={13}",
                sInfo.wcCPUType, sInfo.wSpeed, sInfo.wRAMSize, sInfo.wFlashSize, sInfo.wcROMVersion, sInfo.wcOperatorVersion, sInfo.wcLcdType,
                sInfo.wColor, sInfo.wcModelID, sInfo.wcIMEI, sInfo.wcRadioVersion, sInfo.wcServicePack, sInfo.wcManufactureName, sInfo.wcCID);
            // The remaining calls each run once, in this order, and none reuses the struct above,
            // so each printed value comes from its own call.
            Console.WriteLine("GetModelID: {0}", info.GetModelID());
            Console.WriteLine("GetSkuID: {0}", info.GetSkuID());
            Console.WriteLine("GetCID: {0}", info.GetCID());
            Console.WriteLine("GetRomVersion: {0}", info.GetRomVersion());
            Console.WriteLine("GetRILInfo: {0}", info.GetRILInfo());
            Console.WriteLine("GetIMSI: {0}", info.GetIMSI());
            Console.WriteLine("GetMcc: {0}", info.GetMcc());
            Console.WriteLine("GetMnc: {0}", info.GetMnc());
            Console.WriteLine("GetIMEI: {0}", info.GetIMEI());
            Console.WriteLine("GetSubscribNumer: {0}", info.GetSubscribNumer());
            Console.WriteLine("GetLocal: {0}", info.GetLocal());
            Console.WriteLine("GetDeviceManufacturer: {0}", info.GetDeviceManufacturer());
            Console.WriteLine("GetDeviceName: {0}", info.GetDeviceName());
            Console.WriteLine("GetDeviceUniqueID: {0}", info.GetDeviceUniqueID());
            Console.WriteLine("GetDeviceFirmwareVer: {0}", info.GetDeviceFirmwareVer());
            Console.WriteLine("GetDeviceHardwareVer: {0}", info.GetDeviceHardwareVer());
            Console.WriteLine("GetOSVer: {0}", info.GetOSVer());
            Console.WriteLine("GetIsShipBuild: {0}", info.GetIsShipBuild());
            Console.WriteLine("GetSystemStorageSize: {0}", info.GetSystemStorageSize());
        }
    }
}
