/*
 * Reads and writes a small set of string settings in the application's isolated storage, mapping
 * each eSettingType value to a fixed key. Reads return an empty string when the store is empty or
 * the key is missing. Writes insert or overwrite a value and save at once, and ClearStorage
 * removes five of the seven keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.IsolatedStorage;

namespace NordeRix
{
    public class StorageManager
    {
        /// <summary>
        /// NONE has no key, so reading it returns an empty string.
        /// </summary>
        public enum eSettingType
        {
            NONE = 0,
            COUNTRY,
            OPERATOR,
            OPERATORTYPE,
            IMSI,
            PROVISIONOPERATOR,
            MCCMNC,
            FIRSTPAGESELECTEDOPERATOR
        };

        /// <summary>
        /// The application-wide settings dictionary, shared with any other code in the app that
        /// uses ApplicationSettings.
        /// </summary>
        private static IsolatedStorageSettings m_ISS = IsolatedStorageSettings.ApplicationSettings;
        /// <summary>
        /// These key strings are what gets persisted; changing one, including the spelling of
        /// "OpeatorType", makes previously saved values unreachable.
        /// </summary>
        const string strCountry = "SelectedCountry";
        const string strOperator = "SelectedOperator";
        const String strOperatorType = "OpeatorType";
        const String strIMSI = "IMSI";
        const String strProvisionOperator = "ProvisionOperator";
        const String strMCCMNC = "MCCMNC";
        const String strFirstPageSelectedOperator = "FirstPageSelectedOperator";

        public static string ReadFromSettings(eSettingType eSettings)
        {
            String result = "";
            // An empty store skips the lookup entirely and returns the initial empty string.
            if (m_ISS.Count != 0)
            {
                if (eSettings == eSettingType.COUNTRY)
                {
                    // TryGetValue sets result to null on a miss, so it is reset to an empty string
                    // and callers never get null for a missing key.
                    if (!m_ISS.TryGetValue(strCountry, out result))
                         result = string.Empty;
                }
                else if (eSettings == eSettingType.OPERATOR)
                {
                    if (!m_ISS.TryGetValue(strOperator, out result))
                         result = string.Empty;
                }
                else if (eSettings == eSettingType.OPERATORTYPE)
                {
                    if (!m_ISS.TryGetValue(strOperatorType, out result))
                        result = string.Empty;
                }
                else if (eSettings == eSettingType.IMSI)
                {
                    if (!m_ISS.TryGetValue(strIMSI, out result))
                        result = string.Empty;
                }
                else if (eSettings == eSettingType.PROVISIONOPERATOR)
                {
                    if (!m_ISS.TryGetValue(strProvisionOperator, out result))
                        result = string.Empty;
                }
                else if (eSettings == eSettingType.MCCMNC)
                {
                    if (!m_ISS.TryGetValue(strMCCMNC, out result))
                        result = string.Empty;
                }
                else if (eSettings == eSettingType.FIRSTPAGESELECTEDOPERATOR)
                {
                    if (!m_ISS.TryGetValue(strFirstPageSelectedOperator, out result))
                        result = string.Empty;
                }
            }
            return result;
        }

        public static void WriteToSettings(eSettingType eSettings, string nInput)
        {
            String szType = "";
            if (eSettings == eSettingType.COUNTRY)
            {
                szType = strCountry;
            }
            else if (eSettings == eSettingType.OPERATOR)
            {
                szType = strOperator;
            }
            else if (eSettings == eSettingType.OPERATORTYPE)
            {
                szType = strOperatorType;
            }
            else if (eSettings == eSettingType.IMSI)
            {
                szType = strIMSI;
            }
            else if (eSettings == eSettingType.PROVISIONOPERATOR)
            {
                szType = strProvisionOperator;
            }
            else if (eSettings == eSettingType.MCCMNC)
            {
                szType = strMCCMNC;
            }
            else if (eSettings == eSettingType.FIRSTPAGESELECTEDOPERATOR)
            {
                szType = strFirstPageSelectedOperator;
            }

            // Contains decides between overwriting and adding, because Add throws for a key that
            // is already present.
            if (m_ISS.Contains(szType))
            {
                m_ISS[szType] = nInput;
            }
            else
            {
                m_ISS.Add(szType, nInput);
            }
            // Save writes the whole settings dictionary to storage right after each change.
            m_ISS.Save();
        }

        /// <summary>
        /// ProvisionOperator and MCCMNC are not removed, so those two values survive a clear.
        /// </summary>
        public static void ClearStorage()
        {
            if (m_ISS.Contains(strCountry))
            {
                m_ISS.Remove(strCountry);
            }
            if (m_ISS.Contains(strOperator))
            {
                m_ISS.Remove(strOperator);
            }
            if (m_ISS.Contains(strOperatorType))
            {
                m_ISS.Remove(strOperatorType);
            }
            if (m_ISS.Contains(strIMSI))
            {
                m_ISS.Remove(strIMSI);
            }
            if (m_ISS.Contains(strFirstPageSelectedOperator))
            {
                m_ISS.Remove(strFirstPageSelectedOperator);
            }
            m_ISS.Save();
        }
    }
}
