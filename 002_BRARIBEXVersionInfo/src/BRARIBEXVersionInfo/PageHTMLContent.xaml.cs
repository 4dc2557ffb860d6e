/*
 * Loads a fixed support web address into the browser control when the page loads. While a
 * navigation is in progress, an indeterminate progress bar is shown. Navigating turns the bar on.
 * Navigated and NavigationFailed both turn it off and show the browser, so a failed load still
 * reveals the browser instead of leaving the bar running.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;


namespace BRARIBEX.VersionInfo
{
    public partial class PageHTMLContent : PhoneApplicationPage
    {
        public PageHTMLContent()
        {
            InitializeComponent();

            Loaded += new RoutedEventHandler(OnLoaded);
        }

        /// <summary>
        /// The handlers are attached here and not in the constructor. If Loaded fires again, each
        /// handler is attached a second time and the address is requested again.
        /// </summary>
        public void OnLoaded(Object sender, RoutedEventArgs e)
        {
            browser.Navigating += new EventHandler<NavigatingEventArgs>(BrowserNavigating);
            browser.Navigated += new EventHandler<System.Windows.Navigation.NavigationEventArgs>(BrowserNavigated);
            browser.NavigationFailed += new System.Windows.Navigation.NavigationFailedEventHandler(BrowserNavigationFailed);

            browser.Navigate(new Uri("http://support.example/www/CS_Mail.aspx"));
        }

        private void BrowserNavigated(Object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            ShowProgressBar(false);
            ShowBrowser(true);
        }

        private void BrowserNavigating(Object sender, NavigatingEventArgs e)
        {
            ShowProgressBar(true);
        }

        private void BrowserNavigationFailed(Object sender, System.Windows.Navigation.NavigationFailedEventArgs e)
        {
            ShowProgressBar(false);
            ShowBrowser(true);
        }

        public void ShowBrowser(bool show)
        {
            browser.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        public void ShowProgressBar(bool show)
        {
            progressBar.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            // Clearing IsIndeterminate together with hiding the bar stops its animation while it
            // is collapsed.
            progressBar.IsIndeterminate = show;
        }
    }
}
