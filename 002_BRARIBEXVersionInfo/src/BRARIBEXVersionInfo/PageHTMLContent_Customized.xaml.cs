/*
 * Works like the standard support page, except that it rotates the layout root itself when the
 * orientation changes. For each handled orientation it sets the browser to a portrait size
 * (480x800) or a landscape size (800x480), then applies a group that rotates and then translates
 * the layout root. An orientation that matches none of the three names keeps the previous size and
 * transform.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Phone.Controls;


namespace BRARIBEX.VersionInfo
{
    public partial class PageHTMLContent_Customized : PhoneApplicationPage
    {
        public PageHTMLContent_Customized()
        {
            InitializeComponent();

            Loaded += new RoutedEventHandler(OnLoaded);
        }

        /// <summary>
        /// Transforms in a TransformGroup apply in order: first the rotation about the root's
        /// top-left corner, then the shift that brings the rotated content back on screen.
        /// </summary>
        protected override void OnOrientationChanged(OrientationChangedEventArgs e)
        {
            // The enum name is compared as a string, so only these exact names match; values such
            // as Portrait or Landscape fall through and nothing changes.
            if (e.Orientation.ToString() == "PortraitUp")
            {
                browser.Height = 800;
                browser.Width = 480;

                RotateTransform rotate = new RotateTransform();
                TranslateTransform move = new TranslateTransform();
                TransformGroup transforms = new TransformGroup();

                // Zero rotation and zero shift restore the layout without any transform.
                move.X = 0;
                rotate.Angle = 0;

                transforms.Children.Add(rotate);
                transforms.Children.Add(move);
                LayoutRoot.RenderTransform = transforms;
            }
            else if (e.Orientation.ToString() == "LandscapeLeft")
            {
                browser.Height = 480;
                browser.Width = 800;

                RotateTransform rotate = new RotateTransform();
                TranslateTransform move = new TranslateTransform();
                TransformGroup transforms = new TransformGroup();

                // A 90-degree clockwise turn about the top-left corner maps the 800x480 browser to
                // x from -480 to 0 and y from 0 to 800; shifting X by 480 moves it to 0..480.
                move.X = 480;
                rotate.Angle = 90;

                transforms.Children.Add(rotate);
                transforms.Children.Add(move);
                LayoutRoot.RenderTransform = transforms;
            }
            else if (e.Orientation.ToString() == "LandscapeRight")
            {
                browser.Height = 480;
                browser.Width = 800;

                RotateTransform rotate = new RotateTransform();
                TranslateTransform move = new TranslateTransform();
                TransformGroup transforms = new TransformGroup();

                // A -90-degree turn maps the browser to x from 0 to 480 and y from -800 to 0;
                // shifting Y by 800 moves it to 0..800.
                move.Y = 800;
                rotate.Angle = -90;

                transforms.Children.Add(rotate);
                transforms.Children.Add(move);
                LayoutRoot.RenderTransform = transforms;
            }
        }

        /// <summary>
        /// The handlers are attached on each Loaded, as on the standard page, so a second Loaded
        /// attaches them twice and requests the address again.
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

        /// <summary>
        /// A failed load still hides the bar and shows the browser, so the page never stays on the
        /// progress indicator.
        /// </summary>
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
