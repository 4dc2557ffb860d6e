/*
 * Builds and runs a Windows Phone page where the user enters an APN, username, password, proxy
 * address and proxy port for the selected operator. The constructor first creates the labelled
 * input controls, then places them in a SettingPage container, and then adds an application bar
 * with an OK button and an exit button. Every text or password change runs one shared check. That
 * check enables OK only when the fields that App-supplied flags mark as required are filled, and
 * it caps the proxy port at five characters. Typed values are saved to the phone's transient
 * application state when the page is left and restored when it is entered again. OK and exit each
 * store a choice in App.eApplyAPNSetting before navigating back, and orientation changes are
 * forwarded to every control.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.IO.IsolatedStorage;

using BRARIBEX.Common.Controls;
using BRARIBEX.VersionInfo;
using BRARIBEX.Debug;
using BRARIBEX.DeviceInfo;
using BRARIBEX.Shell.FileAccess;
using BRARIBEX.Shell.Registry;

namespace NordeRix
{
    /// <summary>
    /// Description for APNSettingPage.
    /// </summary>
    public partial class APNSettingPage: PhoneApplicationPage 
    {
        /// <summary>
        /// Placeholder buttons, so these fields are never null. When the page has no application
        /// bar yet, InitializeApplicationBar replaces both with configured instances. Only those
        /// replacements get click handlers and are added to the bar.
        /// </summary>
        private ApplicationBarIconButton _button_ok = new ApplicationBarIconButton(new Uri("/Res/Generic/images/check.png", UriKind.Relative));
        private ApplicationBarIconButton _button_exit = new ApplicationBarIconButton(new Uri("/Res/Generic/images/close.png", UriKind.Relative));
        
        /// <summary>
        /// Each entry field is paired with a divider that shows its localized label. All of them
        /// are created in InitializeCommonControl and added to _settingPage as label first, then
        /// field.
        /// </summary>
        private CompCtrlDivider _ctrlDividerPageDescription;
        private CompCtrlDivider _ctrlDividerAPN;
        private CompCtrlEditBox _ctrlEditBoxAPN;
        private CompCtrlDivider _ctrlDividerUsername;
        private CompCtrlEditBox _ctrlEditBoxUsername;
        private CompCtrlDivider _ctrlDividerPassword;
        private CompCtrlPasswordBox _ctrlPasswordBoxPassword;
        private CompCtrlDivider _ctrlDividerProxyAddress;
        private CompCtrlEditBox _ctrlEditBoxProxyAddress;
        private CompCtrlDivider _ctrlDividerProxyPort;
        private CompCtrlEditBox _ctrlEditBoxProxyPort;
        /// <summary>
        /// Container that becomes the page Content. It is built in InitializesettingPage and later
        /// receives orientation changes.
        /// </summary>
        private SettingPage _settingPage = null;

        #region  Method

        public APNSettingPage()
        {
            BRARIBEXDebug.LogReg("[APNSettingPage]+");

            try
            {
                this.InitializeComponent();

                // The page is built in code only when InitializeComponent left Content empty. The
                // call order matters: InitializeCommonControl must create the controls before
                // InitializesettingPage adds them, otherwise AddItem would receive null fields.
                if (this.Content == null)
                {
                    InitializeCommonControl();
                    InitializesettingPage();
                    InitializeApplicationBar();
                    this.Content = _settingPage;
                    // The page accepts both portrait and landscape, and the handler below keeps
                    // the controls' layout in step with the current orientation.
                    this.SupportedOrientations = SupportedPageOrientation.Portrait | SupportedPageOrientation.Landscape;
                    this.OrientationChanged += new EventHandler<OrientationChangedEventArgs>(SettingsPageOrientedChanged);
                    // Records the starting orientation, which SettingsPageOrientedChanged later
                    // compares against and updates.
                    App.prePageOriented = this.Orientation;
                }

            }
            catch (System.Exception exp)
            {
                // A failure anywhere during construction is only logged. The page may then be left
                // with partially built content or none.
                BRARIBEXDebug.LogReg("Msg: {0}", exp.Message);
                BRARIBEXDebug.LogReg("Exception: {0}", exp.ToString());
            }

            BRARIBEXDebug.LogReg("[APNSettingPage]-");
        }

        private void InitializesettingPage()
        {
            BRARIBEXDebug.LogReg("[InitializesettingPage]+");

            try
            {
                // The FindName lookups below expect the container to define these named elements.
                // A missing one yields null, and the resulting exception skips the rest of this
                // setup through the catch, including adding the items.
                _settingPage = new SettingPage();
                
                // Find the title
                TextBlock titlePlaceholderText = _settingPage.FindName("Title_placeholder") as TextBlock;
                // Set the normal text style for the text blocks
                titlePlaceholderText.Style = System.Windows.Application.Current.Resources["PhoneTextNormalStyle"] as Style;
                // Set the font for the text blocks
                titlePlaceholderText.FontSize = 28;
                titlePlaceholderText.FontFamily = System.Windows.Application.Current.Resources["PhoneFontFamilyNormal"] as FontFamily;
                // Set the position
                Canvas.SetLeft(titlePlaceholderText, 8);
                Canvas.SetTop(titlePlaceholderText, 30);
                titlePlaceholderText.Height = 39;

                // Find the main app name title
                TextBlock appHeaderName = _settingPage.FindName("App_Header") as TextBlock;
                // Set the large text style to the header
                appHeaderName.Style = System.Windows.Application.Current.Resources["PhoneTextTitle1Style"] as Style;
                // Set the font for the app name
                appHeaderName.FontSize = 56;
                appHeaderName.FontFamily = System.Windows.Application.Current.Resources["PhoneFontFamilySemiLight"] as FontFamily;
                // Set the position
                Canvas.SetLeft(appHeaderName, 8);
                Canvas.SetTop(appHeaderName, 69);
                appHeaderName.Height = 86;

                ScrollViewer textViewer = (ScrollViewer)_settingPage.FindName("itemViewer");
                Canvas.SetZIndex(textViewer, 0);

                StackPanel stackPanel1 = (StackPanel)_settingPage.FindName("Stack1");
                stackPanel1.Height = 700;
                _settingPage.SetAppName(LocalizedStrings.GetResourceString("AutoTranslated_AppTitle"));
                // The localized settings title is lower-cased before display, while the app name
                // is shown as stored.
                _settingPage.SetTitle(LocalizedStrings.GetResourceString("AutoTranslated_AppTitle_SETTINGS").ToLower());

                SolidColorBrush backgroundBrush = (SolidColorBrush)(base.Resources["PhoneBackgroundBrush"]);
                // Averages the red, green and blue bytes of the theme background brush as a
                // double. For example, a white background gives (255+255+255)/3 = 255 and a black
                // one gives 0.
                double bgValue = (backgroundBrush.Color.R + backgroundBrush.Color.G + backgroundBrush.Color.B) / 3d;

                bool IsBrushBright = false;
                // 127.5 is the midpoint of the 0–255 byte range, so an average of 128 counts as
                // bright and 127 as dark.
                if (bgValue >= 127.5)
                    IsBrushBright = true;

                #region Set the color for light theme and dark theme
                Canvas LayoutRoot = (Canvas)_settingPage.FindName("LayoutRoot");
                // A bright theme gets the first fixed opaque colour and a dark theme gets the
                // second, so the canvas background follows the phone's light or dark theme.
                LayoutRoot.Background = 
                    (IsBrushBright) ? new SolidColorBrush(Color.FromArgb(0xff, 0xDE, 0xDF, 0xDE)) :
                                                           new SolidColorBrush(Color.FromArgb(0xff, 0x18, 0x1C, 0x18)) ;
                #endregion

                // Items are appended in on-screen order: the description first, then each label
                // directly followed by its field. This relies on InitializeCommonControl having
                // filled these fields already.
                _settingPage.AddItem(_ctrlDividerPageDescription);

                // APN
                _settingPage.AddItem(_ctrlDividerAPN);
                _settingPage.AddItem(_ctrlEditBoxAPN);

                // Username
                _settingPage.AddItem(_ctrlDividerUsername);
                _settingPage.AddItem(_ctrlEditBoxUsername);

                // Password
                _settingPage.AddItem(_ctrlDividerPassword);
                _settingPage.AddItem(_ctrlPasswordBoxPassword);

                // Proxy Address
                _settingPage.AddItem(_ctrlDividerProxyAddress);
                _settingPage.AddItem(_ctrlEditBoxProxyAddress);

                // Proxy Port
                _settingPage.AddItem(_ctrlDividerProxyPort);
                _settingPage.AddItem(_ctrlEditBoxProxyPort);
            }
            catch (System.Exception exp)
            {
                BRARIBEXDebug.LogReg("Msg: {0}", exp.Message);
                BRARIBEXDebug.LogReg("Exception: {0}", exp.ToString());
            }

            BRARIBEXDebug.LogReg("[InitializesettingPage]-");
        }

        private void InitializeCommonControl()
        {
            try
            {
                BRARIBEXDebug.LogReg("[InitializeCommonControl]+");

                #region init  _ctrlDividerPageDescription
                this._ctrlDividerPageDescription = new CompCtrlDivider();

                // The description panel is sized to 460 wide and 55 high at the top of its
                // divider, and its subtitle wraps within that width.
                StackPanel stackPanel = (StackPanel)_ctrlDividerPageDescription.FindName("stackPanel");
                Canvas.SetTop(stackPanel, 0);
                stackPanel.Width = 460;
                stackPanel.Height = 55;

                TextBlock txtblock_subtitle = (TextBlock)_ctrlDividerPageDescription.FindName("Sub_title");
                txtblock_subtitle.FontSize = 20;
                txtblock_subtitle.Foreground = System.Windows.Application.Current.Resources["PhoneForegroundBrush"] as Brush;
                txtblock_subtitle.FontFamily = System.Windows.Application.Current.Resources["PhoneFontFamilySemiLight"] as FontFamily;
                txtblock_subtitle.TextWrapping = TextWrapping.Wrap;

                string strSubtitle = string.Empty;

                // The localized description is a format string whose placeholder receives
                // App.selectedOperator. A malformed format string throws, and the catch then skips
                // creating all the remaining controls, leaving those fields null.
                strSubtitle = string.Format(LocalizedStrings.GetResourceString("AutoTranslated_APNSettingPageDescription"), App.selectedOperator);
                _ctrlDividerPageDescription.SetText(strSubtitle);
                #endregion

                #region init _ctrlEditBoxAPN
                _ctrlDividerAPN = new CompCtrlDivider();
                _ctrlDividerAPN.SetText(LocalizedStrings.GetResourceString("AutoTranslated_APN"));

                _ctrlEditBoxAPN = new CompCtrlEditBox();
                _ctrlEditBoxAPN.Name = "APN";
                // Each field's change event goes to its own handler, and every handler delegates
                // to TextChangedProcess, so any edit re-evaluates the whole form.
                _ctrlEditBoxAPN.TextChanged += new TextChangedEventHandler(this.m_ctrlEditBoxAPN_TextChanged); 
                #endregion


                #region init _ctrlEditBoxUsername
                _ctrlDividerUsername = new CompCtrlDivider();
                _ctrlDividerUsername.SetText(LocalizedStrings.GetResourceString("AutoTranslated_USERNAME"));

                _ctrlEditBoxUsername = new CompCtrlEditBox();
                _ctrlEditBoxUsername.Name = "Username";
                _ctrlEditBoxUsername.TextChanged += new TextChangedEventHandler(this.m_ctrlEditBoxUsername_TextChanged);
                #endregion


                #region init  _ctrlPasswordBoxPassword
                _ctrlDividerPassword = new CompCtrlDivider();
                _ctrlDividerPassword.SetText(LocalizedStrings.GetResourceString("AutoTranslated_PASSWORD"));

                _ctrlPasswordBoxPassword = new CompCtrlPasswordBox();
                _ctrlPasswordBoxPassword.Name = "Password";
                // The password box reports edits through PasswordChanged rather than TextChanged,
                // which is why a RoutedEventHandler is used here.
                _ctrlPasswordBoxPassword.PasswordChanged += new RoutedEventHandler(this.m_ctrlPasswordBox_PasswordChanged);
                #endregion


                #region init  _ctrlEditBoxProxyAddress
                _ctrlDividerProxyAddress = new CompCtrlDivider();
                _ctrlDividerProxyAddress.SetText(LocalizedStrings.GetResourceString("AutoTranslated_PROXYADDRESS"));

                _ctrlEditBoxProxyAddress = new CompCtrlEditBox();
                _ctrlEditBoxProxyAddress.Name = "Proxyaddress";
                // The Url input scope selects an address-style soft keyboard, and the port field
                // below uses Digits. These scopes only choose the keyboard; the length of the port
                // is enforced in TextChangedProcess.
                _ctrlEditBoxProxyAddress.SetInputScope(InputScopeNameValue.Url);
                _ctrlEditBoxProxyAddress.TextChanged += new TextChangedEventHandler(this.m_ctrlEditBoxProxyAddress_TextChanged);
                #endregion


                // ctrlEditBoxProxyPort
                #region init _ctrlEditBoxProxyPort
                _ctrlDividerProxyPort = new CompCtrlDivider();
                _ctrlDividerProxyPort.SetText(LocalizedStrings.GetResourceString("AutoTranslated_PROXYPORT"));

                _ctrlEditBoxProxyPort = new CompCtrlEditBox();
                _ctrlEditBoxProxyPort.Name = "Proxyport";
                _ctrlEditBoxProxyPort.SetInputScope(InputScopeNameValue.Digits);
                _ctrlEditBoxProxyPort.TextChanged += new TextChangedEventHandler(this.m_ctrlEditBoxProxyPort_TextChanged);
                #endregion

            }
            catch (System.Exception exp)
            {
                BRARIBEXDebug.LogReg("Msg: {0}", exp.Message);
                BRARIBEXDebug.LogReg("Exception: {0}", exp.ToString());
            }

            BRARIBEXDebug.LogReg("[InitializeCommonControl]-");
        }

        /// <summary>
        /// m_ctrlEditBoxAPN_TextChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_ctrlEditBoxAPN_TextChanged(object sender, RoutedEventArgs e)
        {
            BRARIBEXDebug.LogReg("[m_ctrlEditBoxAPN_TextChanged]+");
            // The five change handlers differ only in their log tags. All checking lives in
            // TextChangedProcess, which uses neither sender nor e.
            TextChangedProcess(sender, e);
            BRARIBEXDebug.LogReg("[m_ctrlEditBoxAPN_TextChanged]-");
        }

        private void m_ctrlEditBoxUsername_TextChanged(object sender, RoutedEventArgs e)
        {
            BRARIBEXDebug.LogReg("[m_ctrlEditBoxUsername_TextChanged]+");
            TextChangedProcess(sender, e);
            BRARIBEXDebug.LogReg("[m_ctrlEditBoxUsername_TextChanged]-");
        }

        private void m_ctrlPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            BRARIBEXDebug.LogReg("[m_ctrlPasswordBox_PasswordChanged]+");
            TextChangedProcess(sender, e);
            BRARIBEXDebug.LogReg("[m_ctrlPasswordBox_PasswordChanged]-");
        }

        private void m_ctrlEditBoxProxyAddress_TextChanged(object sender, RoutedEventArgs e)
        {
            BRARIBEXDebug.LogReg("[m_ctrlEditBoxProxyAddress_TextChanged]+");
            TextChangedProcess(sender, e);
            BRARIBEXDebug.LogReg("[m_ctrlEditBoxProxyAddress_TextChanged]-");
        }

        /// <summary>
        /// m_ctrlEditBoxProxyPort_TextChanged
        /// </summary>
        private void m_ctrlEditBoxProxyPort_TextChanged(object sender, RoutedEventArgs e)
        {
            BRARIBEXDebug.LogReg("[m_ctrlEditBoxProxyPort_TextChanged]+");
            // The port field runs the same shared process as the others, and that process also
            // enforces the port's length cap.
            TextChangedProcess(sender, e);

            
            BRARIBEXDebug.LogReg("[m_ctrlEditBoxProxyPort_TextChanged]-");
        }

        private void TextChangedProcess(object sender, RoutedEventArgs e)
        {
            BRARIBEXDebug.LogReg("[TextChangedProcess]+");

            try
            {
                #region Check the input is OK or not.
                // OK-button state is recomputed from all fields on every change, not just the
                // field that changed, so clearing any required field disables OK again.
                if (CheckInputOK())
                {
                    _button_ok.IsEnabled = true;
                }
                else
                {
                    _button_ok.IsEnabled = false;
                }
                #endregion


                #region Check the string length of _ctrlEditBoxProxyPort
                // Caps the proxy port at five characters by dropping the last character when a
                // change makes the text longer. For example, "123456" is set back to "12345" with
                // the caret at index 5, the end. The character removed is always the final one,
                // even if the extra character was typed in the middle.
                if (_ctrlEditBoxProxyPort.GetText().Length > 5)
                {
                    // get the text that you want to keep
                    string tmp = _ctrlEditBoxProxyPort.GetText();

                    // set text to the text that you kept
                    _ctrlEditBoxProxyPort.SetText(tmp.Substring(0, tmp.Length - 1));

                    // Move the current cursor location to the end of text. 
                    _ctrlEditBoxProxyPort.SetSelectionStart(tmp.Length - 1);
                }
                #endregion
            }
            catch (System.Exception exp)
            {
                BRARIBEXDebug.LogReg("Msg: {0}", exp.Message);
                BRARIBEXDebug.LogReg("Exception: {0}", exp.ToString());
            }
            
            BRARIBEXDebug.LogReg("[TextChangedProcess]-");
        }

        /// <summary>
        /// Check the input for APN setting
        /// </summary>
        private bool CheckInputOK()
        {
            BRARIBEXDebug.LogReg("[CheckInputOK]+");
            // result stays false unless every step completes. A null country collection, or any
            // exception such as a missing key or a non-bool value in the flag dictionary,
            // therefore reports the input as not OK.
            bool result = false;
            bool flag_APN = false;
            bool flag_userName = false;
            bool flag_Password = false;

            try
            {
                // null check
                if (App.g_CountryItemCollection != null)
                {
                    Dictionary<string, object> Flag_List = App.GetAPNSettingPageInputOKFlag();

                    #region Check the flag is true or not.
                    // A true flag marks the field as required, so it must be non-empty. A false
                    // flag treats the field as satisfied whatever it contains. The same rule
                    // repeats for username and password.
                    if ((bool)Flag_List[App.APN_REPLACE])
                    {
                        #region APN
                        if (!string.IsNullOrEmpty(_ctrlEditBoxAPN.GetText()))
                        {
                            flag_APN = true;
                        }
                        #endregion
                    }
                    else
                    {
                        flag_APN = true;
                    }


                    if ((bool)Flag_List[App.USERNAME_REPLACE])
                    {
                        #region UserName
                        if (!string.IsNullOrEmpty(_ctrlEditBoxUsername.GetText()))
                        {
                            flag_userName = true;
                        }
                        #endregion
                    }
                    else
                    {
                        flag_userName = true;
                    }

                    if ((bool)Flag_List[App.PASSWORD_REPLACE])
                    {
                        #region Password

                        // The password is read through GetPassword rather than GetText, because it
                        // lives in a password box.
                        if (!string.IsNullOrEmpty(_ctrlPasswordBoxPassword.GetPassword()))
                        {
                            flag_Password = true;
                        }
                        #endregion
                    }
                    else
                    {
                        flag_Password = true;
                    }

                    // Proxy address and proxy port are not necessary.
                    if ((bool)Flag_List[App.PROXYADDRESS_REPLACE])
                    {
                        #region Proxy address
                        string.IsNullOrEmpty(_ctrlEditBoxProxyAddress.GetText());
                        #endregion
                    }

                    if ((bool)Flag_List[App.PROXYPORT_REPLACE])
                    {
                        #region Proxy port
                        string.IsNullOrEmpty(_ctrlEditBoxProxyPort.GetText());
                        #endregion
                    }

                    // OK needs all three of APN, username and password to be satisfied. Example:
                    // with flags APN=true, username=false, password=true, an APN of "internet" and
                    // an empty password, the flags end as true, true and false, so the result is
                    // false.
                    if (flag_APN)
                    {
                        if (flag_userName)
                        {
                            if (flag_Password)
                            {
                                result = true;
                            }
                        }
                    }
                    #endregion
                }
                else
                {
                    BRARIBEXDebug.LogReg("[CheckInputOK] App.g_CountryItemCollection is null.");
                }
            }
            catch (System.Exception exp)
            {
                BRARIBEXDebug.LogReg("Msg: {0}", exp.Message);
                BRARIBEXDebug.LogReg("Exception: {0}", exp.ToString());
            }
            BRARIBEXDebug.LogReg("[CheckInputOK]-");
            return result;
        }

        /// <summary>
        /// Setting_InitializeApplicationBar , 註冊control事件與資源綁定
        /// </summary>
        private void InitializeApplicationBar()
        {
            BRARIBEXDebug.LogReg("[InitializeApplicationBar]+");

            try
            {
                // The bar is built only once. If an application bar already exists, the
                // placeholder buttons from the field initializers are kept and no click handlers
                // are attached.
                if (this.ApplicationBar == null)
                {
                    this.ApplicationBar = new ApplicationBar();
                    // The menu is disabled, so the bar offers only the two icon buttons added
                    // below.
                    this.ApplicationBar.IsMenuEnabled = false;

                    _button_ok = new ApplicationBarIconButton(new Uri("/Res/Generic/images/check.png", UriKind.Relative));
                    _button_ok.Text = LocalizedStrings.GetResourceString("AutoTranslated_ok");
                    // OK starts disabled. Only TextChangedProcess enables it, after a change makes
                    // CheckInputOK pass.
                    _button_ok.IsEnabled = false;
                    _button_ok.Click += new EventHandler(button_ok_Click);

                    _button_exit = new ApplicationBarIconButton(new Uri("/Res/Generic/images/close.png", UriKind.Relative));
                    _button_exit.Text = LocalizedStrings.GetResourceString("AutoTranslated_exit");
                    _button_exit.Click += new EventHandler(button_exit_Click);

                    // OK is added first, so it appears before exit on the bar.
                    this.ApplicationBar.Buttons.Add(_button_ok);
                    this.ApplicationBar.Buttons.Add(_button_exit);
                }
            }
            catch (System.Exception exp)
            {
                BRARIBEXDebug.LogReg("Msg: {0}", exp.Message);
                BRARIBEXDebug.LogReg("Exception: {0}", exp.ToString());
            }

            BRARIBEXDebug.LogReg("[InitializeApplicationBar]-");
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            BRARIBEXDebug.LogReg("[OnNavigatedTo]+");
            base.OnNavigatedTo(e);

            // Restores the values saved by Keep_UserInputData the last time the page was left. On
            // a first visit nothing is stored, and the fields keep their initial content.
            Load_UserInputData();

            BRARIBEXDebug.LogReg("[OnNavigatedTo]-");
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            BRARIBEXDebug.LogReg("[OnNavigatedFrom]+");
            base.OnNavigatedFrom(e);

            // Values are saved on every departure, including after OK or exit navigate back, so
            // the next visit starts with the last typed values.
            Keep_UserInputData();

            BRARIBEXDebug.LogReg("[OnNavigatedFrom]-");
        }

        private void Keep_UserInputData()
        {
            BRARIBEXDebug.LogReg("[Keep_UserInputData]+");

            try
            {
                // A new dictionary is built on every save and replaces the stored one under
                // App.USER_INPUT_DATA, so only the latest values are kept.
                Dictionary<string, object> UserInputData = new Dictionary<string, object>();

                // All five values are stored as strings under App keys that Load_UserInputData
                // reads back with the same names.
                UserInputData.Add(App.APN, _ctrlEditBoxAPN.GetText());
                UserInputData.Add(App.USERNAME, _ctrlEditBoxUsername.GetText());
                UserInputData.Add(App.PASSWORD, _ctrlPasswordBoxPassword.GetPassword());
                UserInputData.Add(App.PROXYADDRESS, _ctrlEditBoxProxyAddress.GetText());
                UserInputData.Add(App.PROXYPORT, _ctrlEditBoxProxyPort.GetText());

                Dictionary<string, object> State = PhoneApplicationService.Current.State as Dictionary<string, object>;
                State[App.USER_INPUT_DATA] = UserInputData;
            }
            catch (System.Exception exp)
            {
                BRARIBEXDebug.LogReg("[OnNavigatedTo]Msg: {0}", exp.Message);
                BRARIBEXDebug.LogReg("[OnNavigatedTo]Exception: {0}", exp.ToString());
            }

            BRARIBEXDebug.LogReg("[Keep_UserInputData]+");
        }

        private void Load_UserInputData()
        {
            BRARIBEXDebug.LogReg("[Load_UserInputData]+");

            try
            {
                // Without a stored entry the fields are left as they are. If an entry exists but
                // lacks a key, the indexer throws and the fields after that key stay unchanged,
                // because the exception is only logged.
                if (PhoneApplicationService.Current.State.ContainsKey(App.USER_INPUT_DATA))
                {
                    Dictionary<string, object> UserInputData = PhoneApplicationService.Current.State[App.USER_INPUT_DATA] as Dictionary<string, object>;

                    // The values are set in the same order they were saved, from APN through proxy
                    // port.
                    _ctrlEditBoxAPN.SetText(UserInputData[App.APN] as string);
                    _ctrlEditBoxUsername.SetText(UserInputData[App.USERNAME] as string);
                    _ctrlPasswordBoxPassword.SetPassword(UserInputData[App.PASSWORD] as string);
                    _ctrlEditBoxProxyAddress.SetText(UserInputData[App.PROXYADDRESS] as string);
                    _ctrlEditBoxProxyPort.SetText(UserInputData[App.PROXYPORT] as string);
                }
            }
            catch (System.Exception exp)
            {
                BRARIBEXDebug.LogReg("[OnNavigatedTo]Msg: {0}", exp.Message);
                BRARIBEXDebug.LogReg("[OnNavigatedTo]Exception: {0}", exp.ToString());
            }

            BRARIBEXDebug.LogReg("[Load_UserInputData]-");
        }

        #endregion


        #region Event
        private void button_ok_Click(object sender, EventArgs e)
        {
            BRARIBEXDebug.LogReg("[button_ok_Click]+");

            try
            {
                // With no page to return to, the click does nothing and App.eApplyAPNSetting is
                // left unchanged.
                if (NavigationService.CanGoBack)
                {
                    // Set before GoBack, so the choice is already in place when navigation back
                    // starts. The exit button stores ORIGINIAL_APNSETTING instead.
                    App.eApplyAPNSetting = eAPPLYAPNSETTING.NEW_APNSETTING;

                    NavigationService.GoBack();
                }
            }
            catch (System.Exception exp)
            {
                BRARIBEXDebug.LogReg("Msg: {0}", exp.Message);
                BRARIBEXDebug.LogReg("Exception: {0}", exp.ToString());

            }

            BRARIBEXDebug.LogReg("[button_ok_Click]-");
        }

        private void button_exit_Click(object sender, EventArgs e)
        {
            BRARIBEXDebug.LogReg("[button_exit_Click]+");

            try
            {
                if (NavigationService.CanGoBack)
                {
                    // Exit records that the original settings are kept, then returns the same way
                    // OK does.
                    App.eApplyAPNSetting = eAPPLYAPNSETTING.ORIGINIAL_APNSETTING;

                    NavigationService.GoBack();
                }
            }
            catch (System.Exception exp)
            {
                BRARIBEXDebug.LogReg("exp.Msg {0} ", exp.Message);
            }

            BRARIBEXDebug.LogReg("[button_exit_Click]-");
        }

        private void SettingsPageOrientedChanged(object sender, OrientationChangedEventArgs e)
        {
            BRARIBEXDebug.LogReg("[SettingsPageOrientedChanged]+");

            try
            {
                // The comparison only avoids rewriting an unchanged value. After this step,
                // App.prePageOriented always equals the new orientation.
                if (App.prePageOriented != e.Orientation)
                {
                    App.prePageOriented = e.Orientation;
                }

                // Each divider receives both sender and arguments, while the input boxes take only
                // the arguments. Every control then adjusts its own layout.
                _settingPage.SettingsPageOrientedChanged(sender, e);
                _ctrlDividerPageDescription.OnOrientedChanged(sender, e);

                _ctrlDividerAPN.OnOrientedChanged(sender, e);
                _ctrlEditBoxAPN.OnOrientedChanged(e);

                _ctrlDividerUsername.OnOrientedChanged(sender, e);
                _ctrlEditBoxUsername.OnOrientedChanged(e);

                _ctrlDividerPassword.OnOrientedChanged(sender, e);
                _ctrlPasswordBoxPassword.OnOrientedChanged(e);

                _ctrlDividerProxyAddress.OnOrientedChanged(sender, e);
                _ctrlEditBoxProxyAddress.OnOrientedChanged(e);

                _ctrlDividerProxyPort.OnOrientedChanged(sender, e);
                _ctrlEditBoxProxyPort.OnOrientedChanged(e);


                // Runs after all controls have adjusted, so the page-level positions set there are
                // applied last.
                ControlOrientedChanged_LayoutSetting(e);
            }
            catch (System.Exception exp)
            {
                BRARIBEXDebug.LogReg("Msg: {0}", exp.Message);
                BRARIBEXDebug.LogReg("Exception: {0}", exp.ToString());
            }

            BRARIBEXDebug.LogReg("[SettingsPageOrientedChanged]-");
        }

        private void ControlOrientedChanged_LayoutSetting(OrientationChangedEventArgs e)
        {
            BRARIBEXDebug.LogReg("[ControlOrientedChanged_LayoutSetting]+");

            try
            {
                // The same named elements styled in InitializesettingPage are looked up again on
                // every orientation change rather than kept in fields.
                TextBlock titlePlaceholderText = _settingPage.FindName("Title_placeholder") as TextBlock;
                TextBlock appHeaderName = _settingPage.FindName("App_Header") as TextBlock;
                ScrollViewer textViewer = (ScrollViewer)_settingPage.FindName("itemViewer");

                // Only the two landscape orientations reposition elements: the title and header go
                // back to left 8, as first set in InitializesettingPage, and the item viewer to 0.
                // Portrait changes leave positions to the controls' own handlers.
                if (e.Orientation == PageOrientation.LandscapeLeft || e.Orientation == PageOrientation.LandscapeRight)
                {
                    Canvas.SetLeft(titlePlaceholderText, 8);
                    Canvas.SetLeft(appHeaderName, 8);
                    Canvas.SetLeft(textViewer, 0);
                }
            }
            catch (System.Exception exp)
            {
                BRARIBEXDebug.LogReg("Msg: {0}", exp.Message);
                BRARIBEXDebug.LogReg("Exception: {0}", exp.ToString());
            }

            BRARIBEXDebug.LogReg("[ControlOrientedChanged_LayoutSetting]-");
        }
        #endregion
    }
}
