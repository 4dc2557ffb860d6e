/*
 * Gathers phone identity and configuration values for an app: SIM and radio identifiers, model,
 * CID and ROM details, locale, storage size, and platform extended properties. The constructor
 * must run first. It registers a per-app COM DLL and creates the single IGetInfoInterface object
 * through which most getters query the device. Without that object those getters return "", false
 * or 0. All state is static, so every instance shares one COM object and one set of cached values.
 * Text data comes from named OEM files through fnGetOEMInfo as key=value lines, which
 * fnParseOneLineData scans.
 */
using System;
using System.Text;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Globalization;
using System.Windows;

using Microsoft.Phone.Info;
using Microsoft.Phone.InteropServices;

namespace BRARIBEX.DeviceInfo
{
    /// <summary>
    /// Declaration-order layout lets GetDeviceInfo fill the struct directly across COM. Each string
    /// is an inline fixed-size character array, and its SizeConst, terminator included, caps its
    /// length. Field order, types and sizes must therefore match the native structure exactly.
    /// </summary>
    [StructLayout( LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct SYSINFO
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
        public string wcCPUType;

        public UInt32 wSpeed;

        public UInt32 wRAMSize;

        public UInt32 wFlashSize;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
        public string wcROMVersion;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
        public string wcOperatorVersion;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
        public string wcLcdType;

        public UInt32 wColor;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
        public string wcModelID;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
        public string wcIMEI;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
        public string wcRadioVersion;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
        public string wcServicePack;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
        public string wcManufactureName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
        public string wcCID;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 60)]
        public string wcReserve;
    }//end of struct SYSINFO

    /// <summary>
    /// Imported COM interface reached through IUnknown. Method order here defines the vtable slots
    /// called on the native object, so methods must not be reordered or inserted. The StringBuilder
    /// parameters act as output buffers that the native side writes into up to their capacity.
    /// </summary>
    [ComImport,
    Guid("22892D12-612F-4d58-98BC-C06692AB855A"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IGetInfoInterface
    {
        
        void Init();

        void GetDeviceInfo(out SYSINFO sInfo);

        void GetMccMnc(System.Text.StringBuilder psIMSI);

        void GetIMEI(System.Text.StringBuilder strIMEI);

        void GetSubscribNumber(System.Text.StringBuilder strSubscribNum);

        void GetRilDevInfo(System.Text.StringBuilder strDevInfo, UInt32 uInfoID);

        /// <summary>
        /// fnGetOEMInfo passes the target file name in strFile and the capacity of strData in
        /// uBufLen, then reads the text placed in strData.
        /// </summary>
        void GetGetOEMPublicInfo(System.Text.StringBuilder strData, UInt32 uBufLen, System.Text.StringBuilder strFile);

        void GetSystemStorageSize(out UInt64 u64Size);        
    }//end of IGetInfoInterface

    public class BRARIBEXDeviceInfo
    {
        public const string ComGuid = "BC79ED94-0346-4b71-9D67-A82C02AA742A";
        /// <summary>
        /// Joined with the app name to form the DLL registered under ComGuid: app name MyApp gives
        /// GetInfoComDll_MyApp.dll.
        /// </summary>
        public const string COMASSEMBLY_NAME_PREFIX = "GetInfoComDll";

        /// <summary>
        /// File names handed to fnGetOEMInfo; each file is read as key=value lines.
        /// </summary>
        public const string FILE_DEVICE_TARGETING_INFO = "DeviceTargetingInfo.dat";
        public const string FILE_SOFTWARE_BRARIBEX = "Software_BRARIBEX.dat";
        public const string FILE_SYSTEM_INFO = "SysInfo.dat";

        /// <summary>
        /// Keys searched for by fnParseOneLineData in those files; matching is by substring, not by
        /// exact key.
        /// </summary>
        public const string ROM_VERSION = "ROMVersion";
        public const string MODEL_ID = "ModelID";
        public const string CID = "CID";
        public const string SHIP_BUILD = "Ship Build";
        /// <summary>
        /// Capacity for the StringBuilder output buffers used for IMSI, IMEI and subscriber number.
        /// </summary>
        public const int BUFFER_LENGTH = 260;

        /// <summary>
        /// Set only after registration and interface creation both succeed. A failed constructor
        /// leaves it false, so the next constructor tries again.
        /// </summary>
        static private bool m_sComInit = false;
        /// <summary>
        /// Set only by a GetSysInfo run that completes without an exception.
        /// </summary>
        static private bool m_sInfoInit = false;
        /// <summary>
        /// True only after an IMSI longer than five characters has been read. Until then the Mcc,
        /// Mnc and IMSI getters query again on each call.
        /// </summary>
        static private bool s_bIsRilInit = false;

        /// <summary>
        /// Cached device struct. Until GetSysInfo fills it, its strings are null, which the getters
        /// turn into "".
        /// </summary>
        static SYSINFO m_sInfo;
        /// <summary>
        /// First three and next two characters of the IMSI; "" after a short or empty read, null if
        /// never read.
        /// </summary>
        static private string m_sMcc = null;
        static private string m_sMnc = null;
        /// <summary>
        /// UI culture name captured by the first constructor that gets past the argument checks.
        /// </summary>
        static private string m_sLocal = null;

        static private string s_strAppName = null;

        static private string s_strIMSI = null;
        static private string s_strIMEI = null;
        static private string s_strSubscribNum = null;
        /// <summary>
        /// Zero doubles as "not fetched", so a device reporting 0 is queried on every call.
        /// </summary>
        static private UInt64 s_u64SystemStorageSize = 0;
        /// <summary>
        /// Holds the ROM version only once a non-empty value has been parsed.
        /// </summary>
        static private string s_strRomVer = null;

        /// <summary>
        /// Created once by the first constructor that registers the DLL. While null, every
        /// COM-backed getter skips the query or returns its empty result.
        /// </summary>
        static private IGetInfoInterface m_GetInfoInterface = null;

        public BRARIBEXDeviceInfo(string strAppName)
        {
            // If the logger cannot be built, construction ends here: no COM setup and no locale
            // capture.
            if (!BRARIBEXDebug.Init())
            {
                return;
            }

            // The app name forms the DLL name, so an empty one stops setup before any state is
            // touched.
            if (string.IsNullOrEmpty(strAppName))
            {
                BRARIBEXDebug.LogError("[GetDeviceInfo(string)] The app name is invalid.");
                return;
            }

            BRARIBEXDebug.LogReg("[GetDeviceInfo(string)] construc++");

            if (m_sComInit == false)
            {
                UInt32 lResult = 1; // S_FALSE
                string strDllName = null;

                s_strAppName = strAppName;

                try
                {
                    BRARIBEXDebug.LogReg("[GetDeviceInfo(string)] init COM");

                    Microsoft.Phone.InteropServices.Devices.Initialize();

                    // Appends a suffix so each app registers its own copy of the COM DLL.
                    strDllName = COMASSEMBLY_NAME_PREFIX + "_" + strAppName + ".dll";

                    //assembly name of type IGetInfoInterface implemented                      
                    lResult = ComBridge.RegisterComDll(strDllName, new Guid(ComGuid));

                    // Any nonzero result counts as failure. The exception thrown here is caught
                    // below, which leaves m_sComInit false so a later construction retries
                    // registration.
                    if (lResult != 0)
                    {
                        BRARIBEXDebug.LogError("[GetDeviceInfo(string)] Failed to register GetDeviceInfo COM.");

                        throw new Exception("[GetDeviceInfo(string)] Register COM Dll Fail.");
                    }

                    // Guarded separately so a retry after a later failure does not create a second
                    // object. Init is called once, right after creation and before any getter can
                    // use the interface.
                    if (m_GetInfoInterface == null)
                    {
                        m_GetInfoInterface = (IGetInfoInterface)new CGetInfoClass();

                        if (m_GetInfoInterface != null)
                        {
                            m_GetInfoInterface.Init();
                        }
                    }

                    m_sComInit = true;
                }
                catch (Exception e)
                {
                    // Failures only get logged. Construction still finishes and captures the
                    // locale, and COM-backed getters then see a null interface.
                    BRARIBEXDebug.LogReg("[GetDeviceInfo(string)] COM init Exception occur!: {0}, stack trace: {1}", 
                                    e.Message,
                                    e.StackTrace);
                }
            }

            //For multithreading apps, get this info at constructor call.
            if (m_sLocal == null)
            {
                BRARIBEXDebug.LogReg("[GetDeviceInfo(string)] init local info");

                // Read from the constructing thread's UI culture (for example "en-US"). GetLocal
                // later returns this same value whatever thread calls it.
                CultureInfo cultureCurInfo = Thread.CurrentThread.CurrentUICulture;
                m_sLocal = cultureCurInfo.Name.ToString();
            }

            BRARIBEXDebug.LogReg("[GetDeviceInfo(string)] construc--");
        }//end of BRARIBEXDeviceInfo.BRARIBEXDeviceInfo()

        /// <summary>
        /// Loads system info on first use. If that load fails, the model ID is null or "", and ""
        /// is returned.
        /// </summary>
        public string GetModelID()
        {
            string strModelID = "";

            if (m_sInfoInit == false)
            {
                GetSysInfo();
            }

            if (m_sInfo.wcModelID != null)
            {
                strModelID = m_sInfo.wcModelID;
            }

            BRARIBEXDebug.LogInfo("Model ID is {0}", strModelID);

            return strModelID;
        }//end of BRARIBEXDeviceInfo.GetModelID()

        public string GetSkuID()
        {
            string strSkuID = "";

            if (m_sInfoInit == false)
            {
                GetSysInfo();
            }

            string[] strData;
            // wcROMVersion here is the value GetSysInfo copied from DeviceTargetingInfo.dat, not
            // the one from the COM struct.
            if (m_sInfo.wcROMVersion != null)
            {
                strData = m_sInfo.wcROMVersion.Split('.');
                if (strData.Length >= 4)
                {
                    strSkuID = strData[2];
                }
            }

            BRARIBEXDebug.LogInfo("Sku ID is {0}", strSkuID);

            return strSkuID;
        }//end of BRARIBEXDeviceInfo.GetSkuID()

        /// <summary>
        /// Same load-on-first-use path as GetModelID, reading the CID field of the cached struct.
        /// </summary>
        public string GetCID()
        {
            string strCID = "";

            if (m_sInfoInit == false)
            {
                GetSysInfo();
            }

            if (m_sInfo.wcCID != null)
            {
                strCID = m_sInfo.wcCID;
            }

            BRARIBEXDebug.LogInfo("CID is {0}", strCID);

            return strCID;
        }//end of BRARIBEXDeviceInfo.GetCID()

        /// <summary>
        /// Reads the ROMVersion value from DeviceTargetingInfo.dat. Only a non-empty result is
        /// cached, so an empty one leads to a fresh file read on the next call.
        /// </summary>
        public string GetRomVersion()
        {
            if ( ! string.IsNullOrEmpty( s_strRomVer))
            {
                return s_strRomVer;
            }

            string strRomVer = null;

            string strContent = null;

            try
            {
                strContent = fnGetOEMInfo( FILE_DEVICE_TARGETING_INFO );

                if ( string.IsNullOrEmpty( strContent ) )
                {
                    BRARIBEXDebug.LogError("[GetRomVersion] Failed to get DeviceTargetingInfo content.");

                    // Empty or unreadable file content gives "" without parsing.
                    return "";
                }

                strRomVer = fnParseOneLineData(strContent, ROM_VERSION);

                // A missing key turns into "" for the caller, but the cache stays empty.
                if (string.IsNullOrEmpty(strRomVer))
                {
                    strRomVer = "";
                }
                else
                {
                    s_strRomVer = strRomVer;
                }
            }
            catch ( Exception e )
            {
                BRARIBEXDebug.LogReg("[GetRomVersion] Exception occur!: {0}, stack trace: {1}", 
                                e.Message,
                                e.StackTrace);
            }

            return strRomVer;
        }//end of BRARIBEXDeviceInfo.GetRomVersion()

        /// <summary>
        /// Fills m_sInfo once. It returns false, leaving the flag unset so the next call retries,
        /// when the interface is missing or an exception occurs.
        /// </summary>
        public bool GetSysInfo()
        {
            if (m_sInfoInit == false)
            {
                try
                {
                    BRARIBEXDebug.LogReg("DeviceInfo GetSysInfo++");

                    if (m_GetInfoInterface == null)
                    {
                        BRARIBEXDebug.LogError("[GetSysInfo] The GetInfoInterface instance is null!!");

                        return false;
                    }

                    // The out parameter overwrites the entire cached struct, so the ROM version
                    // must be set after this call, not before.
                    m_GetInfoInterface.GetDeviceInfo(out m_sInfo);

                    // Replaces the COM-supplied ROM version with the value parsed from the file.
                    // If the file lacks the key, wcROMVersion becomes "".
                    m_sInfo.wcROMVersion = GetRomVersion();

                    m_sInfoInit = true;

                    BRARIBEXDebug.LogReg("DeviceInfo GetSysInfo-- success");

                    return true;
                }
                catch ( Exception e )
                {
                    BRARIBEXDebug.LogReg("[GetSysInfo]Exception occur!: {0}, stack trace: {1}", 
                                    e.Message,
                                    e.StackTrace);

                    // After a failure, null strings are turned into "" so the getters and
                    // GetInfoStruct's logging see empty text. Numeric fields keep whatever value
                    // they had.
                    if (m_sInfo.wcCPUType == null)
                    {
                        m_sInfo.wcCPUType = "";
                    }

                    if (m_sInfo.wcROMVersion == null)
                    {
                        m_sInfo.wcROMVersion = "";
                    }

                    if (m_sInfo.wcOperatorVersion == null)
                    {
                        m_sInfo.wcOperatorVersion = "";
                    }

                    if (m_sInfo.wcLcdType == null)
                    {
                        m_sInfo.wcLcdType = "";
                    }

                    if (m_sInfo.wcModelID == null)
                    {
                        m_sInfo.wcModelID = "";
                    }

                    if (m_sInfo.wcIMEI == null)
                    {
                        m_sInfo.wcIMEI = "";
                    }

                    if (m_sInfo.wcRadioVersion == null)
                    {
                        m_sInfo.wcRadioVersion = "";
                    }

                    if (m_sInfo.wcServicePack == null)
                    {
                        m_sInfo.wcServicePack = "";
                    }

                    if (m_sInfo.wcManufactureName == null)
                    {
                        m_sInfo.wcManufactureName = "";
                    }

                    if (m_sInfo.wcCID == null)
                    {
                        m_sInfo.wcCID = "";
                    }

                    if (m_sInfo.wcReserve == null)
                    {
                        m_sInfo.wcReserve = "";
                    }
                }

                BRARIBEXDebug.LogReg("DeviceInfo GetSysInfo-- failed");

                return false;//exception occur
            }//end of if (m_sInfoInit == false)
            else
            {
                BRARIBEXDebug.LogReg("DeviceInfo GetSysInfo: info already init");

                return true;
            }
        }//end of BRARIBEXDeviceInfo.GetSysInfo()

        /// <summary>
        /// Loads system info if needed, logs most fields at Info level, and returns a copy of the
        /// cached struct. Changes the caller makes to that copy do not reach the cache.
        /// </summary>
        public SYSINFO GetInfoStruct()
        {
            if (m_sInfoInit == false)
            {
                GetSysInfo();
            }

            BRARIBEXDebug.LogInfo( "GetInfoStruct wcCPUType= {0}", m_sInfo.wcCPUType );
            BRARIBEXDebug.LogInfo( "GetInfoStruct wSpeed= {0}", m_sInfo.wSpeed );
            BRARIBEXDebug.LogInfo( "GetInfoStruct wRAMSize= {0}", m_sInfo.wRAMSize );
            BRARIBEXDebug.LogInfo( "GetInfoStruct wFlashSize= {0}", m_sInfo.wFlashSize );
            BRARIBEXDebug.LogInfo( "GetInfoStruct wcROMVersion= {0}", m_sInfo.wcROMVersion );
            BRARIBEXDebug.LogInfo( "GetInfoStruct wcOperatorVersion= {0}", m_sInfo.wcOperatorVersion );
            BRARIBEXDebug.LogInfo( "GetInfoStruct wcLcdType= {0}", m_sInfo.wcLcdType );
            BRARIBEXDebug.LogInfo( "GetInfoStruct wColor= {0}", m_sInfo.wColor );
            BRARIBEXDebug.LogInfo( "GetInfoStruct wcModelID= {0}", m_sInfo.wcModelID );
            BRARIBEXDebug.LogInfo( "GetInfoStruct wcRadioVersion= {0}", m_sInfo.wcRadioVersion );
            BRARIBEXDebug.LogInfo( "GetInfoStruct wcServicePack= {0}", m_sInfo.wcServicePack );
            BRARIBEXDebug.LogInfo( "GetInfoStruct wcManufactureName= {0}", m_sInfo.wcManufactureName );
            BRARIBEXDebug.LogInfo( "GetInfoStruct wcCID= {0}", m_sInfo.wcCID );

            return m_sInfo;
        }//end of BRARIBEXDeviceInfo.GetInfoStruct()

        /// <summary>
        /// Reads the IMSI through GetMccMnc and splits it: the MCC is characters 0-2 and the MNC
        /// characters 3-4. For example, "123451234567890" gives MCC "123" and MNC "45". It returns
        /// false only when the interface is missing or the native call throws.
        /// </summary>
        public bool GetRILInfo()
        {
            if ((m_sMcc == null || m_sMnc == null) || s_bIsRilInit == false)
            {
                try
                {
                    BRARIBEXDebug.LogReg("[GetRILInfo] ++");

                    StringBuilder psIMSI = new StringBuilder(BUFFER_LENGTH);

                    if (m_GetInfoInterface == null)
                    {
                        BRARIBEXDebug.LogError("[GetRILInfo] The GetInfoInterface instance is null!!");

                        return false;
                    }

                    m_GetInfoInterface.GetMccMnc( psIMSI );

                    // Needs more than five characters so both Substring calls stay in range.
                    if (psIMSI.Length != 0 && psIMSI.Length > 5)
                    {
                        s_strIMSI = psIMSI.ToString();

                        m_sMcc = psIMSI.ToString().Substring(0, 3);
                        m_sMnc = psIMSI.ToString().Substring(3, 2);

                        s_bIsRilInit = true;
                    }
                    else
                    {
                        // A short or empty IMSI stores "" in all three fields and still returns
                        // true. s_bIsRilInit stays false, so the next getter call queries again.
                        s_strIMSI = "";
                        m_sMcc = "";
                        m_sMnc = "";
                    }                    

                    BRARIBEXDebug.LogReg("[GetRILInfo]-- success");

                    return true;
                }
                catch ( Exception e )
                {
                    BRARIBEXDebug.LogReg("[GetRILInfo] Exception occur!: {0}, stack trace: {1}", 
                                    e.Message,
                                    e.StackTrace);
                }

                BRARIBEXDebug.LogReg("[GetRILInfo]-- failed");

                return false; //exception occur
            }//end of if ((m_sMcc == null || m_sMnc == null) || s_bIsRilInit == false)
            else
            {
                BRARIBEXDebug.LogReg("[GetRILInfo] already init");

                return true;
            }
        }//end of BRARIBEXDeviceInfo.GetRILInfo()

        public string GetMcc()
        {
            // Queries the radio only while no full IMSI has been read. A failed query still falls
            // through to return whatever is cached, or "".
            if (s_bIsRilInit == false)
            {
                // try to init from RIL
                bool bResult = GetRILInfo();

                if (bResult == false)
                {
                    BRARIBEXDebug.LogError("Failed to get RIL info.");
                }
            }

            if (m_sMcc != null)
            {
                BRARIBEXDebug.LogInfo("DeviceInfo m_sMcc= {0}", m_sMcc);

                return m_sMcc;
            }

            return "";
        }//end of BRARIBEXDeviceInfo.GetMcc()

        public string GetMnc()
        {
            // Same retry rule as GetMcc; both values come from one GetRILInfo call.
            if (s_bIsRilInit == false)
            {
                // try to init from RIL
                bool bResult = GetRILInfo();

                if (bResult == false)
                {
                    BRARIBEXDebug.LogError("Failed to get RIL info.");
                }
            }

            if (m_sMnc != null)
            {
                BRARIBEXDebug.LogInfo("DeviceInfo m_sMnc= {0}", m_sMnc);

                return m_sMnc;
            }

            return "";
        }//end of BRARIBEXDeviceInfo.GetMnc()

        public string GetIMSI()
        {
            // Returns the full IMSI text stored by GetRILInfo, or "" if none was read.
            if (s_bIsRilInit == false)
            {
                // try to init from RIL
                bool bResult = GetRILInfo();

                if (bResult == false)
                {
                    BRARIBEXDebug.LogError("Failed to get RIL info.");
                }
            }

            if (s_strIMSI != null)
            {
                BRARIBEXDebug.LogInfo("DeviceInfo s_strIMSI= {0}", s_strIMSI);

                return s_strIMSI;
            }

            return "";
        }//end of BRARIBEXDeviceInfo.GetIMSI()

        /// <summary>
        /// Queries COM on each call until a non-empty IMEI is cached. An exception clears the
        /// cache, and a missing interface gives "".
        /// </summary>
        public string GetIMEI()
        {
            if (string.IsNullOrEmpty(s_strIMEI))
            {
                if (m_GetInfoInterface != null)
                {
                    try
                    {
                        StringBuilder strIMEI = new StringBuilder(BUFFER_LENGTH);

                        m_GetInfoInterface.GetIMEI(strIMEI);

                        if ( strIMEI.Length>0 )
                        {
                            s_strIMEI = strIMEI.ToString();
                        }
                    }
                    catch(Exception e)
                    {
                        BRARIBEXDebug.LogReg("[GetIMEI] Exception occur!: {0}, stack trace: {1}", 
                                        e.Message,
                                        e.StackTrace);

                        s_strIMEI = null;
                    }
                }
            }

            if (s_strIMEI != null)
            {
                BRARIBEXDebug.LogInfo("DeviceInfo s_strIMEI= {0}", s_strIMEI);

                return s_strIMEI;
            }
            
            return "";
        }//end of BRARIBEXDeviceInfo.GetIMEI()

        /// <summary>
        /// Same caching rule as GetIMEI: retried on each call until the native side returns
        /// non-empty text.
        /// </summary>
        public string GetSubscribNumer()
        {
            if (string.IsNullOrEmpty(s_strSubscribNum))
            {
                if (m_GetInfoInterface != null)
                {
                    try
                    {
                        StringBuilder strSubscribNum = new StringBuilder(BUFFER_LENGTH);

                        m_GetInfoInterface.GetSubscribNumber(strSubscribNum);

                        if (strSubscribNum.Length > 0)
                        {
                            s_strSubscribNum = strSubscribNum.ToString();
                        }
                    }
                    catch(Exception e)
                    {
                        BRARIBEXDebug.LogReg("[GetSubscribNumer] Exception occur!: {0}, stack trace: {1}", 
                                        e.Message,
                                        e.StackTrace);

                        s_strSubscribNum = null;
                    }
                }
            }

            if (s_strSubscribNum != null)
            {
                BRARIBEXDebug.LogInfo("DeviceInfo s_strSubscribNum= {0}", s_strSubscribNum);

                return s_strSubscribNum;
            }
            
            return "";
        }//end of BRARIBEXDeviceInfo.GetSubscribNumer()

        /// <summary>
        /// Returns "" when no constructor has got past its argument checks.
        /// </summary>
        public string GetLocal()
        {
            if (m_sLocal != null)
            {
                BRARIBEXDebug.LogInfo("DeviceInfo m_sLocal= {0}", m_sLocal);

                return m_sLocal;
            }

            return "";
        }//end of BRARIBEXDeviceInfo.GetLocal()

        public string GetDeviceManufacturer()
        {
            object objValue = null;
            // Looks up the platform's extended device properties. An absent key gives "".
            if (DeviceExtendedProperties.TryGetValue("DeviceManufacturer", out objValue) == true)
            {
                return objValue.ToString();
            }

            return "";
        }//end of BRARIBEXDeviceInfo.GetDeviceManufacturer()

        public string GetDeviceName()
        {
            object objValue = null;
            if (DeviceExtendedProperties.TryGetValue("DeviceName", out objValue) == true)
            {
                return objValue.ToString();
            }

            return "";
        }//end of BRARIBEXDeviceInfo.GetDeviceName()

        public string GetDeviceUniqueID()
        {
            object objValue = null;
            // Converts the ID bytes to uppercase hex, two digits per byte: for example, bytes 0x0A
            // and 0xFF become "0AFF".
            if (DeviceExtendedProperties.TryGetValue("DeviceUniqueId", out objValue) == true)
            {
                StringBuilder strID = new StringBuilder();
                byte[] bIds = (byte[])objValue;

                for (int i = 0; i < bIds.Length; ++i)
                {
                    strID.Append(bIds[i].ToString("X2"));
                }

                return strID.ToString();
            }

            return "";
        }//end of BRARIBEXDeviceInfo.GetDeviceUniqueID()

        public string GetDeviceFirmwareVer()
        {
            object objValue = null;
            if (DeviceExtendedProperties.TryGetValue("DeviceFirmwareVersion", out objValue) == true)
            {
                return objValue.ToString();
            }

            return "";
        }//end of BRARIBEXDeviceInfo.GetDeviceFirmwareVer()

        public string GetDeviceHardwareVer()
        {
            object objValue = null;
            if (DeviceExtendedProperties.TryGetValue("DeviceHardwareVersion", out objValue) == true)
            {
                return objValue.ToString();
            }

            return "";
        }//end of BRARIBEXDeviceInfo.GetDeviceHardwareVer()

        public string GetOSVer()
        {
            string strOSVer = null;

            // Formats as dotted major.minor.build.revision numbers taken from the running OS.
            strOSVer = System.Environment.OSVersion.Version.ToString();

            if (string.IsNullOrEmpty(strOSVer) == false)
            {
                return strOSVer;
            }

            return "";
        }//end of BRARIBEXDeviceInfo.GetOSVer()

        /// <summary>
        /// Reads the "Ship Build" value from Software_BRARIBEX.dat. Exactly "0" means false and any
        /// other non-empty value means true; the value is compared untrimmed. A missing file,
        /// missing key or exception gives false. Nothing is cached.
        /// </summary>
        public bool GetIsShipBuild()
        {
            string strSoftwareInfo = null;
            string strShipBuild = null;
            bool bIsShipBuild = false;

            try
            {
                strSoftwareInfo = fnGetOEMInfo( FILE_SOFTWARE_BRARIBEX );

                if ( string.IsNullOrEmpty(strSoftwareInfo) )
                {
                    BRARIBEXDebug.LogError("[GetIsShipBuild] Failed to get SysInfo content.");

                    return false;
                }

                strShipBuild = fnParseOneLineData(strSoftwareInfo, SHIP_BUILD);

                if (string.IsNullOrEmpty(strShipBuild))
                {
                    return false;
                }

                if (string.Compare(strShipBuild, "0") == 0)
                {
                    bIsShipBuild = false;
                }
                else
                {
                    bIsShipBuild = true;
                }
            }
            catch (Exception e)
            {
                BRARIBEXDebug.LogReg("[GetIsShipBuild] Exception occur!: {0}, stack trace: {1}", 
                                e.Message,
                                e.StackTrace);
            }
            
            return bIsShipBuild;
        }//end of BRARIBEXDeviceInfo.GetIsShipBuild()

        /// <summary>
        /// Returns the cached size if non-zero. Otherwise it asks COM and caches only a positive
        /// answer, so 0 comes back whenever the size is unavailable.
        /// </summary>
        public UInt64 GetSystemStorageSize()
        {
            if (s_u64SystemStorageSize > 0)
            {
                return s_u64SystemStorageSize;
            }

            if (m_GetInfoInterface != null)
            {
                try
                {
                    UInt64 u64Size = 0;

                    m_GetInfoInterface.GetSystemStorageSize(out u64Size);

                    if (u64Size > 0)
                    {
                        s_u64SystemStorageSize = u64Size;
                    }
                }
                catch(Exception e)
                {
                    BRARIBEXDebug.LogReg("[GetSystemStorageSize] Exception occur!: {0}, stack trace: {1}", 
                                    e.Message,
                                    e.StackTrace);
                }
            }

            return s_u64SystemStorageSize;
        }//end of BRARIBEXDeviceInfo.GetSystemStorageSize()

        /// <summary>
        /// Returns null for an empty file name, a missing interface or an exception. Otherwise it
        /// returns the text the native side placed in the buffer, which may be "".
        /// </summary>
        private string fnGetOEMInfo( string strFile )
        {
            string strOEMInfo = null;

            if ( string.IsNullOrEmpty( strFile ) )
            {
                BRARIBEXDebug.LogError( "[GetOEMInfo] The parameter is invalid." );
                return strOEMInfo;
            }

            if (m_GetInfoInterface != null)
            {
                // The same value sets the buffer capacity and is passed as uBufLen, so the native
                // side knows how much it may write.
                const UInt32 BUF_SIZE = 2600;

                StringBuilder strData   = new StringBuilder( (int)BUF_SIZE );
                StringBuilder strBuffer = new StringBuilder( strFile );

                try
                {
                    m_GetInfoInterface.GetGetOEMPublicInfo( strData, BUF_SIZE, strBuffer );

                    strOEMInfo = strData.ToString();
                }
                catch(Exception e)
                {
                    BRARIBEXDebug.LogReg("[GetOEMInfo] Exception occur!: {0}, stack trace: {1}", 
                                    e.Message,
                                    e.StackTrace);
                }
            }

            return strOEMInfo;
        }//end of BRARIBEXDeviceInfo.fnGetOEMInfo()

        /// <summary>
        /// Splits on CR and LF separately, so a CRLF pair leaves an empty entry, which is skipped.
        /// The first line that contains the keyword (case-sensitive, anywhere in the line) and has
        /// '=' after its first character supplies the value. That value is everything after the
        /// first '=', untrimmed: "ModelID=ABC" gives "ABC". Returns null when no line qualifies.
        /// </summary>
        private string fnParseOneLineData(string strSrc, string strKeyWord)
        {
            if (string.IsNullOrEmpty(strSrc) || string.IsNullOrEmpty(strKeyWord))
            {
                BRARIBEXDebug.LogError("[fnParseOneLineData] The parameter is invalid.");

                return null;
            }

            string strValue = null;

            string[] strLines = strSrc.Split( new char[]{'\x0d', '\x0a'} );

            foreach ( string line in strLines )
            {
                if ( string.IsNullOrEmpty( line) )
                    continue;

                if ( line.Contains( strKeyWord ) )
                {
                    Int32 nIdx = 0;

                    nIdx = line.IndexOf('=');

                    // A matching line with no '=' or with '=' at position 0 is skipped, and the
                    // scan moves on to later lines.
                    if (nIdx > 0)
                    {
                        strValue = line.Substring( nIdx + 1 );
                        break;
                    }
                }
            }//end of foreach ( var line in strLines )
            
            return strValue;
        }//end of BRARIBEXDeviceInfo.fnParseOneLineData()

        /// <summary>
        /// Uses the model ID already in the cached struct if set. Otherwise it parses ModelID from
        /// SysInfo.dat, returning "" for empty file content and null when the key is absent.
        /// </summary>
        private string fnGetModelID()
        {
            if (!string.IsNullOrEmpty(m_sInfo.wcModelID))
            {
                return m_sInfo.wcModelID;
            }
            
            string modelID = null;

            string strContent = null;

            try
            {
                strContent = fnGetOEMInfo( FILE_SYSTEM_INFO );
            
                if ( string.IsNullOrEmpty( strContent ) )
                {
                    BRARIBEXDebug.LogError("[fnGetModelID] Failed to get SysInfo content.");

                    return "";
                }

                modelID = fnParseOneLineData(strContent, MODEL_ID);
            }
            catch ( Exception e )
            {
                BRARIBEXDebug.LogReg("[fnGetModelID] Exception occur!: {0}, stack trace: {1}", 
                                e.Message,
                                e.StackTrace);
            }
            
            return modelID;
        }//end of BRARIBEXDeviceInfo.fnGetModelID()

        /// <summary>
        /// Same fallback as fnGetModelID, for the CID key. Because matching is by substring, any
        /// earlier line whose text contains "CID" is taken first.
        /// </summary>
        private string fnGetCID()
        {
            if (!string.IsNullOrEmpty(m_sInfo.wcCID))
            {
                return m_sInfo.wcCID;
            }

            string strCID = null;

            string strContent = null;

            try
            {
                strContent = fnGetOEMInfo( FILE_SYSTEM_INFO );
            
                if ( string.IsNullOrEmpty( strContent ) )
                {
                    BRARIBEXDebug.LogError("[fnGetCID] Failed to get SysInfo content.");

                    return "";
                }

                strCID = fnParseOneLineData(strContent, CID);
            }
            catch ( Exception e )
            {
                BRARIBEXDebug.LogReg("[fnGetCID] Exception occur!: {0}, stack trace: {1}", 
                                e.Message,
                                e.StackTrace);
            }
            
            return strCID;
        }//end of BRARIBEXDeviceInfo.fnGetCID()
    }//end of BRARIBEXDeviceInfo
}//end of namespace BRARIBEX.DeviceInfo
