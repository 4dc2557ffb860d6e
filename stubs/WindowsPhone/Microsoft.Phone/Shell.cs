// Stand-in for the phone's shell: application bar, system tray, app lifecycle service, isolated-storage
// settings (kept under the device root) and XNA's Game.Exit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.Phone;

namespace Microsoft.Phone.Shell
{
    public class ApplicationBar
    {
        public bool IsVisible { get; set; } = true;
        public bool IsMenuEnabled { get; set; } = true;
        public double Opacity { get; set; } = 1.0;
        public IList Buttons { get; } = new List<object>();
        public IList MenuItems { get; } = new List<object>();
    }

    public class ApplicationBarMenuItem
    {
        public string Text { get; set; }
        public bool IsEnabled { get; set; } = true;
        public event EventHandler Click;

        public ApplicationBarMenuItem()
        {
        }

        public ApplicationBarMenuItem(string text)
        {
            Text = text;
        }

        // The host's touch on the item.
        public void RaiseClick()
        {
            if (Click != null)
            {
                Click(this, EventArgs.Empty);
            }
        }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
        public Uri IconUri { get; set; }

        public ApplicationBarIconButton(Uri iconUri)
        {
            IconUri = iconUri;
        }
    }

    public static class SystemTray
    {
        public static void SetIsVisible(DependencyObject element, bool isVisible) { element.m_Attached["SystemTray.IsVisible"] = isVisible; }
        public static bool GetIsVisible(DependencyObject element) { return element.GetAttached("SystemTray.IsVisible", false); }
    }

    public class LaunchingEventArgs : EventArgs { }
    public class ActivatedEventArgs : EventArgs { public bool IsApplicationInstancePreserved { get; internal set; } }
    public class DeactivatedEventArgs : EventArgs { }
    public class ClosingEventArgs : EventArgs { }

    // The app's lifetime object; State lives across Deactivated/Activated.
    public class PhoneApplicationService
    {
        public static PhoneApplicationService Current { get; private set; }

        public IDictionary<string, object> State { get; private set; }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        public PhoneApplicationService()
        {
            Current = this;
            State = PhoneRuntime.Current != null ? PhoneRuntime.Current.State : new Dictionary<string, object>();
        }

        public void RaiseLaunching() { if (Launching != null) Launching(this, new LaunchingEventArgs()); }
        /// <summary>
        /// IsApplicationInstancePreserved stays false on every Activated here; on Windows Phone it
        /// is true when the app returns from being dormant rather than tombstoned.
        /// </summary>
        public void RaiseActivated() { if (Activated != null) Activated(this, new ActivatedEventArgs()); }
        public void RaiseDeactivated() { if (Deactivated != null) Deactivated(this, new DeactivatedEventArgs()); }
        public void RaiseClosing() { if (Closing != null) Closing(this, new ClosingEventArgs()); }
    }
}

namespace System.IO.IsolatedStorage
{
    // Key=value lines in the app's isolated store under the device root.
    public sealed class IsolatedStorageSettings
    {
        private static IsolatedStorageSettings s_Default;
        private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        private readonly string m_strFile;

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                if (PhoneRuntime.Current != null && !PhoneRuntime.Current.IsClosed)
                {
                    return PhoneRuntime.Current.Settings;
                }
                return s_Default ?? (s_Default = new IsolatedStorageSettings("NoApp"));
            }
        }

        internal IsolatedStorageSettings(string strProductId)
        {
            m_strFile = DeviceRoot.Map(@"\Applications\Data\" + strProductId + @"\Data\IsolatedStore\__ApplicationSettings");
            if (File.Exists(m_strFile))
            {
                foreach (string strLine in File.ReadAllLines(m_strFile))
                {
                    int nPos = strLine.IndexOf('=');
                    if (nPos > 0)
                    {
                        // Values come back as the text after the '=', while the phone's settings
                        // keep each value's type, so after a reload TryGetValue<int> returns false
                        // here where the phone's returns the number.
                        m_Values[strLine.Substring(0, nPos)] = strLine.Substring(nPos + 1);
                    }
                }
            }
        }

        public int Count { get { return m_Values.Count; } }
        public object this[string key] { get { return m_Values[key]; } set { m_Values[key] = value; } }
        public bool Contains(string key) { return m_Values.ContainsKey(key); }
        public void Add(string key, object value) { m_Values.Add(key, value); }
        public bool Remove(string key) { return m_Values.Remove(key); }

        public bool TryGetValue<T>(string key, out T value)
        {
            object stored;
            if (m_Values.TryGetValue(key, out stored) && stored is T)
            {
                value = (T)stored;
                return true;
            }
            value = default(T);
            return false;
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(m_strFile));
            File.WriteAllLines(m_strFile, m_Values.Select(pair => pair.Key + "=" + pair.Value));
        }
    }
}

namespace Microsoft.Xna.Framework
{
    public class Game
    {
        // Asks the phone to close the app.
        public void Exit()
        {
            if (PhoneRuntime.Current != null)
            {
                PhoneRuntime.Current.RequestExit();
            }
        }
    }
}
