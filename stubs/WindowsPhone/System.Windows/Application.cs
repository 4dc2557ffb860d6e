// Stand-in for Silverlight's Application, Deployment, MessageBox and dispatcher on the phone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Phone;

namespace System.Windows
{
    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public Exception ExceptionObject { get; private set; }
        public bool Handled { get; set; }

        public ApplicationUnhandledExceptionEventArgs(Exception exception)
        {
            ExceptionObject = exception;
        }
    }

    public class Application
    {
        public static Application Current { get; private set; }

        public ResourceDictionary Resources { get; set; }
        public UIElement RootVisual { get; set; }
        public IList ApplicationLifetimeObjects { get; } = new List<object>();

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public Application()
        {
            Current = this;
            Resources = CreatePhoneTheme();
            if (PhoneRuntime.Current != null)
            {
                PhoneRuntime.Current.Application = this;
            }
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }

        // True when the app's handler marked the exception handled.
        internal bool RaiseUnhandledException(Exception exception)
        {
            ApplicationUnhandledExceptionEventArgs args = new ApplicationUnhandledExceptionEventArgs(exception);
            if (UnhandledException != null)
            {
                UnhandledException(this, args);
            }
            return args.Handled;
        }

        // The phone's dark theme.
        private static ResourceDictionary CreatePhoneTheme()
        {
            ResourceDictionary theme = new ResourceDictionary();
            theme["PhoneFontFamilyNormal"] = new FontFamily("Segoe WP");
            theme["PhoneFontFamilySemiLight"] = new FontFamily("Segoe WP SemiLight");
            theme["PhoneFontSizeNormal"] = 20.0;
            theme["PhoneForegroundBrush"] = new SolidColorBrush(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF));
            theme["PhoneBackgroundBrush"] = new SolidColorBrush(Color.FromArgb(0xFF, 0x00, 0x00, 0x00));
            theme["PhoneChromeBrush"] = new SolidColorBrush(Color.FromArgb(0xFF, 0x1F, 0x1F, 0x1F));
            // These styles have no setters, and the theme holds only these keys, so a page that
            // asks for another phone resource, such as PhoneAccentBrush, finds nothing here; the
            // phone's theme defines many more.
            theme["PhoneTextNormalStyle"] = new Style { TargetType = typeof(System.Windows.Controls.TextBlock) };
            theme["PhoneTextTitle1Style"] = new Style { TargetType = typeof(System.Windows.Controls.TextBlock) };
            return theme;
        }
    }

    public class Deployment
    {
        public static Deployment Current { get; } = new Deployment();

        public Dispatcher Dispatcher
        {
            get { return PhoneRuntime.Current != null ? PhoneRuntime.Current.Dispatcher : new Dispatcher(null); }
        }
    }

    public enum MessageBoxButton { OK, OKCancel }

    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    // Shows the box to the host and waits for its answer.
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            return PhoneRuntime.Current != null ? PhoneRuntime.Current.ShowMessageBox(messageBoxText, caption, button) : MessageBoxResult.None;
        }
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        private readonly PhoneRuntime m_Runtime;

        internal Dispatcher(PhoneRuntime runtime)
        {
            m_Runtime = runtime;
        }

        // May be called from any thread; the work runs on the UI thread.
        public void BeginInvoke(Action action)
        {
            if (m_Runtime != null)
            {
                m_Runtime.Post(action);
            }
            else
            {
                // Without a runtime, the action runs at once on the calling thread, and no
                // DispatcherOperation is returned; Silverlight's BeginInvoke queues the action for
                // the UI thread and returns one.
                action();
            }
        }

        public void BeginInvoke(Delegate method, params object[] args)
        {
            BeginInvoke(() => method.DynamicInvoke(args));
        }

        public bool CheckAccess()
        {
            return m_Runtime == null || m_Runtime.IsUiThread;
        }
    }

    // Ticks on the UI thread while the host lets (virtual) time pass.
    public class DispatcherTimer
    {
        internal TimeSpan m_Due;
        private PhoneRuntime m_Runtime;

        public TimeSpan Interval { get; set; }
        public bool IsEnabled { get; private set; }
        public event EventHandler Tick;

        public void Start()
        {
            m_Runtime = PhoneRuntime.Current;
            IsEnabled = true;
            // Without a runtime, the timer reports IsEnabled but never ticks, whereas a
            // Silverlight timer ticks each Interval.
            if (m_Runtime != null)
            {
                m_Runtime.AddTimer(this);
            }
        }

        public void Stop()
        {
            IsEnabled = false;
            if (m_Runtime != null)
            {
                m_Runtime.RemoveTimer(this);
            }
        }

        internal void RaiseTick()
        {
            if (IsEnabled && Tick != null)
            {
                Tick(this, EventArgs.Empty);
            }
        }
    }
}
