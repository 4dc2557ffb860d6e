// Stand-in: the phone's storage. One folder (the device root) holds everything the phone would;
// device paths such as \Applications\Install\...\Country.db are paths under it.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Phone
{
    public static class DeviceRoot
    {
        private static string m_strPath;

        // The host's --root, else PHONE_ROOT, else "phone" in the working directory; filled from the sample profile on first use.
        public static string Path
        {
            get
            {
                if (m_strPath == null)
                {
                    string strRoot = Environment.GetEnvironmentVariable("PHONE_ROOT");
                    Path = string.IsNullOrEmpty(strRoot) ? System.IO.Path.Combine(Environment.CurrentDirectory, "phone") : strRoot;
                }
                return m_strPath;
            }
            set
            {
                m_strPath = System.IO.Path.GetFullPath(value);
                Directory.CreateDirectory(m_strPath);
                string strProfile = System.IO.Path.Combine(AppContext.BaseDirectory, "SampleProfile");
                if (!File.Exists(System.IO.Path.Combine(m_strPath, "Device.ini")) && Directory.Exists(strProfile))
                {
                    foreach (string strFile in Directory.GetFiles(strProfile))
                    {
                        File.Copy(strFile, System.IO.Path.Combine(m_strPath, System.IO.Path.GetFileName(strFile)));
                    }
                }
            }
        }

        // \A\B\c.txt (or A\B\c.txt) -> <root>/A/B/c.txt
        public static string Map(string strDevicePath)
        {
            string[] parts = strDevicePath.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            return System.IO.Path.Combine(Path, System.IO.Path.Combine(parts));
        }

        // Key=Value lines of a file under the device root; empty when the file is missing.
        public static Dictionary<string, string> ReadKeyValues(string strFile)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            string strPath = Map(strFile);
            if (File.Exists(strPath))
            {
                foreach (string strLine in File.ReadAllLines(strPath))
                {
                    int nPos = strLine.IndexOf('=');
                    if (nPos > 0)
                    {
                        values[strLine.Substring(0, nPos).Trim()] = strLine.Substring(nPos + 1).Trim();
                    }
                }
            }
            return values;
        }

        // A value of Device.ini, "" when it is not there.
        public static string Get(string strKey)
        {
            string strValue;
            return ReadKeyValues("Device.ini").TryGetValue(strKey, out strValue) ? strValue : "";
        }
    }
}
