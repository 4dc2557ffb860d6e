/*
 * Detects the SIM's country and network codes, loads a country list and an operator list into
 * App-wide collections, lets the user confirm or change the operator, and then has the country
 * collection provision connection settings. The first layout pass starts a background thread for
 * InitialShowedData, which reads SIM data and queues UpdateControl on the UI thread. UpdateControl
 * checks for a SIM and the country database, then SetCountryOperatorBtnwithSIMCard fills the
 * buttons, using the launch mode to pick the operator list. ProvisioningProcess and
 * SetProvisioningTimer call DoProvision, save the choice and start a half-second timer, which
 * after a fixed count navigates to the finished page. State is shared through static g_ fields and
 * App-level fields that other pages also read and write.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using Microsoft.Phone.Shell;
using BRARIBEX.Common.Controls;

using System.Threading;
using System.Resources;
using System.Windows.Media;
using Microsoft.Phone;
using System.ComponentModel;

namespace NordeRix
{
    public partial class MultipleConnection : PhoneApplicationPage
    {
        #region Variable param
        /// <summary>
        /// Values run 0 to 5 in declaration order, and Unknown sits apart at 0xff (255), so it
        /// never equals a step value; this page only ever assigns Unknown and ProvisionFinished.
        /// </summary>
        public enum ProvisionStateType
        {
            ProvisionState_GetCIDProvision = 0,
            ProvisionState_GetCurrentClear,
            ProvisionState_GetNewSet,
            ProvisionState_GetCurCustClear,
            ProvisionState_GetNewCustSet,
            ProvisionState_ProvisionFinished,
            ProvisionState_Unknown = 0xff
        };

        /// <summary>
        /// These are static, so they outlive a page instance and are shared with the nested
        /// collection classes below. After InitialShowedData, g_LocalID holds four characters with
        /// the "0x" removed.
        /// </summary>
        private static string g_LocalID = string.Empty;
        private static string g_Mcc = string.Empty;
        private static string g_Mnc = string.Empty;
        private static string g_IMSI = string.Empty;

        private static string g_CurrentCountry = string.Empty;

        private static string g_SelectOperator = string.Empty;

        /// <summary>
        /// Incremented once per operator each time an OperatorDataCollection is constructed.
        /// </summary>
        private static uint g_OperatorNum = 0;

        private static string g_CID = string.Empty;
        /// <summary>
        /// Set by OnNavigatedTo when no IMSI has been read, so that the next LayoutUpdated runs
        /// InitialShowedData again.
        /// </summary>
        private static bool m_IsRunInitialShowedData = false;

        /// <summary>
        /// Set to Unknown by FinishProv and then to ProvisionFinished by the tick handler just
        /// before navigating away.
        /// </summary>
        private ProvisionStateType g_ProvisionState = ProvisionStateType.ProvisionState_Unknown;
        /// <summary>
        /// Only ever cleared, in FinishProv.
        /// </summary>
        private bool IsProvisioning = false;
        private string m_strXML = string.Empty;
        /// <summary>
        /// A new timer is created for each provisioning run and set back to null in FinishProv.
        /// OnBackKeyPress treats a non-null, enabled timer as provisioning in progress.
        /// </summary>
        private DispatcherTimer ProvisioningTimer = null;

        /// <summary>
        /// Runs the orientation transition animation on LayoutRoot and LayoutSubRoot when the
        /// orientation actually changes.
        /// </summary>
        private OrientationChangeEffect OriChange = new OrientationChangeEffect();

        private CompCtrlSelectButton CompCtrlCountryButton = null;
        private CompCtrlSelectButton CompCtrlOperatorButton = null;
        /// <summary>
        /// True until the first LayoutUpdated, which uses it to start the one-time background load.
        /// </summary>
        private bool m_FirstLaunch = true;
        /// <summary>
        /// Counts provisioning timer ticks. The tick handler finishes when this reaches 16, and it
        /// is not reset afterwards.
        /// </summary>
        private int m_TimerCount = 0;
        #endregion

        #region DataSource
        /// <summary>
        /// Copies each country's DisplayName from App.g_CountryItemCollection in collection order,
        /// and stays empty (only logging) when that collection is null or has no items.
        /// </summary>
        public class CountryDataCollection : ObservableCollection<string>
        {
            public CountryDataCollection()
            {
                CCountryItemCollection countrylists = App.g_CountryItemCollection;
                if ((countrylists != null) && (0 < countrylists.Count))
                {
                    foreach (CCountryItem arrayitem in countrylists)
                    {
                        this.Add(arrayitem.DisplayName);
                    }
                }
                else
                {
                    BRARIBEXDebug.LogReg("[CountryDataCollection]: App.g_CountryItemCollection is null or have no item");
                }
            }
        }

        /// <summary>
        /// Pairs an operator display name with a checked flag. The setters just assign fields and
        /// raise no change notification.
        /// </summary>
        public class OperatorDataItem
        {
            private string name;
            private bool ischecked;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="name">
            /// name
            /// </param>
            /// <param name="ischecked">
            /// checked
            /// </param>
            public OperatorDataItem(string name, bool ischecked)
            {
                this.name = name;
                this.ischecked = ischecked;
            }

            /// <summary>
            /// Name
            /// </summary>
            public string Name
            {
                get
                {
                    return this.name;
                }
                set
                {
                    this.name = value;
                }
            }

            /// <summary>
            /// Checked
            /// </summary>
            public bool Ischecked
            {
                get
                {
                    return this.ischecked;
                }

                set
                {
                    this.ischecked = value;
                }
            }
        }

        /// <summary>
        /// Builds one item per operator and checks only the first. Construction has side effects on
        /// static state: g_SelectOperator becomes the first operator's name and g_OperatorNum grows
        /// by the operator count. Example: operators A, B, C give (A,true), (B,false), (C,false),
        /// g_SelectOperator = "A", and g_OperatorNum += 3. Callers in this page construct it mainly
        /// to read Count, so each construction also resets the default selection.
        /// </summary>
        public class OperatorDataCollection : ObservableCollection<OperatorDataItem>
        {
            public OperatorDataCollection()
            {
                int addnum = 0;
                COperatorItemCollection currentOperator = App.g_OperatorItemCollection;
                if ((currentOperator != null) && (0 < currentOperator.Count))
                {
                    foreach (COperatorItem arrayitem in currentOperator)
                    {
                        // addnum goes from 0 to 1 after the first item, so exactly one item is
                        // marked checked.
                        if (addnum == 0)
                        {
                            this.Add(new OperatorDataItem(arrayitem.DisplayName, true));
                            g_SelectOperator = arrayitem.DisplayName;
                            addnum++;
                        }
                        else
                        {
                            this.Add(new OperatorDataItem(arrayitem.DisplayName, false));
                        }

                        // Counted for every item, the first included.
                        g_OperatorNum++;
                    }
                }
                else
                {
                    BRARIBEXDebug.LogReg("[OperatorDataCollection]: App.g_OperatorItemCollection is null or have no item");
                }
            }
        }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public MultipleConnection()
        {
            BRARIBEXDebug.LogReg("[MultipleConnection]+");
            try
            {
                // Must run first, because the initializers below touch XAML-defined elements such
                // as StackPanel1, ApplicationTitle and progressbar. Any exception here is logged
                // and swallowed, which can leave the page partly built.
                InitializeComponent();
                InitializeCommonControl();
                InitializeApplicationBar();
                InitializePageString();
                InitializeScreenLayoutSetting();
                this.SupportedOrientations = SupportedPageOrientation.Portrait | SupportedPageOrientation.Landscape;
                this.OrientationChanged += new EventHandler<OrientationChangedEventArgs>(MultipleConnectionPageOrientedChanged);
                SolidColorBrush bkcolor = (SolidColorBrush)Resources["PhoneBackgroundBrush"];
                // The background counts as light when the average of R, G and B is at least 127.5.
                // For example, white (255,255,255) averages 255 and gets the light grey #DEDFDE,
                // while black averages 0 and gets the dark #181C18.
                bool isBKColorLight = (bkcolor.Color.R + bkcolor.Color.G + bkcolor.Color.B) / 3.0 >= 127.5;
                LayoutRoot.Background = (isBKColorLight == true) ? new SolidColorBrush(Color.FromArgb(0xFF, 0xDE, 0xDF, 0xDE)) : new SolidColorBrush(Color.FromArgb(0xFF, 0x18, 0x1C, 0x18));
                // Records the starting orientation, so the first OrientationChanged only animates
                // if it really differs.
                App.prePageOriented = this.Orientation;
            }
            catch (Exception e)
            {
                BRARIBEXDebug.LogReg("Msg: {0}", e.Message);
                BRARIBEXDebug.LogReg("Exception: {0}", e.ToString());
            }
            BRARIBEXDebug.LogReg("[MultipleConnection]-");
        }

        /// <summary>
        /// Initial show data
        /// </summary>
        private void InitialShowedData()
        {
            BRARIBEXDebug.LogReg("[InitialShowedData]+");
            try
            {
                // Default locale ID, used when the current UI culture name maps to an empty
                // string.
                g_LocalID = "0x0409";
                string CurrLCID = string.Empty;
                CurrLCID = App.MappingLCName2LCID(Thread.CurrentThread.CurrentUICulture.Name);
                if (CurrLCID != string.Empty)
                {
                    g_LocalID = CurrLCID;
                }

                // Drops the two-character "0x" prefix and keeps four characters, so "0x0409"
                // becomes "0409". A mapped value shorter than six characters throws
                // ArgumentOutOfRangeException, and the catch below then skips the SIM reads and
                // the UpdateControl call.
                g_LocalID = g_LocalID.Substring(2, 4);
                g_Mcc = App.GetInfo.GetMcc();
                g_Mnc = App.GetInfo.GetMnc();
                g_IMSI = App.GetInfo.GetIMSI();
                // Copied to App so other pages can use the IMSI.
                App.IMSI = g_IMSI;
                BRARIBEXDebug.LogReg("[InitialShowedData]App.MCCMNC={0}", App.MCCMNC);
                // A non-empty App.MCCMNC that differs from the current SIM's MCC+MNC (say "111222"
                // against "111333") is replaced, and the selected operator is cleared so a choice
                // made for another network is not reused. A matching value restores the operator
                // saved by SetProvisioningTimer. An empty value is simply filled in.
                if (App.MCCMNC != string.Empty)
                {
                    if (App.MCCMNC != g_Mcc + g_Mnc)
                    {
                        App.MCCMNC = g_Mcc + g_Mnc;
                        App.selectedOperator = string.Empty;
                    }
                    else
                    {
                        App.selectedOperator = StorageManager.ReadFromSettings(StorageManager.eSettingType.PROVISIONOPERATOR);
                    }
                }
                else
                {
                    App.MCCMNC = g_Mcc + g_Mnc;
                }

                g_CID = App.GetInfo.GetCID();
                BRARIBEXDebug.LogReg("[InitialShowedData]g_LocalID={0}, g_Mcc={1}, g_Mnc={2}, g_CID={3}, g_IMSI={4}", g_LocalID, g_Mcc, g_Mnc, g_CID, g_IMSI);
                // This method runs on a background thread from LayoutUpdated, so all control
                // updates are queued to the UI dispatcher.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    BRARIBEXDebug.LogReg("[InitialShowedData]go UpdateControl");
                    UpdateControl();
                });
            }
            catch (Exception e)
            {
                BRARIBEXDebug.LogReg("Msg: {0}", e.Message);
                BRARIBEXDebug.LogReg("Exception: {0}", e.ToString());
            }
            BRARIBEXDebug.LogReg("[InitialShowedData]-");
        }

        /// <summary>
        /// UpdateControl
        /// </summary>
        private void UpdateControl()
        {
            BRARIBEXDebug.LogReg("[UpdateControl]+");
            try
            {
                // An empty IMSI means no SIM. The user is warned and the app exits, before any
                // menu items are added.
                if (CheckSIMcardIn() == false)
                {
                    MessageBox.Show(LocalizedStrings.GetResourceString("AutoTranslated_NoSIMCardWarning1") + "\n" + LocalizedStrings.GetResourceString("AutoTranslated_NoSIMCardWarning2"),
                                    LocalizedStrings.GetResourceString("AutoTranslated_Waring"), MessageBoxButton.OK);
                    CommonAPI.ExitAP();
                    return;
                }

                // The country collection is loaded once per App, keyed by the four-character
                // locale from InitialShowedData. An empty database warns the user and exits.
                if (App.g_CountryItemCollection == null)
                {
                    App.g_CountryItemCollection = new CCountryItemCollection(g_LocalID);
                    App.g_CountryItemCollection.GetCountryList();
                    if (App.g_CountryItemCollection.Count == 0)
                    {
                        MessageBox.Show(LocalizedStrings.GetResourceString("AutoTranslated_NoDatabaseWarning1") + "\n" + LocalizedStrings.GetResourceString("AutoTranslated_NoDatabaseWarning2"),
                                        LocalizedStrings.GetResourceString("AutoTranslated_Waring"), MessageBoxButton.OK);
                        CommonAPI.ExitAP();
                        return;
                    }
                }

                // Menu items are added on each successful run of this method. The bar itself stays
                // hidden until GetOperatorbyLaunchMode shows it.
                ApplicationBarMenuItem manualSelectItem = new ApplicationBarMenuItem(LocalizedStrings.GetResourceString("AutoTranslated_ManualSelect"));
                manualSelectItem.Click += new System.EventHandler(manualSelect_Click);
                base.ApplicationBar.MenuItems.Add(manualSelectItem);

                ApplicationBarMenuItem menuItem = new ApplicationBarMenuItem(LocalizedStrings.GetResourceString("AutoTranslated_About"));
                menuItem.Click += new System.EventHandler(this.OnaboutMenuItem_Click);
                base.ApplicationBar.MenuItems.Add(menuItem);

                // Swaps the loading indicator and text for the country and operator buttons.
                LoadingProgressbar.Visibility = Visibility.Collapsed;
                LoadingDiscript.Visibility = Visibility.Collapsed;
                CompCtrlCountryButton.Visibility = Visibility.Visible;
                CompCtrlOperatorButton.Visibility = Visibility.Visible;
                MultiOperatorsDescription.Visibility = Visibility.Visible;

                // Fills the buttons and may start provisioning straight away, depending on launch
                // mode and operator count.
                SetCountryOperatorBtnwithSIMCard();
            }
            catch (Exception e)
            {
                BRARIBEXDebug.LogReg("Msg: {0}", e.Message);
                BRARIBEXDebug.LogReg("Exception: {0}", e.ToString());
            }
            BRARIBEXDebug.LogReg("[UpdateControl]-");
        }

        /// <summary>
        /// Initialize common control
        /// </summary>
        private void InitializeCommonControl()
        {
            BRARIBEXDebug.LogReg("[InitializeCommonControl]+");
            try
            {
                // Wide enough for the 800-pixel landscape layout; each button adjusts itself
                // through OnOrientedChanged.
                StackPanel1.Width = 780;
                CompCtrlCountryButton = new CompCtrlSelectButton();
                CompCtrlCountryButton.SetSubText(LocalizedStrings.GetResourceString("AutoTranslated_CountryLabel"));
                CompCtrlCountryButton.Click += new RoutedEventHandler(this.OnCountryButton_Click);
                CompCtrlCountryButton.HorizontalAlignment = HorizontalAlignment.Left;
                // Both buttons start disabled and collapsed. UpdateControl makes them visible, and
                // SetCountryOperatorBtnwithSIMCard enables the operator button only when there is
                // more than one operator.
                CompCtrlCountryButton.IsEnabled = false;
                CompCtrlCountryButton.Visibility = Visibility.Collapsed;
                this.StackPanel1.Children.Add(CompCtrlCountryButton);

                CompCtrlOperatorButton = new CompCtrlSelectButton();
                CompCtrlOperatorButton.SetSubText(LocalizedStrings.GetResourceString("AutoTranslated_OperatorLabel"));
                CompCtrlOperatorButton.Click += new RoutedEventHandler(this.OnOperatorButton_Click);
                CompCtrlOperatorButton.HorizontalAlignment = HorizontalAlignment.Left;
                CompCtrlOperatorButton.IsEnabled = false;
                CompCtrlOperatorButton.Visibility = Visibility.Collapsed;
                this.StackPanel1.Children.Add(CompCtrlOperatorButton);
            }
            catch (Exception e)
            {
                BRARIBEXDebug.LogReg("Msg: {0}", e.Message);
                BRARIBEXDebug.LogReg("Exception: {0}", e.ToString());
            }
            BRARIBEXDebug.LogReg("[InitializeCommonControl]-");
        }

        /// <summary>
        /// Initialize screen layout setting
        /// </summary>
        private void InitializeScreenLayoutSetting()
        {
            BRARIBEXDebug.LogReg("[InitializeScreenLayoutSetting]+");
            try
            {
                // Status texts and the progress bar stay hidden until loading finishes or
                // provisioning starts.
                this.ConfigureOperator.Visibility = Visibility.Collapsed;
                this.ConfigFinished.Visibility = Visibility.Collapsed;
                this.progressbar.Visibility = Visibility.Collapsed;
                this.ConnectionDescription.Visibility = Visibility.Collapsed;
                this.MultiOperatorsDescription.Visibility = Visibility.Collapsed;
            }
            catch (Exception e)
            {
                BRARIBEXDebug.LogReg("Msg: {0}", e.Message);
                BRARIBEXDebug.LogReg("Exception: {0}", e.ToString());
            }
            BRARIBEXDebug.LogReg("[InitializeScreenLayoutSetting]-");
        }

        /// <summary>
        /// Initialize page string
        /// </summary>
        private void InitializePageString()
        {
            BRARIBEXDebug.LogReg("[InitializePageString]+");
            try
            {
                ApplicationTitle.Text = LocalizedStrings.GetResourceString("AutoTranslated_AppTitle_SETTINGS");
                // The page title is shown in lower case.
                PageTitle.Text = LocalizedStrings.GetResourceString("AutoTranslated_AppTitle").ToLower();
                ConfigureOperator.Text = LocalizedStrings.GetResourceString("AutoTranslated_ConfigureOperator");
                ConfigFinished.Text = LocalizedStrings.GetResourceString("AutoTranslated_ConfigFinished");
                LoadingDiscript.Text = LocalizedStrings.GetResourceString("AutoTranslated_Loading");
                MultiOperatorsDescription.Text = LocalizedStrings.GetResourceString("AutoTranslated_MultiOperators");
                ConnectionDescription.Text = LocalizedStrings.GetResourceString("AutoTranslated_AppDescription");
            }
            catch (Exception e)
            {
                BRARIBEXDebug.LogReg("Msg: {0}", e.Message);
                BRARIBEXDebug.LogReg("Exception: {0}", e.ToString());
            }
            BRARIBEXDebug.LogReg("[InitializePageString]-");
        }

        /// <summary>
        /// Get Operator by launch mode
        /// </summary>
        private bool GetOperatorbyLaunchMode()
        {
            // Returns false only when the chosen operator list is empty (after warning and calling
            // ExitAP). An exception is logged and still leaves true.
            BRARIBEXDebug.LogReg("[GetOperatorbyLaunchMode]+");
            bool retval = true;
            try
            {
                // TryGetValue overwrites this default even when the key is absent, so both
                // branches below reset it. Any value other than OOBE or SIMSWAP, or a missing
                // "param", is treated as MANUAL.
                string launchmode = "MANUAL";
                if (NavigationContext.QueryString.TryGetValue("param", out launchmode) == true)
                {
                    if ((launchmode != "OOBE") && (launchmode != "SIMSWAP"))
                    {
                        launchmode = "MANUAL";
                    }
                }
                else
                {
                    launchmode = "MANUAL";
                }

                if ((launchmode == "OOBE") || (launchmode == "SIMSWAP"))
                {
                    if (launchmode == "OOBE")
                    {
                        // In OOBE mode with NoUI set, the page navigates straight to the finished
                        // page and returns true without provisioning here. The caller then goes on
                        // with its own button updates.
                        App.g_OperatorItemCollection = App.g_CountryItemCollection.GetOperatorList(g_IMSI, eLaunchModeType.LAUNCHMODE_OOBE);
                        BRARIBEXDebug.LogReg("[LaunchMode == OOBE]");
                        if (App.g_CountryItemCollection.NoUI == true)
                        {
                            BRARIBEXDebug.LogReg("[GetOperatorbyLaunchMode]OOBE and SkipUI, done directly");
                            NavigationService.Navigate(new Uri("/CSFinishedPage.xaml", UriKind.Relative));
                            return retval;
                        }
                    }
                    else
                    {
                        App.g_OperatorItemCollection = App.g_CountryItemCollection.GetOperatorList(g_IMSI, eLaunchModeType.LAUNCHMODE_SIMCHANGE);
                        BRARIBEXDebug.LogReg("[LaunchMode == SIMSWAP]");
                    }

                    // Shared empty-list handling for OOBE and SIMSWAP: warn, exit and report
                    // failure.
                    if (App.g_OperatorItemCollection.Count == 0)
                    {
                        MessageBox.Show(LocalizedStrings.GetResourceString("AutoTranslated_NoOperatorinDBWarning"),
                                        LocalizedStrings.GetResourceString("AutoTranslated_Waring"), MessageBoxButton.OK);
                        CommonAPI.ExitAP();
                        retval = false;
                        return retval;
                    }

                    // Exactly one operator starts provisioning with no user confirmation. With
                    // several, the app bar (OK/Exit) is shown, but only when no APN setting is
                    // pending, because SetCountryOperatorBtnwithSIMCard provisions directly in
                    // that case.
                    OperatorDataCollection provisioningOperators = new OperatorDataCollection();
                    if (provisioningOperators != null)
                    {
                        if (provisioningOperators.Count == 1)
                        {
                            ProvisioningProcess();
                        }
                        else
                        {
                            if ((App.eApplyAPNSetting == eAPPLYAPNSETTING.NONE_APNSETTING) && (base.ApplicationBar != null))
                            {
                                base.ApplicationBar.IsVisible = true;
                            }
                        }
                    }
                }
                else
                {
                    // MANUAL mode never provisions automatically here. It only changes the
                    // description for a single operator and shows the app bar under the same APN
                    // condition.
                    App.g_OperatorItemCollection = App.g_CountryItemCollection.GetOperatorList(g_IMSI, eLaunchModeType.LAUNCHMODE_MANUAL);
                    BRARIBEXDebug.LogReg("[LaunchMode == MANUAL]");
                    if (App.g_OperatorItemCollection.Count == 0)
                    {
                        MessageBox.Show(LocalizedStrings.GetResourceString("AutoTranslated_NoOperatorinDBWarning"),
                                        LocalizedStrings.GetResourceString("AutoTranslated_Waring"), MessageBoxButton.OK);
                        CommonAPI.ExitAP();
                        retval = false;
                        return retval;
                    }

                    OperatorDataCollection provisioningOperators = new OperatorDataCollection();
                    if ((provisioningOperators != null) && (provisioningOperators.Count == 1))
                    {
                        MultiOperatorsDescription.Text = LocalizedStrings.GetResourceString("AutoTranslated_SingleOperator");
                    }

                    if ((App.eApplyAPNSetting == eAPPLYAPNSETTING.NONE_APNSETTING) && (base.ApplicationBar != null))
                    {
                        base.ApplicationBar.IsVisible = true;
                    }
                }
            }
            catch (Exception e)
            {
                BRARIBEXDebug.LogReg("Msg: {0}", e.Message);
                BRARIBEXDebug.LogReg("Exception: {0}", e.ToString());
            }
            BRARIBEXDebug.LogReg("[GetOperatorbyLaunchMode]-");
            return retval;
        }

        /// <summary>
        /// Initialize Application Bar
        /// </summary>
        private void InitializeApplicationBar()
        {
            BRARIBEXDebug.LogReg("[InitializeApplicationBar]+");
            try
            {
                // Creates a bar only if the page has none, so a bar defined in XAML is reused.
                if (ApplicationBar == null)
                {
                    ApplicationBar = new ApplicationBar();
                }

                // Hidden until an operator list is ready, so OK can't be pressed before there is
                // anything to provision.
                ApplicationBar.IsVisible = false;
                ApplicationBar.IsMenuEnabled = true;
                ApplicationBar.Opacity = 1;

                ApplicationBarIconButton button_ok = new ApplicationBarIconButton(new Uri("/Res/Generic/images/check.png", UriKind.RelativeOrAbsolute));
                button_ok.Text = LocalizedStrings.GetResourceString("AutoTranslated_ok");
                button_ok.Click += new EventHandler(this.button_ok_Click);

                ApplicationBarIconButton button_exit = new ApplicationBarIconButton(new Uri("/Res/Generic/images/close.png", UriKind.RelativeOrAbsolute));
                button_exit.Text = LocalizedStrings.GetResourceString("AutoTranslated_exit");
                button_exit.Click += new EventHandler(this.button_exit_Click);


                // Buttons are added in this order, so OK appears before Exit.
                ApplicationBar.Buttons.Add(button_ok);
                ApplicationBar.Buttons.Add(button_exit);
            }
            catch (Exception e)
            {
                BRARIBEXDebug.LogReg("Msg: {0}", e.Message);
                BRARIBEXDebug.LogReg("Exception: {0}", e.ToString());
            }
            BRARIBEXDebug.LogReg("[InitializeApplicationBar]-");
        }

        #region Orientation & ChangeLanguage
        /// <summary>
        /// Orientation change event
        /// </summary>
        public void MultipleConnectionPageOrientedChanged(object sender, OrientationChangedEventArgs e)
        {
            // Animates only on a real change and records the new value in App so the comparison
            // carries across pages.
            if (App.prePageOriented != e.Orientation)
            {
                App.prePageOriented = e.Orientation;
                OriChange.StartEffect(LayoutRoot, LayoutSubRoot, e.Orientation.ToString());
            }
            // Landscape uses an 800x480 root, with 630-pixel texts and a 734-pixel progress bar.
            if ((e.Orientation == PageOrientation.Landscape) || (e.Orientation == PageOrientation.LandscapeLeft) || (e.Orientation == PageOrientation.LandscapeRight))
            {
                LayoutRoot.Width = 800;
                LayoutRoot.Height = 480;
                progressbar.Width = 734;
                MultiOperatorsDescription.Width = 630;
                ConnectionDescription.Width = 630;
                ConfigureOperator.Width = 630;
                ConfigFinished.Width = 630;
                CompCtrlCountryButton.OnOrientedChanged(sender, e);
                CompCtrlOperatorButton.OnOrientedChanged(sender, e);
            }
            else if ((e.Orientation == PageOrientation.Portrait) || (e.Orientation == PageOrientation.PortraitUp) || (e.Orientation == PageOrientation.PortraitDown))
            {
                LayoutRoot.Width = 480;
                LayoutRoot.Height = 800;
                progressbar.Width = 414;
                MultiOperatorsDescription.Width = 440;
                ConnectionDescription.Width = 440;
                ConfigureOperator.Width = 440;
                ConfigFinished.Width = 440;
                CompCtrlCountryButton.OnOrientedChanged(sender, e);
                CompCtrlOperatorButton.OnOrientedChanged(sender, e);
            }
            else
            {
                // Any other orientation value gets the same portrait sizes as the branch above.
                LayoutRoot.Width = 480;
                LayoutRoot.Height = 800;
                progressbar.Width = 414;
                MultiOperatorsDescription.Width = 440;
                ConnectionDescription.Width = 440;
                ConfigureOperator.Width = 440;
                ConfigFinished.Width = 440;
                CompCtrlCountryButton.OnOrientedChanged(sender, e);
                CompCtrlOperatorButton.OnOrientedChanged(sender, e);
            }
        }
        #endregion

        #region internal function
        /// <summary>
        /// Click country list button
        /// </summary>
        private void OnCountryButton_Click(object sender, EventArgs e)
        {
            // Seeds the App-wide selection with this page's defaults before navigating, so the
            // target page starts from the current country and operator.
            if (App.selectedCountry == string.Empty)
            {
                App.selectedCountry = g_CurrentCountry;
            }

            if (App.selectedOperator == string.Empty)
            {
                App.selectedOperator = g_SelectOperator;
            }

            // The country button is created disabled, so this mainly matters if it is enabled
            // later.
            NavigationService.Navigate(new Uri("/CountryPage.xaml", UriKind.Relative));
        }

        /// <summary>
        /// Click Operator list button
        /// </summary>
        private void OnOperatorButton_Click(object sender, EventArgs e)
        {
            if (App.selectedCountry == string.Empty)
            {
                App.selectedCountry = g_CurrentCountry;
            }

            if (App.selectedOperator == string.Empty)
            {
                App.selectedOperator = g_SelectOperator;
            }

            // Same seeding as the country handler, then opens the operator list.
            NavigationService.Navigate(new Uri("/OperatorPage.xaml", UriKind.Relative));
        }

        /// <summary>
        /// Click about menu
        /// </summary>
        private void OnaboutMenuItem_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/VersionInfoPage.xaml", UriKind.Relative));
        }

        /// <summary>
        /// Click OK button
        /// </summary>
        private void button_ok_Click(object sender, EventArgs e)
        {
            BRARIBEXDebug.LogReg("[button_ok_Click]+");
            try
            {
                // With no explicit choice, falls back to the operator set as the default by
                // OperatorDataCollection or SetCountryOperatorBtnwithSIMCard.
                if (App.selectedOperator == string.Empty)
                {
                    App.selectedOperator = g_SelectOperator;
                }

                // The country collection decides whether this operator needs the APN settings page
                // first. If it doesn't, provisioning starts right here.
                if (App.g_CountryItemCollection.IsPopAPNSetting(App.g_OperatorItemCollection, App.selectedOperator) == true)
                {
                    NavigationService.Navigate(new Uri("/APNSettingPage.xaml", UriKind.Relative));
                }
                else
                {
                    ProvisioningProcess();
                }
            }
            catch (Exception e2)
            {
                BRARIBEXDebug.LogReg("Msg: {0}", e2.Message);
                BRARIBEXDebug.LogReg("Exception: {0}", e2.ToString());
            }
            BRARIBEXDebug.LogReg("[button_ok_Click]-");
        }

        /// <summary>
        /// Click exit button
        /// </summary>
        private void button_exit_Click(object sender, EventArgs e)
        {
            BRARIBEXDebug.LogReg("[button_exit_Click]+");
            try
            {
                CommonAPI.ExitAP();
            }
            catch (Exception e2)
            {
                BRARIBEXDebug.LogReg("exp.Msg {0} ", e2.Message);
            }
            BRARIBEXDebug.LogReg("[button_exit_Click]-");
        }

        /// <summary>
        /// manual search menu event
        /// </summary>
        private void manualSelect_Click(object sender, EventArgs e)
        {
            // The country is always reset from the SIM's MCC, while an existing operator choice is
            // kept.
            App.selectedCountry = App.g_CountryItemCollection.GetCountryName(g_Mcc);
            if (App.selectedOperator == string.Empty)
            {
                App.selectedOperator = g_SelectOperator;
            }
            // Saves the operator in effect before the manual selection page opens.
            App.firstpageselectedOperator = App.selectedOperator;
            NavigationService.Navigate(new Uri("/SelCountryOperator.xaml", UriKind.Relative));
        }

        /// <summary>
        /// Provisioning
        /// </summary>
        private void ProvisioningProcess()
        {
            BRARIBEXDebug.LogReg("[ProvisioningProcess]+");
            try
            {
                // Hiding the bar stops OK from being pressed again while provisioning runs.
                if ((base.ApplicationBar != null) && (base.ApplicationBar.IsVisible == true))
                {
                    base.ApplicationBar.IsVisible = false;
                }

                // Shows the indeterminate progress bar and the configuring text, and locks both
                // buttons for the rest of the run.
                this.ConfigureOperator.Visibility = Visibility.Visible;
                this.ConnectionDescription.Visibility = Visibility.Collapsed;
                this.progressbar.Visibility = Visibility.Visible;
                this.progressbar.IsIndeterminate = true;
                this.MultiOperatorsDescription.Visibility = Visibility.Collapsed;
                CompCtrlCountryButton.IsEnabled = false;
                CompCtrlOperatorButton.IsEnabled = false;

                // Replaces any earlier timer reference. SetProvisioningTimer does the provisioning
                // call and starts this timer.
                ProvisioningTimer = new DispatcherTimer();
                if (ProvisioningTimer != null)
                {
                    SetProvisioningTimer();
                }
            }
            catch (Exception e)
            {
                BRARIBEXDebug.LogReg("e.Msg {0} ", e.Message);
            }
            BRARIBEXDebug.LogReg("[ProvisioningProcess]-");
        }

        /// <summary>
        /// SetProvisioningTimer
        /// </summary>
        private void SetProvisioningTimer()
        {
            BRARIBEXDebug.LogReg("[SetProvisioningTimer]+");
            try
            {
                BRARIBEXDebug.LogReg("[SetProvisioningTimer] go provision+");
                // An empty selection is first filled with the default, so the operator passed to
                // DoProvision and the one saved below always match.
                if (App.selectedOperator == string.Empty)
                {
                    App.selectedOperator = g_SelectOperator;
                    // DoProvision is called synchronously, on whatever thread called this method,
                    // before the timer starts. If it throws, nothing is saved, the timer never
                    // starts, and the progress bar stays visible.
                    App.g_CountryItemCollection.DoProvision(g_CID, App.g_OperatorItemCollection, g_SelectOperator, App.eApplyAPNSetting);
                }
                else
                {
                    App.g_CountryItemCollection.DoProvision(g_CID, App.g_OperatorItemCollection, App.selectedOperator, App.eApplyAPNSetting);
                }
                BRARIBEXDebug.LogReg("[SetProvisioningTimer] go provision-");

                // The saved operator and MCC+MNC are what InitialShowedData compares on the next
                // launch to decide whether to restore this choice.
                StorageManager.WriteToSettings(StorageManager.eSettingType.PROVISIONOPERATOR, App.selectedOperator);
                StorageManager.WriteToSettings(StorageManager.eSettingType.MCCMNC, App.MCCMNC);

                // The ticks don't poll DoProvision. They only count toward a fixed delay of about
                // 8.5 seconds; see ProvisioningTimer_Tick.
                ProvisioningTimer.Interval = TimeSpan.FromSeconds(0.5);
                ProvisioningTimer.Tick += new EventHandler(ProvisioningTimer_Tick);
                ProvisioningTimer.Start();
            }
            catch (Exception e)
            {
                BRARIBEXDebug.LogReg("e.Msg {0} ", e.Message);
            }
            BRARIBEXDebug.LogReg("[SetProvisioningTimer]-");
        }

        /// <summary>
        /// finish Provisioning
        /// </summary>
        void FinishProv()
        {
            try
            {
                BRARIBEXDebug.LogReg("Provision State:{0}\n", ProvisionStateType.ProvisionState_ProvisionFinished);
                // Resets the state; the tick handler sets ProvisionFinished right after this call.
                g_ProvisionState = ProvisionStateType.ProvisionState_Unknown;

                if (ProvisioningTimer != null)
                {
                    ProvisioningTimer.Stop();
                    // Removing a new delegate for the same method and target detaches the handler
                    // added in SetProvisioningTimer, because delegates compare by target and
                    // method.
                    ProvisioningTimer.Tick -= new EventHandler(this.ProvisioningTimer_Tick);
                    // Once this is null, OnBackKeyPress stops asking for confirmation.
                    ProvisioningTimer = null;
                }

                if (IsProvisioning == true)
                {
                    IsProvisioning = false;
                }

                // Only the progress bar is hidden; the page then navigates away.
                this.progressbar.Visibility = Visibility.Collapsed;
            }
            catch (Exception e)
            {
                BRARIBEXDebug.LogReg("exp.Msg {0} ", e.Message);
            }
        }

        private void ProvisioningTimer_Tick(object sender, EventArgs e)
        {
            // m_TimerCount starts at 0 and is checked before it is incremented, so the 17th tick
            // (about 8.5 seconds at 0.5-second intervals) finishes and navigates to the finished
            // page.
            if ((m_TimerCount > 0) && (m_TimerCount == 16))
            {
                FinishProv();
                g_ProvisionState = ProvisionStateType.ProvisionState_ProvisionFinished;
                ConnectionSettingFinished();
            }
            m_TimerCount++;
        }

        /// <summary>
        /// OnBackKeyPress
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // While provisioning is running, Back asks for confirmation. OK exits the app and
            // Cancel keeps the page. When no timer is running, Back behaves normally.
            if ((ProvisioningTimer != null) && (ProvisioningTimer.IsEnabled == true))
            {
                MessageBoxResult result = MessageBox.Show(LocalizedStrings.GetResourceString("AutoTranslated_ProvisionWarning1") + "\n\n" + LocalizedStrings.GetResourceString("AutoTranslated_ProvisionWarning2"),
                                                            LocalizedStrings.GetResourceString("AutoTranslated_Waring"), MessageBoxButton.OKCancel);

                if (result == MessageBoxResult.OK)
                {
                    CommonAPI.ExitAP();
                }
                else
                {
                    e.Cancel = true;
                }
            }
            // Called in every case; e.Cancel decides whether the back navigation actually happens.
            base.OnBackKeyPress(e);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            BRARIBEXDebug.LogReg("[OnNavigatedTo]+");
            base.OnNavigatedTo(e);
            try
            {
                // If no IMSI has been read yet, the flag makes the next layout pass reload the SIM
                // data in the background.
                if (CheckSIMcardIn() == false)
                {
                    m_IsRunInitialShowedData = true;
                }

                // While App.g_CountryItemCollection is still null, loading is left to the
                // LayoutUpdated path. An empty collection does nothing.
                if (App.g_CountryItemCollection != null)
                {
                    if (App.g_CountryItemCollection.Count == 0)
                    {
                        return;
                    }

                    // Returning with a SIM present refreshes the buttons. That reruns
                    // GetOperatorbyLaunchMode, and it can start provisioning when the APN page has
                    // set eApplyAPNSetting.
                    if (CheckSIMcardIn())
                    {
                        SetCountryOperatorBtnwithSIMCard();
                    }
                }
            }
            catch (Exception e1)
            {
                BRARIBEXDebug.LogReg("[OnNavigatedTo]Msg: {0}", e1.Message);
                BRARIBEXDebug.LogReg("[OnNavigatedTo]Exception: {0}", e1.ToString());
            }
            BRARIBEXDebug.LogReg("[OnNavigatedTo]-");
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            BRARIBEXDebug.LogReg("[OnNavigatedFrom]+");
            base.OnNavigatedFrom(e);
            // Hides the app bar when the current source is the APN settings page path.
            if ((NavigationService.CurrentSource.ToString() == (@"/APNSettingPage.xaml")) && (base.ApplicationBar != null))
            {
                base.ApplicationBar.IsVisible = false;
            }
            // Every departure resets App.operatorType to "GetByIMSI".
            App.operatorType = "GetByIMSI";
            BRARIBEXDebug.LogReg("[OnNavigatedFrom]-");
        }

        /// <summary>
        /// Initialize Operator all setting for UI
        /// </summary>
        private void SetCountryOperatorBtnwithSIMCard()
        {
            // The country name is looked up from the SIM's MCC, and the shared selected index is
            // reset to the first entry.
            g_CurrentCountry = App.g_CountryItemCollection.GetCountryName(g_Mcc);
            App.selectedindex = 0;
            // Buttons are filled only when an operator list was found. On false, the app has
            // already been told to exit.
            if (GetOperatorbyLaunchMode() == true)
            {
                if (App.g_OperatorItemCollection != null)
                {
                    CompCtrlCountryButton.SetText(g_CurrentCountry);
                    CompCtrlCountryButton.IsEnabled = false;

                    OperatorDataCollection provisioningOperators = new OperatorDataCollection();
                    // A single operator is fixed: its name is shown, it becomes the default, and
                    // the button stays disabled.
                    if (provisioningOperators.Count == 1)
                    {
                        CompCtrlOperatorButton.SetText(App.g_OperatorItemCollection[0].DisplayName);
                        g_SelectOperator = App.g_OperatorItemCollection[0].DisplayName;
                        CompCtrlOperatorButton.IsEnabled = false;
                    }
                    else
                    {
                        // With several operators, the button shows the saved or earlier choice, or
                        // the first operator when none exists, which also becomes
                        // App.selectedOperator.
                        CompCtrlOperatorButton.IsEnabled = true;
                        if (App.selectedOperator == string.Empty)
                        {
                            App.selectedOperator = App.g_OperatorItemCollection[0].DisplayName;
                            CompCtrlOperatorButton.SetText(App.g_OperatorItemCollection[0].DisplayName);
                        }
                        else
                        {
                            CompCtrlOperatorButton.SetText(App.selectedOperator);
                        }
                    }

                    // An APN setting of either ORIGINIAL_APNSETTING or NEW_APNSETTING means the
                    // user has come back from the APN page, so provisioning starts without waiting
                    // for OK.
                    if ((eAPPLYAPNSETTING.ORIGINIAL_APNSETTING == App.eApplyAPNSetting) ||
                        (eAPPLYAPNSETTING.NEW_APNSETTING == App.eApplyAPNSetting))
                    {
                        ProvisioningProcess();
                    }
                }
            }
        }

        /// <summary>
        /// CheckSIMcardIn
        /// </summary>
        private bool CheckSIMcardIn()
        {
            // Relies on g_IMSI having been read by InitialShowedData, so it returns false before
            // that has run.
            if (g_IMSI == string.Empty)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// ConnectionSettingFinished
        /// </summary>
        private void ConnectionSettingFinished()
        {
            BRARIBEXDebug.LogReg("[ConnectionSettingFinished]+");
            try
            {
                NavigationService.Navigate(new Uri("/CSFinishedPage.xaml", UriKind.Relative));
            }
            catch (Exception e)
            {
                BRARIBEXDebug.LogReg("Msg: {0}", e.Message);
                BRARIBEXDebug.LogReg("Exception: {0}", e.ToString());
            }
            BRARIBEXDebug.LogReg("[ConnectionSettingFinished]-");
        }

        private void PhoneApplicationPage_LayoutUpdated(object sender, EventArgs e)
        {
            try
            {
                // LayoutUpdated fires on every layout pass. Both flags are cleared before the
                // thread starts, so each trigger starts only one background load.
                if ((m_FirstLaunch == true) || (m_IsRunInitialShowedData == true))
                {
                    m_IsRunInitialShowedData = false;
                    m_FirstLaunch = false;
                    // SIM and locale lookups run off the UI thread, and InitialShowedData queues
                    // its UI work back through the dispatcher.
                    new Thread(() =>
                    {
                        BRARIBEXDebug.LogReg("[PhoneApplicationPage_LayoutUpdated]FirstLaunch");
                        InitialShowedData();
                    }).Start();
                }
            }
            catch (Exception e1)
            {
                BRARIBEXDebug.LogReg("[PhoneApplicationPage_LayoutUpdated]Msg:{0}", e1.Message);
                BRARIBEXDebug.LogReg("[PhoneApplicationPage_LayoutUpdated]Exception: {0}", e1.ToString());
            }
        }
        #endregion
    }
}
