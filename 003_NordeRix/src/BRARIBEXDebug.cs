/*
 * Static wrapper that sends formatted log messages to one shared BRARIBEXLog created once for the
 * process. Each Log method passes its format string and arguments unchanged to the logger call of
 * the same severity, and does nothing if the logger is null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using BRARIBEX.Debug.Log;
using System.Resources;

public class BRARIBEXDebug
{
    static BRARIBEXLog m_Logger;

    /// <summary>
    /// Runs once before any member is first used, so every caller shares the same named logger.
    /// </summary>
    static BRARIBEXDebug()
    {
        m_Logger = new BRARIBEXLog("BRARIBEX_Connection_Setup");
    }  

    public static void LogInfo(string str, params Object[] args)
    {
        if(m_Logger != null)
        {
            m_Logger.Info(str, args);
        }
    }

    public static void LogWarning(string str, params Object[] args)
    {
        if(m_Logger != null)
        {
            m_Logger.Warning(str, args);
        }
    }

    public static void LogError(string str, params Object[] args)
    {
        if(m_Logger != null)
        {
            m_Logger.Error(str, args);
        }
    }

    public static void LogFatal(string str, params Object[] args)
    {
        if(m_Logger != null)
        {
            m_Logger.Fatal(str, args);
        }
    }

    public static void LogReg(string str, params Object[] args)
    {
        if(m_Logger != null)
        {
            m_Logger.Reg(str, args);
        }
    }
}
