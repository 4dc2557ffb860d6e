// Stand-in for the phone's frame, pages, navigation, orientation and web browser.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone;
using Microsoft.Phone.Shell;

namespace System.Windows.Navigation
{
    public enum NavigationMode { New, Back, Forward, Refresh, Reset }

    public class NavigationEventArgs : EventArgs
    {
        public Uri Uri { get; private set; }
        public object Content { get; private set; }
        public NavigationMode NavigationMode { get; private set; }

        public NavigationEventArgs(Uri uri, object content, NavigationMode mode = NavigationMode.New)
        {
            Uri = uri;
            Content = content;
            NavigationMode = mode;
        }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

    public class NavigationFailedEventArgs : EventArgs
    {
        public Uri Uri { get; internal set; }
        public Exception Exception { get; internal set; }
        public bool Handled { get; set; }
    }

    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public sealed class NavigationContext
    {
        public IDictionary<string, string> QueryString { get; } = new Dictionary<string, string>();
    }

    public sealed class NavigationService
    {
        private readonly Microsoft.Phone.Controls.PhoneApplicationFrame m_Frame;

        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame)
        {
            m_Frame = frame;
        }

        public Uri CurrentSource { get { return m_Frame.CurrentSource; } }
        public Uri Source { get { return m_Frame.Source; } }
        public bool CanGoBack { get { return m_Frame.CanGoBack; } }

        public bool Navigate(Uri source)
        {
            return m_Frame.Navigate(source);
        }

        public void GoBack()
        {
            m_Frame.GoBack();
        }
    }
}

namespace Microsoft.Phone.Controls
{
    [Flags]
    public enum PageOrientation { None = 0, Portrait = 1, Landscape = 2, PortraitUp = 5, PortraitDown = 9, LandscapeLeft = 18, LandscapeRight = 34 }

    public enum SupportedPageOrientation { Portrait = 1, Landscape = 2, PortraitOrLandscape = 3 }

    public class OrientationChangedEventArgs : EventArgs
    {
        public PageOrientation Orientation { get; private set; }

        public OrientationChangedEventArgs(PageOrientation orientation)
        {
            Orientation = orientation;
        }
    }

    public class PhoneApplicationPage : Page
    {
        public ApplicationBar ApplicationBar { get; set; }
        public PageOrientation Orientation { get; set; } = PageOrientation.PortraitUp;
        public SupportedPageOrientation SupportedOrientations { get; set; } = SupportedPageOrientation.Portrait;
        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;
        internal bool m_bShown;

        // Does not raise OrientationChanged: the phone raises it on a rotation.
        protected virtual void OnOrientationChanged(OrientationChangedEventArgs e)
        {
        }

        /// <summary>
        /// Empty here, and the page has no BackKeyPress event, so only an override sees the key;
        /// the Windows Phone page raises BackKeyPress from this method.
        /// </summary>
        protected virtual void OnBackKeyPress(CancelEventArgs e)
        {
        }

        internal void PressBack(CancelEventArgs e)
        {
            OnBackKeyPress(e);
        }

        internal bool Supports(PageOrientation orientation)
        {
            return ((int)orientation & (int)SupportedOrientations & 3) != 0;
        }

        // A page that does not support the orientation keeps its own and is only told of the turn.
        internal void Rotate(PageOrientation orientation)
        {
            OrientationChangedEventArgs e = new OrientationChangedEventArgs(orientation);
            OnOrientationChanged(e);
            if (!Supports(orientation))
            {
                return;
            }
            Orientation = orientation;
            // The event is raised even when an override of OnOrientationChanged leaves out the
            // base call, unlike on Windows Phone, where the base method is what raises it.
            if (OrientationChanged != null)
            {
                OrientationChanged(this, e);
            }
        }
    }

    // Finds a page by the x:Class of its embedded XAML, keeps the back stack; navigation runs on the dispatcher.
    public class PhoneApplicationFrame : ContentControl
    {
        private readonly List<KeyValuePair<Uri, PhoneApplicationPage>> m_BackStack = new List<KeyValuePair<Uri, PhoneApplicationPage>>();
        private readonly NavigationService m_NavigationService;

