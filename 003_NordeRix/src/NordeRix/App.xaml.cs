using System;
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using System.Collections.Generic;
using NordeRix.Lang;
using BRARIBEX.Shell.Registry;
using BRARIBEX.DeviceInfo;
using Microsoft.Phone.InteropServices;
using System.Xml.Linq;
using System.Linq;

#if DEBUG
using Microsoft.Xna.Framework;
#endif

namespace NordeRix
{	
    public enum eAPPLYAPNSETTING
    {
        NONE = 0,
        NONE_APNSETTING = NONE,
        SETUPNOW,
        APPLYLATER,
        ORIGINIAL_APNSETTING,
        NEW_APNSETTING
    };
    

    public partial class App : Application
    {
        public const string USER_INPUT_DATA = "UserInputData";
        public const string POPRESTARTWARNINGMSG = "PopRestartWarningMsg";


        public const string APN_REPLACE = "%%apn%%";
        public const string USERNAME_REPLACE = "%%user%%";
        public const string PASSWORD_REPLACE = "%%password%%";
        public const string PROXYADDRESS_REPLACE = "%%proxy%%";
        public const string PROXYPORT_REPLACE = "%%port%%";
        public const string APN = "APN";
        public const string USERNAME = "Username";
        public const string PASSWORD = "Password";
        public const string PROXYADDRESS = "Proxyaddress";
        public const string PROXYPORT = "Proxyport";
        public const string CHECKAPNSETTINGOK = "checkAPNSettingKeyOk";
        public const string ELEMENT_NAME_PARM = "parm";
        public const string ELEMENT_NAME_CHARACTERISTIC = "characteristic";
        public const string ELEMENT_ATTRNAME_VALUE = "value";
        public const string ELEMENT_ATTRNAME_TYPE = "type";

        public const string ELEMENT_ATTR_NAPAUTHINFO = "NAPAUTHINFO";
        public const string ELEMENT_ATTR_PAP = "PAP";

        public static CCountryItemCollection g_CountryItemCollection = null;
        public static string selectedCountry = string.Empty;

        public static COperatorItemCollection g_OperatorItemCollection = null;
        public static string selectedOperator = string.Empty;
        public static int selectedindex = -1;
        public static string operatorType = string.Empty;
        public static string IMSI = string.Empty;
        public static string MCCMNC = string.Empty;
        public static string firstpageselectedOperator = string.Empty;
        public static PageOrientation prePageOriented = PageOrientation.None;
        



        public static BRARIBEXDeviceInfo GetInfo = null;
        public static bool bRestartFlag = false;
        public static eAPPLYAPNSETTING eApplyAPNSetting = eAPPLYAPNSETTING.NONE;

        /// <summary>
        /// Provides easy access to the root frame of the Phone Application.
        /// </summary>
        /// <returns>The root frame of the Phone Application.</returns>
        /// 
        public PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
            BRARIBEXDebug.LogReg("[App]+");

            // Global handler for uncaught exceptions. 
            UnhandledException += Application_UnhandledException;

            // Standard Silverlight initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();

            BRARIBEXDebug.LogReg("[App]-");
        }

        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            BRARIBEXDebug.LogReg("[Application_Launching]+");			
            try
            {
				BRARIBEXRegistry reg = new BRARIBEXRegistry("ConnectionSetup");
				if (reg != null)
				{
					reg.IsBRARIBEXDevice(BRARIBEXRegistry.ACTION_TYPE._ACTIONTYPE_READ);
				}					
                if (MCCMNC == string.Empty)
                {
                    MCCMNC = StorageManager.ReadFromSettings(StorageManager.eSettingType.MCCMNC);
                }
				//Get MCC MNC IMEI ICCID RADIO name from RIL
				GetInfo = new BRARIBEXDeviceInfo("ConnectionSetup");
				if (GetInfo != null)
				{
                    GetInfo.GetRILInfo();
				}	

                SetPopRestartWarningMsgFlag(false);	//每次reboot手機會自動執行，set為false
            }
            catch (Exception exc)
            {					
                BRARIBEXDebug.LogReg("exc.Msg {0} ", exc.Message);
            }

