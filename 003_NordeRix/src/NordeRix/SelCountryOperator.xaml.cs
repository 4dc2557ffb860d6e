/*
 * Lets the user pick a country and one of its operators by hand, then applies that choice. The
 * constructor builds two select buttons and an application bar with OK and exit. Each select
 * button opens CountryPage or OperatorPage. The choice itself lives in static fields on App, and
 * OnNavigatedTo copies them into the buttons on every arrival. OK either opens APNSettingPage or
 * goes straight to ProvisioningProcess, which provisions and then opens CSFinishedPage.
 * OnNavigatedTo also runs ProvisioningProcess whenever App.eApplyAPNSetting holds one of two
 * values, so provisioning can start on arrival without OK being tapped.
 */
using System;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using BRARIBEX.Common.Controls;

namespace NordeRix
{
    /// <summary>
    /// Manual select: any country of the database and one of its operators.
    /// </summary>
    public partial class SelCountryOperator : PhoneApplicationPage
    {
        /// <summary>
        /// The sub text is a fixed localized label, and the main text is the current value from
        /// App, set in OnNavigatedTo. Tapping the button opens the page that picks that value.
        /// </summary>
        private CompCtrlSelectButton CompCtrlCountryButton = new CompCtrlSelectButton();
        private CompCtrlSelectButton CompCtrlOperatorButton = new CompCtrlSelectButton();

        public SelCountryOperator()
        {
            BRARIBEXDebug.LogReg("[SelCountryOperator]+");
            try
            {
                InitializeComponent();
                ApplicationTitle.Text = LocalizedStrings.GetResourceString("AutoTranslated_AppTitle_SETTINGS");
                PageTitle.Text = LocalizedStrings.GetResourceString("AutoTranslated_AppTitle").ToLower();

                CompCtrlCountryButton.SetSubText(LocalizedStrings.GetResourceString("AutoTranslated_CountryLabel"));
                CompCtrlCountryButton.Click += (sender, e) => NavigationService.Navigate(new Uri("/CountryPage.xaml", UriKind.Relative));
                CompCtrlOperatorButton.SetSubText(LocalizedStrings.GetResourceString("AutoTranslated_OperatorLabel"));
                CompCtrlOperatorButton.Click += (sender, e) => NavigationService.Navigate(new Uri("/OperatorPage.xaml", UriKind.Relative));
                StackPanel1.Children.Add(CompCtrlCountryButton);
                StackPanel1.Children.Add(CompCtrlOperatorButton);

                // The bar is built in code, so its button texts come from the localized strings.
                // OK goes to button_ok_Click, and exit calls CommonAPI.ExitAP.
                ApplicationBar = new ApplicationBar();
                ApplicationBarIconButton button_ok = new ApplicationBarIconButton(new Uri("/Res/Generic/images/check.png", UriKind.RelativeOrAbsolute));
                button_ok.Text = LocalizedStrings.GetResourceString("AutoTranslated_ok");
                button_ok.Click += new EventHandler(this.button_ok_Click);
                ApplicationBarIconButton button_exit = new ApplicationBarIconButton(new Uri("/Res/Generic/images/close.png", UriKind.RelativeOrAbsolute));
                button_exit.Text = LocalizedStrings.GetResourceString("AutoTranslated_exit");
                button_exit.Click += (sender, e) => CommonAPI.ExitAP();
                ApplicationBar.Buttons.Add(button_ok);
                ApplicationBar.Buttons.Add(button_exit);

                // CountryPage marks and compares the country by App.selectedindex
                App.selectedindex = App.g_CountryItemCollection.FindIndex(item => item.DisplayName == App.selectedCountry);
            }
            catch (Exception e)
            {
                // Any failure while building the page is only logged, so the constructor never
                // throws and whatever was set up before the failure stays.
                BRARIBEXDebug.LogReg("Msg: {0}", e.Message);
                BRARIBEXDebug.LogReg("Exception: {0}", e.ToString());
            }
            BRARIBEXDebug.LogReg("[SelCountryOperator]-");
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            BRARIBEXDebug.LogReg("[OnNavigatedTo]+");
            base.OnNavigatedTo(e);
            // This refreshes on every arrival, so a value picked on CountryPage or OperatorPage
            // shows once this page is shown again.
            CompCtrlCountryButton.SetText(App.selectedCountry);
            CompCtrlOperatorButton.SetText(App.selectedOperator);
            // Provisioning runs here for either of these two values without OK being tapped. Any
            // other value only shows the choice.
            if ((eAPPLYAPNSETTING.ORIGINIAL_APNSETTING == App.eApplyAPNSetting) ||
                (eAPPLYAPNSETTING.NEW_APNSETTING == App.eApplyAPNSetting))
            {
                ProvisioningProcess();
            }
            BRARIBEXDebug.LogReg("[OnNavigatedTo]-");
        }

        private void button_ok_Click(object sender, EventArgs e)
        {
            BRARIBEXDebug.LogReg("[button_ok_Click]+");
            try
            {
                // IsPopAPNSetting decides from the operator list and the chosen operator whether
                // APNSettingPage comes first. When it returns false, provisioning starts at once.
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
                // After a failure there is no navigation, so the page stays as it is.
                BRARIBEXDebug.LogReg("Msg: {0}", e2.Message);
                BRARIBEXDebug.LogReg("Exception: {0}", e2.ToString());
            }
            BRARIBEXDebug.LogReg("[button_ok_Click]-");
        }

        private void ProvisioningProcess()
        {
            BRARIBEXDebug.LogReg("[ProvisioningProcess]+");
            // The order matters: DoProvision must return before the page moves to CSFinishedPage.
            // If DoProvision throws, no navigation happens. From button_ok_Click that exception is
            // logged, while OnNavigatedTo has no catch around this call.
            App.g_CountryItemCollection.DoProvision(App.GetInfo.GetCID(), App.g_OperatorItemCollection, App.selectedOperator, App.eApplyAPNSetting);
            NavigationService.Navigate(new Uri("/CSFinishedPage.xaml", UriKind.Relative));
            BRARIBEXDebug.LogReg("[ProvisioningProcess]-");
        }
    }
}
