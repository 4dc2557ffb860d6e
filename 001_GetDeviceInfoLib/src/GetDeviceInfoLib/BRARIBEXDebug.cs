/*
 * Keeps one shared logger for the device-info code. Init builds it at most once, named
 * "BRARIBEXDeviceInfo" and set to the WARNING level. Each Log method passes its format string and
 * arguments to the matching level only when the logger exists. Messages sent before a successful
 * Init are dropped without error.
 */
using BRARIBEX.Debug.Log;

namespace BRARIBEX.DeviceInfo
{
    public class BRARIBEXDebug
    {
        /// <summary>
        /// Shared by every caller in the process. It stays null until Init runs, and the Log
        /// methods check it for that.
        /// </summary>
        static BRARIBEX.Debug.Log.BRARIBEXLog s_Logger;

        static BRARIBEXDebug()
        {
        }

        /// <summary>
        /// Safe to call repeatedly: later calls see the existing logger and return true without
        /// building a new one.
        /// </summary>
        public static bool Init()
        {
            if( null == s_Logger )
            {
                //Debug Logger
                s_Logger = new BRARIBEX.Debug.Log.BRARIBEXLog( "BRARIBEXDeviceInfo",
                                                     BRARIBEX.Debug.Log.BRARIBEXLog.emLogLevel.lWARNING );
                if( null == s_Logger )
                {
                    return false;
                }
            }
            return true;
        }//end of BRARIBEXDebug.Init()

        public static void LogInfo(string str, params object[] args)
        {
            // A null check instead of lazy creation, so logging never creates the logger; only
            // Init does.
            if( null != s_Logger )
            {
                s_Logger.Info( str, args );
            }
        }//end of BRARIBEXDebug.LogInfo()

        public static void LogWarning(string str, params object[] args)
        {
            if( null != s_Logger )
            {
                s_Logger.Warning( str, args );
            }
        }//end of BRARIBEXDebug.LogWarning()

        public static void LogError(string str, params object[] args)
        {
            if( null != s_Logger )
            {
                s_Logger.Error( str, args );
            }
        }//end of BRARIBEXDebug.LogError()

        public static void LogFatal(string str, params object[] args)
        {
            if( null != s_Logger )
            {
                s_Logger.Fatal( str, args );
            }
        }//end of BRARIBEXDebug.LogFatal()

        public static void LogReg(string str, params object[] args)
        {
            if( null != s_Logger )
            {
                s_Logger.Reg( str, args );
            }
        }//end of BRARIBEXDebug.LogReg()
    }//end of BRARIBEXDebug
}//end of namespace BRARIBEX.DeviceInfo
