/*
 * Looks up localized strings for the version control in the generic resource set, using the
 * current thread's UI culture. It also exposes a shared instance of the generated resource class
 * so XAML can bind to it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Globalization;
using System.Resources;
using System.Threading;

namespace BRARIBEX.VersionInfo
{
    public class LocalizedStrings
    {
        public LocalizedStrings() { }

        /// <summary>
        /// Static, so every LocalizedStrings instance returns this same object through
        /// Localizedresources.
        /// </summary>
        private static Lang.Generic.BRARIBEXVersionInfo localizedresources = new Lang.Generic.BRARIBEXVersionInfo();
        public Lang.Generic.BRARIBEXVersionInfo Localizedresources
        {
            get { return localizedresources; }
        }

        public static string GetResourceString(string key)
        {
          if(typeof(Lang.Generic.BRARIBEXVersionInfo).Assembly != null)
          {
            // A new ResourceManager is created on every call. A key missing from the resources
            // makes GetString return null, not the empty string below.
            ResourceManager resource = new ResourceManager("BRARIBEXVersionInfo.Lang.Generic.BRARIBEXVersionInfo", typeof(Lang.Generic.BRARIBEXVersionInfo).Assembly);
            if (resource != null)
            {
                CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
                return resource.GetString(key, culture);
            }
          }
            return "";
        }
    }
}
