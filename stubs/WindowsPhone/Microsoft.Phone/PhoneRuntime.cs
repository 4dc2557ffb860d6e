// Stand-in for the phone's app model: one running app with its UI thread, dispatcher queue, timers on a
// virtual clock, message boxes answered by the host, and the app's end (Game.Exit, Back, a crash).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone
{
    public class MessageBoxRequest
    {
        public string Text { get; internal set; }
        public string Caption { get; internal set; }
        public MessageBoxButton Button { get; internal set; }
        internal MessageBoxResult m_Result;
        internal readonly ManualResetEventSlim m_Answered = new ManualResetEventSlim(false);
    }

    public sealed class PhoneRuntime
    {
        public static PhoneRuntime Current { get; private set; }

        private readonly object m_Sync = new object();
        private readonly Queue<Action> m_Queue = new Queue<Action>();
        private readonly List<DispatcherTimer> m_Timers = new List<DispatcherTimer>();
        private readonly Thread m_UiThread;
        private bool m_bBusy;
        private bool m_bDirty;
        private IsolatedStorageSettings m_Settings;

        public string ProductId { get; private set; }
        public Dictionary<string, object> State { get; private set; }
        public Dispatcher Dispatcher { get; private set; }
        public Application Application { get; internal set; }
        public PhoneApplicationFrame Frame { get; internal set; }
        public PageOrientation DeviceOrientation { get; internal set; } = PageOrientation.PortraitUp;
        public TimeSpan Now { get; private set; }
        public MessageBoxRequest OpenMessageBox { get; private set; }
        public bool ExitRequested { get; private set; }
        public bool IsClosed { get; private set; }
        public string ClosedReason { get; private set; }
        public int QuietMilliseconds { get; set; } = 250;

        public PhoneRuntime(string strProductId, Dictionary<string, object> state)
        {
            ProductId = strProductId;
            State = state ?? new Dictionary<string, object>();
            Dispatcher = new Dispatcher(this);
            Current = this;
            m_UiThread = new Thread(RunUiThread) { IsBackground = true, Name = "UI" };
            // The phone's language: Device.ini's Language, en-US where the key is missing.
            string strLanguage = DeviceRoot.Get("Language");
            CultureInfo culture = new CultureInfo(strLanguage == "" ? "en-US" : strLanguage);
            m_UiThread.CurrentUICulture = culture;
            m_UiThread.CurrentCulture = culture;
            m_UiThread.Start();
        }

        public bool IsUiThread
        {
            get { return Thread.CurrentThread == m_UiThread; }
        }

        internal IsolatedStorageSettings Settings
        {
            get { return m_Settings ?? (m_Settings = new IsolatedStorageSettings(ProductId)); }
        }

        public void Post(Action action)
        {
            lock (m_Sync)
            {
                if (!IsClosed)
                {
                    m_Queue.Enqueue(action);
                    Monitor.PulseAll(m_Sync);
                }
            }
        }

        // The host's input: runs on the UI thread, then waits until the app is idle again.
        public void Invoke(Action action)
        {
            Post(action);
            Settle();
        }

        // Waits until the queue is empty and nothing new came for a quiet while (work posted by the
        // app's own threads), running a layout pass (Loaded, LayoutUpdated) after each burst of work.
        public void Settle()
        {
            // Silverlight lays out on its own render cycle, but here layout runs only as a queued
            // LayoutPass after a burst of app work. So Loaded and LayoutUpdated fire only inside
            // Settle. The wait for quiet uses real time, and after 50 rounds Settle returns even
            // if work keeps coming.
            for (int nRound = 0; nRound < 50; nRound++)
            {
                lock (m_Sync)
                {
                    while ((m_Queue.Count > 0 || m_bBusy) && OpenMessageBox == null && !IsClosed)
                    {
                        Monitor.Wait(m_Sync);
                    }
                    if (OpenMessageBox != null || IsClosed)
                    {
                        return;
                    }
                    if (!m_bDirty)
                    {
                        DateTime deadline = DateTime.UtcNow.AddMilliseconds(QuietMilliseconds);
                        TimeSpan left;
                        while (m_Queue.Count == 0 && OpenMessageBox == null && !IsClosed && (left = deadline - DateTime.UtcNow) > TimeSpan.Zero)
                        {
                            Monitor.Wait(m_Sync, left);
                        }
                        if (m_Queue.Count == 0)
                        {
                            return;
                        }
                        continue;
                    }
                    m_bDirty = false;
                    m_Queue.Enqueue(LayoutPass);
                    Monitor.PulseAll(m_Sync);
                }
            }
        }

        private void LayoutPass()
        {
            if (Frame != null)
            {
                Frame.LayoutPass();
            }
        }

        // Lets virtual time pass: timers tick in order of their due time, until the given time is up or no timer runs.
        public void Wait(double? seconds)
        {
            Settle();
            // Timers here follow the virtual Now and tick only while Wait runs, not on the wall
            // clock as DispatcherTimer does. Without a number, Wait stops after one virtual hour
            // or when no timer is due by then.
            TimeSpan end = seconds.HasValue ? Now + TimeSpan.FromSeconds(seconds.Value) : Now + TimeSpan.FromHours(1);
            while (!IsClosed && OpenMessageBox == null)
            {
                DispatcherTimer next;
                lock (m_Sync)
                {
                    next = m_Timers.OrderBy(t => t.m_Due).FirstOrDefault();
                    if (next == null || next.m_Due > end)
                    {
                        break;
                    }
                    Now = next.m_Due > Now ? next.m_Due : Now;
                    // A timer with a zero interval is moved 1 ms ahead, so Wait cannot tick it
                    // forever at one instant. For example, a timer with an interval of 2 s that is
                    // due at 10 s ticks and is then set to 12 s.
                    next.m_Due = Now + (next.Interval > TimeSpan.Zero ? next.Interval : TimeSpan.FromMilliseconds(1));
                }
                Invoke(next.RaiseTick);
            }
            if (seconds.HasValue && Now < end && !IsClosed && OpenMessageBox == null)
            {
                Now = end;
            }
        }

        internal void AddTimer(DispatcherTimer timer)
        {
            lock (m_Sync)
            {
                timer.m_Due = Now + timer.Interval;
                if (!m_Timers.Contains(timer))
                {
                    m_Timers.Add(timer);
                }
            }
        }

        internal void RemoveTimer(DispatcherTimer timer)
        {
            lock (m_Sync)
            {
                m_Timers.Remove(timer);
            }
        }

        public bool TimersRunning
        {
            get
            {
                lock (m_Sync)
                {
                    return m_Timers.Count > 0;
                }
            }
        }

        internal MessageBoxResult ShowMessageBox(string strText, string strCaption, MessageBoxButton button)
        {
            MessageBoxRequest request = new MessageBoxRequest { Text = strText, Caption = strCaption, Button = button };
            lock (m_Sync)
            {
                OpenMessageBox = request;
                Monitor.PulseAll(m_Sync);
            }
            request.m_Answered.Wait();
            return request.m_Result;
        }

        // The host's answer to the open message box.
        public void Answer(MessageBoxResult result)
        {
            MessageBoxRequest request = OpenMessageBox;
            lock (m_Sync)
            {
                OpenMessageBox = null;
            }
            request.m_Result = result;
            request.m_Answered.Set();
            Settle();
        }

        // Game.Exit, or Back on the first page: Closing is raised once the current work is done, then the app ends.
        public void RequestExit()
        {
            ExitRequested = true;
        }

        // The app leaves the screen without Closing (deactivated, tombstoned) or after a crash.
        public void End(string strReason)
        {
            lock (m_Sync)
            {
                IsClosed = true;
                ClosedReason = strReason;
                m_Queue.Clear();
                m_Timers.Clear();
                Monitor.PulseAll(m_Sync);
            }
        }

        private void RunUiThread()
        {
            while (true)
            {
                Action action;
                lock (m_Sync)
                {
                    while (m_Queue.Count == 0 && !IsClosed)
                    {
                        Monitor.Wait(m_Sync);
                    }
                    if (IsClosed)
                    {
                        return;
                    }
                    action = m_Queue.Dequeue();
                    m_bBusy = true;
                    if (action != LayoutPass)
                    {
                        m_bDirty = true;
                    }
                }
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Exception inner = (e is System.Reflection.TargetInvocationException && e.InnerException != null) ? e.InnerException : e;
                    bool bHandled = false;
                    try
                    {
                        bHandled = Application != null && Application.RaiseUnhandledException(inner);
                    }
                    catch (Exception)
                    {
                    }
                    if (!bHandled)
                    {
                        End("crashed: " + inner.GetType().Name + ": " + inner.Message);
                    }
                }
                if (ExitRequested && !IsClosed)
                {
                    try
                    {
                        if (PhoneApplicationService.Current != null)
                        {
                            PhoneApplicationService.Current.RaiseClosing();
                        }
                    }
                    finally
                    {
                        End("closed");
                    }
                }
                lock (m_Sync)
                {
                    m_bBusy = false;
                    Monitor.PulseAll(m_Sync);
                }
            }
        }
    }
}