        public Uri CurrentSource { get; private set; }
        public Uri Source { get; private set; }
        public PageOrientation Orientation { get; private set; } = PageOrientation.PortraitUp;
        public event NavigatedEventHandler Navigated;
        public event NavigationFailedEventHandler NavigationFailed;
        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;

        public PhoneApplicationFrame()
        {
            m_NavigationService = new NavigationService(this);
            if (PhoneRuntime.Current != null && PhoneRuntime.Current.Frame == null)
            {
                PhoneRuntime.Current.Frame = this;
            }
        }

        public bool CanGoBack
        {
            get { return m_BackStack.Count > 0; }
        }

        // The addresses behind the current page, oldest first (kept by the phone across tombstoning).
        public IEnumerable<Uri> BackStackAddresses
        {
            get { return m_BackStack.Select(entry => entry.Key).ToList(); }
        }

        public void RestoreBackStack(IEnumerable<Uri> addresses)
        {
            foreach (Uri address in addresses)
            {
                m_BackStack.Add(new KeyValuePair<Uri, PhoneApplicationPage>(address, null));
            }
        }

        public bool Navigate(Uri source)
        {
            PhoneRuntime.Current.Post(() => Show(source, null, NavigationMode.New));
            return true;
        }

        public void GoBack()
        {
            if (!CanGoBack)
            {
                throw new InvalidOperationException("No entries in the back stack.");
            }
            PhoneRuntime.Current.Post(GoBackNow);
        }

        private void GoBackNow()
        {
            if (CanGoBack)
            {
                KeyValuePair<Uri, PhoneApplicationPage> entry = m_BackStack[m_BackStack.Count - 1];
                m_BackStack.RemoveAt(m_BackStack.Count - 1);
                Show(entry.Key, entry.Value, NavigationMode.Back);
            }
        }

        // The hardware Back key: the page may cancel; else back, or the app closes on its first page.
        public void PressBack()
        {
            PhoneApplicationPage page = Content as PhoneApplicationPage;
            CancelEventArgs e = new CancelEventArgs();
            if (page != null)
            {
                page.PressBack(e);
            }
            if (e.Cancel || PhoneRuntime.Current.ExitRequested)
            {
                return;
            }
            if (CanGoBack)
            {
                GoBackNow();
            }
            else
            {
                PhoneRuntime.Current.RequestExit();
            }
        }

        // The app leaves the screen (Start key): its page is navigated from.
        public void Suspend()
        {
            PhoneApplicationPage page = Content as PhoneApplicationPage;
            if (page != null)
            {
                page.NavigatedFrom(new NavigationEventArgs(new Uri("app://external/"), null));
            }
        }

        // The device turned: the page follows when it supports the orientation, and the frame raises the event.
        public void Rotate(PageOrientation orientation)
        {
            PhoneRuntime.Current.DeviceOrientation = orientation;
            PhoneApplicationPage page = Content as PhoneApplicationPage;
            if (page == null)
            {
                return;
            }
            page.Rotate(orientation);
            if (page.Supports(orientation))
            {
                Orientation = orientation;
                if (OrientationChanged != null)
                {
                    OrientationChanged(this, new OrientationChangedEventArgs(orientation));
                }
            }
        }

