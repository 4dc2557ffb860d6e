/*
 * Looks up UI text for the current thread's UI culture from the generated
 * BRARIBEX_Connection_Setup resources. The instance property exposes one shared resource object,
 * which suits XAML binding, while GetResourceString serves code such as message boxes.
 */
using System.Resources;
using System.Globalization;
using System.Threading;
using NordeRix.Lang.Generic;

namespace NordeRix
{
    public class LocalizedStrings 
    {
        public LocalizedStrings()
        {
        }

        private static BRARIBEX_Connection_Setup localizedresources = new BRARIBEX_Connection_Setup();

        public BRARIBEX_Connection_Setup Localizedresources
        {
            get
            {
                return localizedresources;
            }
        }

        public static string GetResourceString(string key)
        {
            if (typeof(BRARIBEX_Connection_Setup).Assembly != null)
            {
                // A new ResourceManager is built on each call, naming the resources by their full
                // namespace path inside the assembly that defines the resource class.
                ResourceManager MyResources = new ResourceManager("NordeRix.Lang.Generic.BRARIBEX_Connection_Setup", typeof(BRARIBEX_Connection_Setup).Assembly);
                if (MyResources == null)
                {
                    BRARIBEXDebug.LogReg("[GetResourceString]ResourceManager is null");
                }
                else
                {
                    CultureInfo currentCulture = Thread.CurrentThread.CurrentUICulture;
                    // GetString returns null when the key is missing from this culture and its
                    // fallbacks.
                    return MyResources.GetString(key, currentCulture);
                }
            }
            return "";
        }
    }
}
