using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using BRARIBEX.Debug.Log;
using System.Reflection;

namespace BRARIBEX.VersionInfo
{
    public partial class BRARIBEXVersionInfo : UserControl
    {
        // Technical Support page URIs
        private const string m_strTechnicalSupportURI = "/BRARIBEX.VersionInfo;component/PageHTMLContent.xaml";
        /// <summary>
        /// The page that handles its own rotation; the support button opens it when the custom
        /// orientation flag is true.
        /// </summary>
        private const string m_strTechnicalSupportURIForCustomize = "/BRARIBEX.VersionInfo;component/PageHTMLContent_Customized.xaml";

        /// <summary>
        /// These are the defaults that Show and the Loaded log line use unless SetCopyRight
        /// replaces them.
        /// </summary>
        private int m_nYearFrom = 2009;
        private int m_nYearTo = 2010;
        private BRARIBEXLog m_log;

        private string m_strProgramName;
        private string m_strBuildNumber;
        private string m_strVersion;

        /// <summary>
        /// Defaults to false, so the support button opens the standard page until
        /// SetCustomizeOrientation(true) is called.
        /// </summary>
        bool m_bIsCustomizeOrientation;
        public BRARIBEXVersionInfo()
        {
            InitializeComponent();

            // At this point Version gets only the localized label; Show later overwrites it with
            // the full version and build text.
            Version.Text = LocalizedStrings.GetResourceString("AutoTranslated_IDS_VERSION");
            All_Rights_Reserved_.Text = LocalizedStrings.GetResourceString("AutoTranslated_IDS_ALL_RIGHTS_RESERVED");
            TechnicalSupport.Content = LocalizedStrings.GetResourceString("AutoTranslated_IDS_TECHNICALSUPPORT");

            m_log = new BRARIBEXLog("BRARIBEXVersionInfo", BRARIBEXLog.emLogLevel.lWARNING);

            // The log line written on Loaded holds only the values set before the control loads.
            Loaded += new RoutedEventHandler(BRARIBEXVersionInfo_Loaded);

            Assembly module = Assembly.GetExecutingAssembly();
            m_log.Reg(module.FullName);
        }

        /// <summary>
        /// Returns only the standard page URI, whatever the custom orientation flag is.
        /// </summary>
        public string strTechnicalSupportURI
        {
            get { return m_strTechnicalSupportURI; }
        }

        public void SetProgramName(string strProgramName)
        {
            m_strProgramName = strProgramName;
        }

        public void SetBuildNumber(string strBuildNumber)
        {
            m_strBuildNumber = strBuildNumber;
        }

        public void SetVersion(string strVersion)
        {
            // The localized label is put in front of the version; "2.1" becomes the label, a
            // space, then "2.1". The last SetVersion overload called wins.
            m_strVersion = LocalizedStrings.GetResourceString("AutoTranslated_IDS_VERSION") + " " + strVersion;
        }

        public void SetVersion(int nMajorVersion, int nMinorVersion)
        {
            // For example, (1, 5) gives the label followed by " 1.5"; Show then adds " (Build n)".
            m_strVersion = LocalizedStrings.GetResourceString("AutoTranslated_IDS_VERSION") + " " + nMajorVersion.ToString() + "." + nMinorVersion.ToString();
        }

        public void SetCopyRight(int nYearFrom, int nYearTo)
        {
            m_nYearFrom = nYearFrom;
            m_nYearTo = nYearTo;
        }

        public void BRARIBEXVersionInfo_Loaded(Object sender, EventArgs e)
        {
            m_log.Reg("ProgramName = " + m_strProgramName + ", Version = " + m_strVersion + ", BuildNumber = " + m_strBuildNumber + ", Copyright = " + m_nYearFrom + "-" + m_nYearTo);
        }

        /// <summary>
        /// Call this after the setters, because it copies the fields as they are at that moment. A
        /// setter that was never called leaves its part empty, since string concatenation treats
        /// null as empty. With version "label 1.5" and build "120", Version shows "label 1.5 (Build
        /// 120)".
        /// </summary>
        public void Show()
        {
            ProgramName.Text = m_strProgramName;
            Version.Text = m_strVersion + " (Build " + m_strBuildNumber + ")";
            Copyright.Text = "Copyright " + m_nYearFrom + " - " + m_nYearTo;

            LayoutRoot.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Nothing here subscribes this handler; the host has to attach it. The visual state name
        /// is the PageOrientation name, so the XAML needs states with those names, or GoToState
        /// leaves the layout unchanged.
        /// </summary>
        public void OnOrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            VisualStateManager.GoToState(this, e.Orientation.ToString(), true);
        }

        public void SetCustomizeOrientation(bool bIsCustomizeOrientation)
        {
            m_bIsCustomizeOrientation = bIsCustomizeOrientation;
        }

        /// <summary>
        /// This and the four handlers after it mark input as handled, so gestures and taps on the
        /// control do not route up to the elements that contain it.
        /// </summary>
        private void LayoutRoot_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            e.Handled = true;
        }

        private void LayoutRoot_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            e.Handled = true;
        }

        private void LayoutRoot_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            e.Handled = true;
        }

        private void LayoutRoot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void LayoutRoot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void BRARIBEXContactInfo_Click(object sender, RoutedEventArgs e)
        {
            // Navigation happens only when the control's direct parent is a PhoneApplicationPage;
            // if the control sits inside a panel, clicking does nothing.
            if ((this.Parent as PhoneApplicationPage) != null)
            {
                if (m_bIsCustomizeOrientation == false)
                {
                    (this.Parent as PhoneApplicationPage).NavigationService.Navigate(new Uri(m_strTechnicalSupportURI, UriKind.Relative));
                }
                else
                {
                    (this.Parent as PhoneApplicationPage).NavigationService.Navigate(new Uri(m_strTechnicalSupportURIForCustomize, UriKind.Relative));
                }
            }
        }
    }
}
