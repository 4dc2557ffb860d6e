/*
 * Ends a configuration flow. The page shows localized completion text, tints its background to
 * match the phone theme and resizes its layout when the orientation changes. Done and Back both
 * call CommonAPI.ExitAP. Each arrival on the page starts a one-shot 1 ms dispatcher timer; its
 * tick may show a restart warning, and OK calls ExitAP while any other answer clears the app-wide
 * flag. Leaving the page removes the timer, and most handlers catch and log exceptions instead of
 * letting them propagate.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using BRARIBEX.Common.Controls;

namespace NordeRix
{
    public partial class CSFinishedPage : PhoneApplicationPage
    {
        /// <summary>
        /// Shared effect that is started only when the orientation really differs from
        /// App.prePageOriented.
        /// </summary>
        OrientationChangeEffect OriChange = new OrientationChangeEffect();
        /// <summary>
        /// Null means no check is scheduled; the create and delete helpers rely on this, so at most
        /// one timer exists.
        /// </summary>
        DispatcherTimer PopRestartWarningMsgTimer;

        public CSFinishedPage()
        {            
            BRARIBEXDebug.LogReg("[CSFinishedPage]+");

            try
            {
                InitializeComponent();
                InitializePageString();

                this.SupportedOrientations = SupportedPageOrientation.PortraitOrLandscape;
                this.OrientationChanged += CSFinishedPageOrientedChanged;

                SolidColorBrush bg = (SolidColorBrush)base.Resources["PhoneBackgroundBrush"];
                // Averages the theme brush's RGB channels against 127.5, the midpoint of 0–255:
                // white (255,255,255) averages 255 and picks the light grey, black (0,0,0)
                // averages 0 and picks the near-black. A failed resource lookup or cast is caught
                // and logged below.
                Boolean bColorLight = (bg.Color.R + bg.Color.G + bg.Color.B) / 3d >= 127.5;
                LayoutRoot.Background = bColorLight ?
                    new SolidColorBrush(Color.FromArgb(255, 0xDE, 0xDF, 0xDE)) :
                    new SolidColorBrush(Color.FromArgb(255, 0x18, 0x1C, 0x18));
            }
            catch (Exception exp)
            {
                BRARIBEXDebug.LogReg("Msg: {0}", exp.Message);
                BRARIBEXDebug.LogReg("Exception: {0}", exp.ToString());
            }

            BRARIBEXDebug.LogReg("[CSFinishedPage]-");
        }

        private void InitializePageString()
        {
            BRARIBEXDebug.LogReg("[InitializePageString]+");

            try
            {
                ApplicationTitle.Text = LocalizedStrings.GetResourceString("AutoTranslated_AppTitle_SETTINGS");
                // The page title is the app title forced to lower case, unlike the application
                // title above it.
                PageTitle.Text = LocalizedStrings.GetResourceString("AutoTranslated_AppTitle").ToLower();
                ConfigFinished.Text = LocalizedStrings.GetResourceString("AutoTranslated_ConfigFinished");
                Done.Content = LocalizedStrings.GetResourceString("AutoTranslated_Done");
            }
            catch (Exception exp)
            {
                BRARIBEXDebug.LogReg("Msg: {0}", exp.Message);
                BRARIBEXDebug.LogReg("Exception: {0}", exp.ToString());
            }

            BRARIBEXDebug.LogReg("[InitializePageString]-");
        }

        public void CSFinishedPageOrientedChanged(object sender, OrientationChangedEventArgs e)
        {                     

            // App.prePageOriented is shared across pages, so repeated events with the same
            // orientation do not restart the effect.
            if (App.prePageOriented != e.Orientation)
            {
                App.prePageOriented = e.Orientation;
                OriChange.StartEffect(LayoutRoot, LayoutSubRoot, e.Orientation.ToString());
            }

            // Landscape uses an 800x480 root with the button strip at top 253; Done sits one pixel
            // lower so it lands inside the strip.
            if (e.Orientation == PageOrientation.LandscapeLeft ||
                e.Orientation == PageOrientation.LandscapeRight ||
                e.Orientation == PageOrientation.Landscape)
            {
                LayoutRoot.Width = 800;
                LayoutRoot.Height = 480;
                Canvas.SetTop(ButtonRect, 253);
                Canvas.SetTop(Done, 254);
                ButtonRect.Width = 840;
                ConfigFinished.Width = 630;
            }
            else if (e.Orientation == PageOrientation.PortraitUp ||
                    e.Orientation == PageOrientation.Portrait ||
                    e.Orientation == PageOrientation.PortraitDown)
            {
                LayoutRoot.Width = 480;
                LayoutRoot.Height = 800;
                Canvas.SetTop(ButtonRect, 570);
                Canvas.SetTop(Done, 571);
                ButtonRect.Width = 480;
                ConfigFinished.Width = 440;
            }
            else
            {
                LayoutRoot.Width = 480;
                LayoutRoot.Height = 800;
                Canvas.SetTop(ButtonRect, 570);
                Canvas.SetTop(Done, 571);
                ButtonRect.Width = 480;
                ConfigFinished.Width = 440;
            }
        }

        private void Done_Click(object sender, RoutedEventArgs e)
        {
            BRARIBEXDebug.LogReg("[Done_Click]+");

            try
            {
                // Any exception from ExitAP is logged and the page stays as it is.
                CommonAPI.ExitAP();
            }
            catch (Exception exp)
            {
                BRARIBEXDebug.LogReg("exp.Msg {0} ", exp.Message);
                BRARIBEXDebug.LogReg("Exception: {0}", exp.ToString());
            }

            BRARIBEXDebug.LogReg("[Done_Click]-");
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {           
            BRARIBEXDebug.LogReg("[OnBackKeyPress]+");
            // Back is handled the same way as Done: the base handler runs first, then ExitAP is
            // called.
            base.OnBackKeyPress(e);

            try
            {
                CommonAPI.ExitAP();
            }
            catch (Exception exp)
            {
                BRARIBEXDebug.LogReg("exp.Msg {0} ", exp.Message);
                BRARIBEXDebug.LogReg("Exception: {0}", exp.ToString());
            }

            BRARIBEXDebug.LogReg("[OnBackKeyPress]-");
        }

        protected override void  OnNavigatedTo(NavigationEventArgs e)
        {
            BRARIBEXDebug.LogReg("[OnNavigatedTo]+");

            base.OnNavigatedTo(e);

            try
            {
                // Defers the restart warning check to a later dispatcher tick rather than running
                // it inside OnNavigatedTo.
                CreatePopRestartWarningMsgTimer();
            }
            catch (Exception exp)
            {
                BRARIBEXDebug.LogReg("exp.Msg {0} ", exp.Message);
                BRARIBEXDebug.LogReg("Exception: {0}", exp.ToString());
            }

            BRARIBEXDebug.LogReg("[OnNavigatedTo]-");            
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            BRARIBEXDebug.LogReg("[OnNavigatedFrom]+");

            base.OnNavigatedFrom(e);

            // Stops a pending check so it cannot tick after the page is left; OnNavigatedTo
            // creates a fresh one on return.
            DeletePopRestartWarningMsgTimer();

            BRARIBEXDebug.LogReg("[OnNavigatedFrom]-");
        }

        private void PopRestartWarningMsgTimer_Tick(object sender, EventArgs e)
        {
            BRARIBEXDebug.LogReg("[PopRestartWarningMsgTimer_Tick2]+");               
            
            try
            {
                // The timer is removed before anything else, so the check runs at most once per
                // arrival even if the message box or flag read throws.
                DeletePopRestartWarningMsgTimer();

                Dictionary<string, object> _dicRestartWarningMsgFlag = App.GetPopRestartWarningMsgFlag();
                // A missing key or a non-bool value throws here; the catch logs it and no message
                // is shown.
                bool Done_popRestartWarningMsg = (bool)_dicRestartWarningMsgFlag[App.POPRESTARTWARNINGMSG];

                if (Done_popRestartWarningMsg)
                {
                    // The warning appears only when the flag is true; OK calls ExitAP.
                    MessageBoxResult result = App.PopO2IERestartWarningMsg();
                    if (result == MessageBoxResult.OK)
                    {
                        CommonAPI.ExitAP();
                    }
                    else
                    {
                        // Any answer other than OK sets the flag to false, so the warning no
                        // longer counts as pending.
                        App.SetPopRestartWarningMsgFlag(false);
                    }
                }                
            }
            catch (Exception exp)
            {
                BRARIBEXDebug.LogReg("exp.Msg {0} ", exp.Message);
                BRARIBEXDebug.LogReg("Exception: {0}", exp.ToString());
            }

            BRARIBEXDebug.LogReg("[PopRestartWarningMsgTimer_Tick2]-");
        }

        private void CreatePopRestartWarningMsgTimer()
        {
            BRARIBEXDebug.LogReg("[CreatePopRestartWarningMsgTimer]+");
            
            // The null check keeps repeated arrivals without a departure from stacking timers or
            // handlers.
            if (PopRestartWarningMsgTimer == null)
            {
                PopRestartWarningMsgTimer = new DispatcherTimer();
                // A 1 ms interval makes the tick fire as soon as the dispatcher gets to it; the
                // handler deletes the timer, so it fires once.
                PopRestartWarningMsgTimer.Interval = TimeSpan.FromMilliseconds(1);
                PopRestartWarningMsgTimer.Tick += new EventHandler(PopRestartWarningMsgTimer_Tick);
                PopRestartWarningMsgTimer.Start();
            }  

            BRARIBEXDebug.LogReg("[CreatePopRestartWarningMsgTimer]-");
        }

        private void DeletePopRestartWarningMsgTimer()
        {
            BRARIBEXDebug.LogReg("[DeletePopRestartWarningMsgTimer]+");

            if (PopRestartWarningMsgTimer != null)
            {
                PopRestartWarningMsgTimer.Stop();
                // A new delegate instance still unsubscribes because delegates compare equal by
                // target and method.
                PopRestartWarningMsgTimer.Tick -= new EventHandler(PopRestartWarningMsgTimer_Tick);
                // Resetting to null lets CreatePopRestartWarningMsgTimer build a new timer on the
                // next arrival.
                PopRestartWarningMsgTimer = null;
            }

            BRARIBEXDebug.LogReg("[DeletePopRestartWarningMsgTimer]-");
        }

    }
}
