// Stand-in for the maker's debug log (BRARIBEX.Debug.Log): lines appended to <root>/Logs/<name>.log.
using System;
using System.IO;
using Microsoft.Phone;

namespace BRARIBEX.Debug.Log
{
    public class BRARIBEXLog
    {
        public enum emLogLevel
        {
            lINFO = 0,
            lWARNING = 1,
            lERROR = 2,
            lFATAL = 3
        }

        private static readonly object s_Lock = new object();

        private string m_strName;
        private emLogLevel m_emLevel;

        public BRARIBEXLog(string strName)
            : this(strName, emLogLevel.lINFO)
        {
        }

        public BRARIBEXLog(string strName, emLogLevel emLevel)
        {
            m_strName = strName;
            m_emLevel = emLevel;
        }

        public void Info(string strFormat, params object[] args)
        {
            if (emLogLevel.lINFO >= m_emLevel)
            {
                fnWrite("INFO", strFormat, args);
            }
        }

        public void Warning(string strFormat, params object[] args)
        {
            if (emLogLevel.lWARNING >= m_emLevel)
            {
                fnWrite("WARNING", strFormat, args);
            }
        }

        public void Error(string strFormat, params object[] args)
        {
            if (emLogLevel.lERROR >= m_emLevel)
            {
                fnWrite("ERROR", strFormat, args);
            }
        }

        public void Fatal(string strFormat, params object[] args)
        {
            if (emLogLevel.lFATAL >= m_emLevel)
            {
                fnWrite("FATAL", strFormat, args);
            }
        }

        // Always written, whatever the level.
        public void Reg(string strFormat, params object[] args)
        {
            fnWrite("REG", strFormat, args);
        }

        private void fnWrite(string strTag, string strFormat, object[] args)
        {
            string strMessage = strFormat;
            if (args != null && args.Length > 0)
            {
                try
                {
                    strMessage = string.Format(strFormat, args);
                }
                catch (FormatException)
                {
                    strMessage = strFormat + " [" + string.Join(", ", args) + "]";
                }
            }

            string strLine = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + strTag + "] " + strMessage + Environment.NewLine;

            try
            {
                lock (s_Lock)
                {
                    string strFolder = Path.Combine(DeviceRoot.Path, "Logs");
                    Directory.CreateDirectory(strFolder);
                    File.AppendAllText(Path.Combine(strFolder, m_strName + ".log"), strLine);
                }
            }
            catch (Exception)
            {
                // A log line is not worth failing the caller.
            }
        }
    }
}