        private void Show(Uri source, PhoneApplicationPage page, NavigationMode mode)
        {
            try
            {
                if (page == null)
                {
                    page = CreatePage(source);
                }
            }
            catch (Exception e)
            {
                Exception inner = (e is TargetInvocationException && e.InnerException != null) ? e.InnerException : e;
                NavigationFailedEventArgs failed = new NavigationFailedEventArgs { Uri = source, Exception = inner };
                if (NavigationFailed != null)
                {
                    NavigationFailed(this, failed);
                }
                if (!failed.Handled)
                {
                    throw inner;
                }
                return;
            }
            PhoneApplicationPage old = Content as PhoneApplicationPage;
            NavigationEventArgs args = new NavigationEventArgs(source, page, mode);
            Uri oldSource = CurrentSource;
            CurrentSource = source;
            Source = source;
            if (old != null)
            {
                old.NavigatedFrom(args);
                old.m_bShown = false;
                if (mode == NavigationMode.New)
                {
                    m_BackStack.Add(new KeyValuePair<Uri, PhoneApplicationPage>(oldSource, old));
                }
            }
            page.NavigationService = m_NavigationService;
            page.NavigationContext = new NavigationContext();
            string strQuery = source.OriginalString.Contains('?') ? source.OriginalString.Substring(source.OriginalString.IndexOf('?') + 1) : "";
            foreach (string strPair in strQuery.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = strPair.Split(new char[] { '=' }, 2);
                page.NavigationContext.QueryString[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : "";
            }
            Content = page;
            if (Navigated != null)
            {
                Navigated(this, args);
            }
            page.NavigatedTo(args);
            PageOrientation device = PhoneRuntime.Current.DeviceOrientation;
            if (((int)device & 3) != ((int)page.Orientation & 3) && page.Supports(device))
            {
                page.Rotate(device);
            }
        }

        // Loaded when a page is shown, then LayoutUpdated: one layout pass.
        internal void LayoutPass()
        {
            PhoneApplicationPage page = Content as PhoneApplicationPage;
            if (page == null)
            {
                return;
            }
            if (!page.m_bShown)
            {
                page.m_bShown = true;
                page.RaiseLoaded();
            }
            page.RaiseLayoutUpdated();
        }

        // "/Page.xaml?query" in the app's assembly, or "/Assembly;component/Page.xaml".
        private static PhoneApplicationPage CreatePage(Uri source)
        {
            string strPath = source.OriginalString.Split('?')[0].TrimStart('/');
            Assembly appAssembly = PhoneRuntime.Current.Application.GetType().Assembly;
            Assembly assembly = appAssembly;
            int nPos = strPath.IndexOf(";component/", StringComparison.Ordinal);
            if (nPos >= 0)
            {
                assembly = XamlLoader.FindAssembly(appAssembly, strPath.Substring(0, nPos));
                strPath = strPath.Substring(nPos + ";component/".Length);
            }
            // The folder part of the address is dropped, so "/Views/A.xaml" and "/A.xaml" both
            // load the resource named A.xaml; Windows Phone resolves the whole path.
            Stream stream = assembly.GetManifestResourceStream(Path.GetFileName(strPath));
            if (stream == null)
            {
                throw new InvalidOperationException("No XAML at " + source.OriginalString);
            }
            string strClass;
            using (stream)
            {
                strClass = (string)XElement.Load(stream).Attribute(XamlLoader.XamlNamespace + "Class");
            }
            return (PhoneApplicationPage)Activator.CreateInstance(assembly.GetType(strClass, true));
        }
    }

    public class NavigatingEventArgs : EventArgs
    {
        public Uri Uri { get; internal set; }
        public bool Cancel { get; set; }
    }

    // No network and no rendering: Navigate raises Navigating then Navigated and keeps the address.
    public class WebBrowser : Control
    {
        /// <summary>
        /// Only Navigate can change Source here; on Windows Phone, Source is a settable property,
        /// and setting it navigates.
        /// </summary>
        public Uri Source { get; private set; }
        public event EventHandler<NavigatingEventArgs> Navigating;
        public event EventHandler<NavigationEventArgs> Navigated;
        public event NavigationFailedEventHandler NavigationFailed;

        public void Navigate(Uri uri)
        {
            NavigatingEventArgs e = new NavigatingEventArgs { Uri = uri };
            if (Navigating != null)
            {
                Navigating(this, e);
            }
            if (e.Cancel)
            {
                return;
            }
            Source = uri;
            if (Navigated != null)
            {
                // Navigated comes at once, inside Navigate, and NavigationFailed is never raised;
                // the phone's browser raises these later, once the page has loaded or failed to
                // load.
                Navigated(this, new NavigationEventArgs(uri, null));
            }
        }
    }
}
