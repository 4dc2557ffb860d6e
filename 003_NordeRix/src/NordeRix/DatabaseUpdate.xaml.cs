/*
 * Defines a database-update settings page that fills its title, option labels and button text from
 * localized resources, with an optional application bar of OK, exit and menu entries. It also
 * defines CountryDataCollection, the list of country display names that the country page binds to.
 * That collection copies names from App.g_CountryItemCollection at construction, so it must be
 * created after that collection is loaded and does not follow later changes.
 */
#define HTCDEBUG
using System;
using System.Windows;
using Microsoft.Phone.Controls;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Microsoft.Phone.Shell;
using BRARIBEX.Debug.Log;
using BRARIBEX.DeviceInfo;


namespace NordeRix
{
    public partial class DatabaseUpdate : PhoneApplicationPage
    {
        /// <summary>
        /// Holds three fixed schedule labels that, unlike the page's other text, are not taken from
        /// resources.
        /// </summary>
        public class UpdatescheduleDataCollection : ObservableCollection<string>
        {

            public UpdatescheduleDataCollection()
            {
                this.Add("1 day");
                this.Add("1 month");
                this.Add("1 year");
            }
        }

        public DatabaseUpdate()
        {
            InitializeComponent();
            // Runs after InitializeComponent, because the named text elements it sets exist only
            // once the XAML is loaded.
            InitializePageString();
        }
        private void InitializePageString()
        {
            ApplicationTitle.Text = LocalizedStrings.GetResourceString("AutoTranslated_DatabaseUpdate");
            PageTitle.Text = LocalizedStrings.GetResourceString("AutoTranslated_AppTitle");


            Updateoptions.Text = LocalizedStrings.GetResourceString("AutoTranslated_UpdateOptionLabel");
            RadioButton1TextBlock.Text = LocalizedStrings.GetResourceString("AutoTranslated_UpdateCurOperator");
            RadioButton2TextBlock.Text = LocalizedStrings.GetResourceString("AutoTranslated_UpdateAllOperators");                       
            BtnDBupdateManually.Content = LocalizedStrings.GetResourceString("AutoTranslated_UpdateButton");
        }

        private void InitializeApplicationBar()
        {
            BRARIBEXDebug.LogReg("[InitializeApplicationBar]+");

            try
            {
                // Replaces any existing application bar with a new one.
                this.ApplicationBar = new ApplicationBar();
                this.ApplicationBar.IsVisible = true;
                this.ApplicationBar.IsMenuEnabled = true;
                this.ApplicationBar.Opacity = 1.0;
                // Icon paths are relative URIs into the app package.
                ApplicationBarIconButton btnOk = new ApplicationBarIconButton(new Uri("/Res/Generic/images/check.png", UriKind.Relative));
                btnOk.Text = LocalizedStrings.GetResourceString("AutoTranslated_ok");
                btnOk.Click += new EventHandler(this.button_ok_Click);

                ApplicationBarIconButton btnExit = new ApplicationBarIconButton(new Uri("/Res/Generic/images/close.png", UriKind.Relative));
                btnExit.Text = LocalizedStrings.GetResourceString("AutoTranslated_exit");
                btnExit.Click += new EventHandler(this.button_exit_Click);

                this.ApplicationBar.Buttons.Add(btnOk);
                this.ApplicationBar.Buttons.Add(btnExit);
                ApplicationBarMenuItem menuItemdatabase = new ApplicationBarMenuItem("dadabase update");
                menuItemdatabase.Click += new EventHandler(this.database_update_Click);
                ApplicationBarMenuItem menuItemMulti = new ApplicationBarMenuItem("Go to MultipleConnection");

                this.ApplicationBar.MenuItems.Add(menuItemdatabase);
                this.ApplicationBar.MenuItems.Add(menuItemMulti);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, not the stack trace.
                BRARIBEXDebug.LogReg("Excepion={0}", ex.Message);
            }

            BRARIBEXDebug.LogReg("[InitializeApplicationBar]-");
        }
        private void button_ok_Click(object sender, EventArgs e)
        {
        }


        private void button_exit_Click(object sender, EventArgs e)
        {
        }
        private void database_update_Click(object sender, EventArgs e)
        {

        }
        private void button1_Click(object sender, RoutedEventArgs e)
        {
        }
        private void DBupdate_manually_Click(object sender, RoutedEventArgs e)
        {
        }
    }

    public class CountryDataCollection : ObservableCollection<string>
    {
        public CountryDataCollection()
        {
            // Reads the shared static once; a null or empty collection yields an empty list plus a
            // log entry rather than an exception.
            CCountryItemCollection countryCollection = App.g_CountryItemCollection;
            if (null != countryCollection && 0 < countryCollection.Count)
            {
                foreach (CCountryItem item in countryCollection)
                {
                    // Copies only display names, so selection indices in this list match indices
                    // in the country collection.
                    this.Add(item.DisplayName);
                }
            }
            else
            {
                BRARIBEXDebug.LogReg("[CountryDataCollection]: App.g_CountryItemCollection is null or have no item");
            }
        }
    }
}