            BRARIBEXDebug.LogReg("[Application_Launching]-");
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            // Ensure that application state is restored appropriately
            BRARIBEXDebug.LogReg("[Application_Activated]+");
            try
            {
                //these object need to re-loading, for case "the user select, then switch out this app, then switch in", will case data lose in Application_Closing()

                BRARIBEX.Shell.Registry.BRARIBEXRegistry reg = new BRARIBEX.Shell.Registry.BRARIBEXRegistry("ConnectionSetup");
                if (reg != null)
                {
                    reg.IsBRARIBEXDevice(BRARIBEXRegistry.ACTION_TYPE._ACTIONTYPE_READ);
                }
				// Always get data for case RIL=true switch Sim card without restart phone
                GetInfo = new BRARIBEX.DeviceInfo.BRARIBEXDeviceInfo("ConnectionSetup");
                if (GetInfo != null)
                {
                    GetInfo.GetRILInfo();
                }
                if (selectedCountry == string.Empty)
                {
                    selectedCountry = StorageManager.ReadFromSettings(StorageManager.eSettingType.COUNTRY);
                }
                if (selectedOperator == string.Empty)
                {
                    selectedOperator = StorageManager.ReadFromSettings(StorageManager.eSettingType.OPERATOR);
                }
                if (operatorType == string.Empty)
                {
                    operatorType = StorageManager.ReadFromSettings(StorageManager.eSettingType.OPERATORTYPE);
                }
                if (IMSI == string.Empty)
                {
                    IMSI = StorageManager.ReadFromSettings(StorageManager.eSettingType.IMSI);
                }
                if (firstpageselectedOperator == string.Empty)
                {
                    firstpageselectedOperator = StorageManager.ReadFromSettings(StorageManager.eSettingType.FIRSTPAGESELECTEDOPERATOR);
                }
            }
            catch (Exception exc)
            {				
                BRARIBEXDebug.LogReg("exc.Msg {0} ", exc.Message);
            }            
            BRARIBEXDebug.LogReg("[Application_Activated]-");
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            // Ensure that required application state is persisted here.
            BRARIBEXDebug.LogReg("[Application_Deactivated]+");
            try
            {
                //write user option data to file
                StorageManager.WriteToSettings(StorageManager.eSettingType.COUNTRY, selectedCountry);
                StorageManager.WriteToSettings(StorageManager.eSettingType.OPERATOR, selectedOperator);
                StorageManager.WriteToSettings(StorageManager.eSettingType.OPERATORTYPE, operatorType);
                StorageManager.WriteToSettings(StorageManager.eSettingType.IMSI, IMSI);
                StorageManager.WriteToSettings(StorageManager.eSettingType.FIRSTPAGESELECTEDOPERATOR, firstpageselectedOperator);
            }
            catch (Exception exc)
            {
                BRARIBEXDebug.LogReg("Msg: {0}", exc.Message);
                BRARIBEXDebug.LogReg("Exception: {0}", exc.ToString());
            }
            BRARIBEXDebug.LogReg("[Application_Deactivated]-");
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            BRARIBEXDebug.LogReg("[Application_Closing]+");
            try
            {
                StorageManager.ClearStorage();
                //save data before not saving storage mgv, not storaging, will encounter firstpageselectedOperator=string.empty cause show "null" in SetupInfoPage, so we need save it in StorageMgv before ClearStorage()
                StorageManager.WriteToSettings(StorageManager.eSettingType.FIRSTPAGESELECTEDOPERATOR, firstpageselectedOperator);

                if (bRestartFlag)
                {
                    CommonAPI.RestartDevice();
                }
            }
            catch (Exception exc)
            {
                BRARIBEXDebug.LogReg("Msg: {0}", exc.Message);
                BRARIBEXDebug.LogReg("Exception: {0}", exc.ToString());
            }
            BRARIBEXDebug.LogReg("[Application_Closing]-");
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
            else
            {
                e.Handled = true;
                MessageBox.Show(e.ExceptionObject.Message + Environment.NewLine + e.ExceptionObject.StackTrace,
                    "Error", MessageBoxButton.OK);
            }
        }
        
        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            BRARIBEXDebug.LogReg("[InitializePhoneApplication]+");
            if (phoneApplicationInitialized)
            {
                BRARIBEXDebug.LogReg("phoneApplicationInitialized true");
                return;
            }
            try
            {
                // Create the frame but don't set it as RootVisual yet; this allows the splash
                // screen to remain active until the application is ready to render.
                RootFrame = new OrientationFrame();
                RootFrame.Navigated += CompleteInitializePhoneApplication;

                // Handle navigation failures
                RootFrame.NavigationFailed += RootFrame_NavigationFailed;

                // Ensure we don't initialize again
                phoneApplicationInitialized = true;
            }
            catch (Exception exc)
            {				
                BRARIBEXDebug.LogReg("exc.Msg {0} ", exc.Message);
            }
            BRARIBEXDebug.LogReg("[InitializePhoneApplication]-");
        }

                // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;
           
            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;         
        }

        public static string MappingLCName2LCID(string LCName)
        {
            var xml = from n in XElement.Load("LCNAMELCIDTable.xml").Elements("CultureLanguageItem")
                      where n.Element("CultureLanguageName").Value == LCName
                      select n.Element("LCID").Value;
            string strRetName = string.Empty;
            foreach (var x in xml)
            {
                strRetName = x;
            }
            return strRetName;
        }

        public static string MappingLCID2MCC(string LCID)
        {
            var xml = from n in XElement.Load("LCNAMELCIDTable.xml").Elements("CultureLanguageItem")
                      where n.Element("LCID").Value == LCID
                      select n.Element("MCC").Value;
            string strRetName = string.Empty;
            foreach (var x in xml)
            {
                strRetName = x;
            }
            return strRetName;
        }
        #endregion
        public static Dictionary<string, object> GetUserInputAPNSetting()
        {
            BRARIBEXDebug.LogReg("[Get_UserInputAPNSetting]+");
            Dictionary<string, object> retVal = null;
            try
            {
                if (PhoneApplicationService.Current.State.ContainsKey(USER_INPUT_DATA))
                {
                    retVal = PhoneApplicationService.Current.State[USER_INPUT_DATA] as Dictionary<string, object>;
                }
            }
            catch (Exception exc)
            {
                BRARIBEXDebug.LogReg("[Get_UserInputAPNSetting]Msg: {0}", exc.Message);
                BRARIBEXDebug.LogReg("[Get_UserInputAPNSetting]Exception: {0}", exc.ToString());
            }
            BRARIBEXDebug.LogReg("[Get_UserInputAPNSetting]-");
            return retVal;
        }
        public static void SetAPNSettingPageInputOKFlag(string strXmlIn)
        {

            BRARIBEXDebug.LogReg("[SetAPNSettingPageInputOKFlag]+");

            try
            {
                if (string.Empty != strXmlIn)
                {
                    Dictionary<string, object> userOptionData = new Dictionary<string, object>();
                    Dictionary<string, object> userState = PhoneApplicationService.Current.State as Dictionary<string, object>;

                    if (strXmlIn.Contains(APN_REPLACE))
                    {
                        userOptionData.Add(APN_REPLACE, true);
                    }
                    if (strXmlIn.Contains(USERNAME_REPLACE))
                    {
                        userOptionData.Add(USERNAME_REPLACE, true);
                    }
                    if (strXmlIn.Contains(PASSWORD_REPLACE))
                    {
                        userOptionData.Add(PASSWORD_REPLACE, true);
                    }
                    if (strXmlIn.Contains(PROXYADDRESS_REPLACE))
                    {
                        userOptionData.Add(PROXYADDRESS_REPLACE, true);
                    }
                    if (strXmlIn.Contains(PROXYPORT_REPLACE))
                    {
                        userOptionData.Add(PROXYPORT_REPLACE, true);
                    }

                    userState[CHECKAPNSETTINGOK] = userOptionData;
                }
                else
                {
                    BRARIBEXDebug.LogReg("[SetAPNSettingPageInputOKFlag]: strXmlIn == string.Empty");
                }
            }
            catch (Exception exc)
            {
                BRARIBEXDebug.LogReg("[SetAPNSettingPageInputOKFlag]Msg: {0}", exc.Message);
                BRARIBEXDebug.LogReg("[SetAPNSettingPageInputOKFlag]Exception: {0}", exc.ToString());
            }

        }

        public static Dictionary<string, object> GetAPNSettingPageInputOKFlag()
        {

            BRARIBEXDebug.LogReg("[GetAPNSettingPageInputOKFlag]+");
            Dictionary<string, object> retVal = null;

            try
            {
                if (PhoneApplicationService.Current.State.ContainsKey(CHECKAPNSETTINGOK))
                {
                    retVal = PhoneApplicationService.Current.State[CHECKAPNSETTINGOK] as Dictionary<string, object>;
                }
            }
            catch (Exception exc)
            {
                BRARIBEXDebug.LogReg("[GetAPNSettingPageInputOKFlag]Msg: {0}", exc.Message);
                BRARIBEXDebug.LogReg("[GetAPNSettingPageInputOKFlag]Exception: {0}", exc.ToString());
            }
            BRARIBEXDebug.LogReg("[GetAPNSettingPageInputOKFlag]-");
            return retVal;
        }
        public static void SetPopRestartWarningMsgFlag(bool bValue)
        {
            BRARIBEXDebug.LogReg("[Get_UserInputAPNSetting]+");
            try
            {
                Dictionary<string, object> userOptionData = new Dictionary<string, object>();
                userOptionData.Add(POPRESTARTWARNINGMSG, bValue);


                Dictionary<string, object> userState = PhoneApplicationService.Current.State as Dictionary<string, object>;
                userState[POPRESTARTWARNINGMSG] = userOptionData;
            }
            catch (Exception exc)
            {
                BRARIBEXDebug.LogReg("[Get_UserInputAPNSetting]Msg: {0}", exc.Message);
                BRARIBEXDebug.LogReg("[Get_UserInputAPNSetting]Exception: {0}", exc.ToString());
            }
            BRARIBEXDebug.LogReg("[Get_UserInputAPNSetting]-");

        }

        public static Dictionary<string, object> GetPopRestartWarningMsgFlag()
        {
            BRARIBEXDebug.LogReg("[GetPopRestartWarningMsgFlag]+");
            Dictionary<string, object> retVal = null;
            try
            {
                if (PhoneApplicationService.Current.State.ContainsKey(POPRESTARTWARNINGMSG))
                {
                    retVal = PhoneApplicationService.Current.State[POPRESTARTWARNINGMSG] as Dictionary<string, object>;
                }
            }
            catch (Exception exc)
            {
                BRARIBEXDebug.LogReg("[GetPopRestartWarningMsgFlag]Msg: {0}", exc.Message);
                BRARIBEXDebug.LogReg("[GetPopRestartWarningMsgFlag]Exception: {0}", exc.ToString());
            }
            BRARIBEXDebug.LogReg("[GetPopRestartWarningMsgFlag]-");
            return retVal;
        }

        public static MessageBoxResult PopO2IERestartWarningMsg()
        {
            BRARIBEXDebug.LogReg("[PopO2IERestartWarningMsg]+");
			MessageBoxResult result = MessageBoxResult.None;
            try
            {
				result = MessageBox.Show(App.selectedOperator + " " + LocalizedStrings.GetResourceString("AutoTranslated_O2RebootWarning1") + "\n" + LocalizedStrings.GetResourceString("AutoTranslated_O2RebootWarning2"), LocalizedStrings.GetResourceString("AutoTranslated_Waring"), MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    bRestartFlag = true;
                }
                else
                {
                    bRestartFlag = false;
                }
            }
            catch (Exception exc)
            {
                BRARIBEXDebug.LogReg("[PopO2IERestartWarningMsg]Msg: {0}", exc.Message);
                BRARIBEXDebug.LogReg("[PopO2IERestartWarningMsg]Exception: {0}", exc.ToString());
            }
            BRARIBEXDebug.LogReg("[PopO2IERestartWarningMsg]-");
			return result;
        }
    }
}
