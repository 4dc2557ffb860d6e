/*
 * Shows an about screen. The constructor fills a BRARIBEXVersionInfo control with the localized
 * app title and with version and build numbers parsed from the running assembly's full name, then
 * makes that control the page content. Touch and mouse handlers mark their events handled so
 * gestures stop at the page. The orientation handler records the new orientation in
 * App.prePageOriented, which other pages share, before passing the event to the control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Windows.Input;
using BRARIBEX.VersionInfo;


namespace NordeRix
{
    public partial class VersionInfoPage : PhoneApplicationPage
    {

        private BRARIBEX.Common.Controls.OrientationChangeEffect OriChange = new BRARIBEX.Common.Controls.OrientationChangeEffect();
        /// <summary>
        /// Created with the page and later set as its whole Content, so every call below configures
        /// this same instance.
        /// </summary>
        private BRARIBEXVersionInfo versionInfo = new BRARIBEXVersionInfo();
        // Constructor
        public VersionInfoPage()
        {
            BRARIBEXDebug.LogReg("[VersionInfoPage]+");
            try
            {
                InitializeComponent();
                // Content is built in code only if InitializeComponent left the page empty;
                // otherwise the XAML content is kept and no handlers are attached.
                if (Content == null)
                {
                    System.Reflection.Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                    string assemblyName = executingAssembly.FullName;
                    string sProductName = LocalizedStrings.GetResourceString("AutoTranslated_AppTitle");
                    // FullName has the form "Name, Version=1.1.2071.39208, Culture=...". Splitting
                    // on both ',' and '=' gives "Name", " Version", "1.1.2071.39208", ..., so
                    // element 2 is the bare four-part version.
                    string sVersion = assemblyName.Split(',', '=')[2];
                    versionInfo.SetProgramName(sProductName);
                    //Ex. version=1.1.2071.39208 => "1.1"
                    versionInfo.SetVersion(sVersion.Split('.')[0] + "." + sVersion.Split('.')[1]);
                    //Ex. version=1.1.2071.39208 => "2071.39208"
                    versionInfo.SetBuildNumber(sVersion.Split('.')[2] + "." + sVersion.Split('.')[3]);
                    versionInfo.SetCopyRight(2005,2010);
                    versionInfo.Show();

                    MouseLeftButtonDown += new MouseButtonEventHandler(VersionInfoPage_MouseLeftButtonDown);
                    MouseLeftButtonUp +=new MouseButtonEventHandler(VersionInfoPage_MouseLeftButtonUp);
                    ManipulationCompleted += new EventHandler<ManipulationCompletedEventArgs>(VersionInfoPage_ManipulationCompleted);
                    ManipulationDelta +=new EventHandler<ManipulationDeltaEventArgs>(VersionInfoPage_ManipulationDelta);
                    ManipulationStarted += new EventHandler<ManipulationStartedEventArgs>(VersionInfoPage_ManipulationStarted);                    
                    // Lets the page turn to either orientation, so OrientationChanged fires on
                    // each rotation.
                    SupportedOrientations = SupportedPageOrientation.PortraitOrLandscape;//可自動換方向
                    OrientationChanged += new EventHandler<OrientationChangedEventArgs>(VersionInfoPageOrientedChanged);
                    Content = versionInfo;
                }
            }
            catch (Exception exc)
            {				
                BRARIBEXDebug.LogReg("e.Msg {0} ", exc.Message);
            }

            BRARIBEXDebug.LogReg("[VersionInfoPage]-");
        }

        private void VersionInfoPage_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            BRARIBEXDebug.LogReg("[VersionInfoPage_ManipulationStarted]+");
            // Marking the event handled stops it from reaching parent elements; the delta,
            // completed and mouse button handlers below do the same.
            e.Handled = true;
            BRARIBEXDebug.LogReg("[VersionInfoPage_ManipulationStarted]-");
        }

        private void VersionInfoPage_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            e.Handled = true;
        }

        private void VersionInfoPage_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            e.Handled = true;
        }

        private void VersionInfoPage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            BRARIBEXDebug.LogReg("[VersionInfoPage_MouseLeftButtonUp]+");
            e.Handled = true;
            BRARIBEXDebug.LogReg("[VersionInfoPage_MouseLeftButtonUp]-");
        }

        private void VersionInfoPage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            BRARIBEXDebug.LogReg("[VersionInfoPage_MouseLeftButtonDown]+");
            e.Handled = true;
            BRARIBEXDebug.LogReg("[VersionInfoPage_MouseLeftButtonDown]-");
        }

        public void VersionInfoPageOrientedChanged(object sender, OrientationChangedEventArgs e)
        {
            // The shared value is overwritten only when it differs, but the control is notified on
            // every call either way.
            if (App.prePageOriented != e.Orientation)
            {
                App.prePageOriented = e.Orientation;
            }
            this.versionInfo.OnOrientationChanged(sender, e);
        }
    }
}
