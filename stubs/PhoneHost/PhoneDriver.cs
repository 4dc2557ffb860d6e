// Stand-in for the phone's part around the app: installs it into the device root, starts it as the phone
// does, shows the screen as text and passes on the user's input (one command a line).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using Microsoft.Phone;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace PhoneHost
{
    public sealed class PhoneDriver
    {
        public const string AppAssemblyName = "NordeRix";

        private readonly Dictionary<string, object> m_State = new Dictionary<string, object>();
        private Uri m_SavedPage;
        private List<Uri> m_SavedBackStack;

        public string ProductId { get; private set; }
        public string StartPage { get; private set; }
        public string InstallFolder { get; private set; }
        public PhoneRuntime Runtime { get; private set; }

        // Installs the app into the device root (null: DeviceRoot's default) and starts it at the address
        // (null: the manifest's start page).
        public PhoneDriver(string strRoot, string strAddress) : this(strRoot, strAddress, true)
        {
        }

        // bInstall false: the app stays as an earlier start installed it.
        public PhoneDriver(string strRoot, string strAddress, bool bInstall)
        {
            if (strRoot != null)
            {
                DeviceRoot.Path = strRoot;
            }
            string strContent = Path.Combine(AppContext.BaseDirectory, "AppContent");
            XElement task = XElement.Load(Path.Combine(strContent, "WMAppManifest.xml")).Descendants().First(e => e.Name.LocalName == "DefaultTask");
            XElement app = task.Ancestors().First(e => e.Name.LocalName == "App");
            ProductId = ((string)app.Attribute("ProductID")).Trim('{', '}');
            StartPage = "/" + (string)task.Attribute("NavigationPage");
            InstallFolder = DeviceRoot.Map(@"\Applications\Install\" + ProductId + @"\Install");
            Directory.CreateDirectory(InstallFolder);
            foreach (string strFile in bInstall ? Directory.GetFiles(strContent) : new string[0])
            {
                File.Copy(strFile, Path.Combine(InstallFolder, Path.GetFileName(strFile)), true);
                File.Delete(Path.Combine(InstallFolder, Path.GetFileName(strFile) + ".Back"));
            }
            Directory.SetCurrentDirectory(InstallFolder);
            Start(new Uri(strAddress ?? StartPage, UriKind.Relative), false, null);
        }

        public PhoneApplicationPage Page
        {
            get { return Runtime.Frame != null ? Runtime.Frame.Content as PhoneApplicationPage : null; }
        }

        private void Start(Uri address, bool bActivated, List<Uri> backStack)
        {
            Runtime = new PhoneRuntime(ProductId, m_State);
            if (Environment.GetEnvironmentVariable("PHONEHOST_QUIET_MS") != null)
            {
                Runtime.QuietMilliseconds = int.Parse(Environment.GetEnvironmentVariable("PHONEHOST_QUIET_MS"), CultureInfo.InvariantCulture);
            }
            Runtime.Invoke(() =>
            {
                Assembly assembly = new AppLoadContext().LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, AppAssemblyName + ".dll"));
                Activator.CreateInstance(assembly.GetTypes().First(t => typeof(Application).IsAssignableFrom(t)));
                if (bActivated)
                {
                    PhoneApplicationService.Current.RaiseActivated();
                }
                else
                {
                    PhoneApplicationService.Current.RaiseLaunching();
                }
                if (backStack != null)
                {
                    Runtime.Frame.RestoreBackStack(backStack);
                }
                Runtime.Frame.Navigate(address);
            });
        }

        // One command; returns what the console shows after it.
        public string Execute(string strLine)
        {
            string[] parts = strLine.Trim().Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return Screen();
            }
            string strCommand = parts[0];
            string strArgument = parts.Length > 1 ? parts[1].Trim() : "";
            if (strCommand == "show")
            {
                return Screen();
            }
            if (strCommand == "resume")
            {
                if (!Runtime.IsClosed || m_SavedPage == null)
                {
                    return "nothing to resume";
                }
                // Each resume starts a new runtime and a new load context and raises Activated, as
                // after tombstoning: the app's statics begin anew, and only m_State and the saved
                // back stack carry over. A dormant app that the phone kept in memory is not
                // imitated.
                Start(m_SavedPage, true, m_SavedBackStack);
                m_SavedPage = null;
                return Screen();
            }
            if (Runtime.IsClosed)
            {
                return "the app is not running";
            }
            if (Runtime.OpenMessageBox != null && strCommand != "ok" && strCommand != "cancel")
            {
                return "answer the message box first (ok / cancel)";
            }
            string strComplaint = null;
            switch (strCommand)
            {
                case "tap":
                    strComplaint = Tap(strArgument);
                    break;
                case "type":
                    strComplaint = Type(strArgument);
                    break;
                case "bar":
                case "menu":
                    strComplaint = AppBar(strCommand == "bar", strArgument);
                    break;
                case "back":
                    Runtime.Invoke(Runtime.Frame.PressBack);
                    break;
                case "rotate":
                    PageOrientation orientation;
                    if (!Enum.TryParse(strArgument, out orientation) || !new[] { PageOrientation.PortraitUp, PageOrientation.LandscapeLeft, PageOrientation.LandscapeRight }.Contains(orientation))
                    {
                        return "rotate takes PortraitUp, LandscapeLeft or LandscapeRight";
                    }
                    Runtime.Invoke(() => Runtime.Frame.Rotate(orientation));
                    break;
                // Time here is virtual. The wait command moves the runtime's clock and ticks due
                // timers at once instead of sleeping. With no number, it runs timers for up to one
                // virtual hour.
                case "wait":
                    double dSeconds = 0;
                    if (strArgument != "" && !double.TryParse(strArgument, NumberStyles.Float, CultureInfo.InvariantCulture, out dSeconds))
                    {
                        return "wait takes a number of seconds";
                    }
                    Runtime.Wait(strArgument == "" ? (double?)null : dSeconds);
                    break;
                case "ok":
                case "cancel":
                    if (Runtime.OpenMessageBox == null)
                    {
                        return "no message box is open";
                    }
                    Runtime.Answer(strCommand == "ok" ? MessageBoxResult.OK : MessageBoxResult.Cancel);
                    break;
                case "home":
                    Runtime.Invoke(() =>
                    {
                        Runtime.Frame.Suspend();
                        PhoneApplicationService.Current.RaiseDeactivated();
                    });
                    m_SavedPage = Runtime.Frame.CurrentSource;
                    m_SavedBackStack = Runtime.Frame.BackStackAddresses.ToList();
                    Runtime.End("deactivated");
                    break;
                default:
                    return "unknown command: " + strCommand;
            }
            return strComplaint ?? Screen();
        }

        private string Tap(string strTarget)
        {
            foreach (UIElement element in Visible(Page))
            {
                ButtonBase button = element as ButtonBase;
                if (button != null && (button.Name == strTarget || TextOf(button) == strTarget || Texts(button).Contains(strTarget)))
                {
                    // A disabled button, or one inside a disabled control, is refused here with a
                    // message. On the phone, a tap on it would simply do nothing.
                    if (!IsEnabled(button))
                    {
                        return "'" + strTarget + "' is disabled";
                    }
                    Runtime.Invoke(button.RaiseClick);
                    return null;
                }
                ListBox list = element as ListBox;
                int nIndex = list != null ? list.Items.Select(item => item.ToString()).ToList().IndexOf(strTarget) : -1;
                if (nIndex >= 0)
                {
                    Runtime.Invoke(() =>
                    {
                        list.SelectedIndex = nIndex;
                        list.RaiseTap();
                    });
                    return null;
                }
            }
            return "no '" + strTarget + "' on screen";
        }

        private string Type(string strArgument)
        {
            string[] parts = strArgument.Split(new char[] { ' ' }, 2);
            FrameworkElement named = Visible(Page).OfType<FrameworkElement>().FirstOrDefault(e => e.Name == parts[0]);
            UIElement box = named == null ? null : Visible(named).FirstOrDefault(e => e is TextBox || e is PasswordBox);
            if (box == null)
            {
                return "no text box '" + parts[0] + "' on screen";
            }
            string strText = parts.Length > 1 ? parts[1] : "";
            Runtime.Invoke(() =>
            {
                if (box is TextBox)
                {
                    ((TextBox)box).Text = strText;
                }
                else
                {
                    ((PasswordBox)box).Password = strText;
                }
            });
            return null;
        }

        private string AppBar(bool bButtons, string strText)
        {
            ApplicationBar bar = Page != null ? Page.ApplicationBar : null;
            if (bar == null || !bar.IsVisible || (!bButtons && !bar.IsMenuEnabled))
            {
                return "no application bar on screen";
            }
            ApplicationBarMenuItem item = (bButtons ? bar.Buttons : bar.MenuItems).Cast<ApplicationBarMenuItem>().FirstOrDefault(i => i.Text == strText);
            if (item == null)
            {
                return "no '" + strText + "' in the application bar";
            }
            if (!item.IsEnabled)
            {
                return "'" + strText + "' is disabled";
            }
            Runtime.Invoke(item.RaiseClick);
            return null;
        }

        // The screen as text: page and orientation, visible texts and controls, the app bar, an open message box.
        public string Screen()
        {
            StringBuilder screen = new StringBuilder();
            if (Runtime.IsClosed)
            {
                return "(app " + Runtime.ClosedReason + ")";
            }
            PhoneApplicationPage page = Page;
            if (page != null)
            {
                screen.AppendLine("== " + Runtime.Frame.CurrentSource + " (" + page.Orientation + ") ==");
                foreach (UIElement element in Visible(page))
                {
                    string strLine = Describe(element);
                    if (strLine != null)
                    {
                        screen.AppendLine(strLine);
                    }
                }
                ApplicationBar bar = page.ApplicationBar;
                if (bar != null && bar.IsVisible)
                {
                    screen.AppendLine("[appbar] " + string.Join(" | ", bar.Buttons.Cast<ApplicationBarMenuItem>().Select(Label)));
                    if (bar.IsMenuEnabled && bar.MenuItems.Count > 0)
                    {
                        screen.AppendLine("[menu] " + string.Join(" | ", bar.MenuItems.Cast<ApplicationBarMenuItem>().Select(Label)));
                    }
                }
            }
            MessageBoxRequest box = Runtime.OpenMessageBox;
            if (box != null)
            {
                screen.AppendLine("[message] " + box.Caption + ": " + box.Text.Replace("\n", " / ") + (box.Button == MessageBoxButton.OK ? "  [ok]" : "  [ok] [cancel]"));
            }
            return screen.ToString().TrimEnd();
        }

        private static string Label(ApplicationBarMenuItem item)
        {
            return item.Text + (item.IsEnabled ? "" : " (disabled)");
        }

        private static string Describe(UIElement element)
        {
            string strName = NameOf(element);
            if (element is TextBlock && !(Ancestors(element).Any(a => a is ButtonBase)))
            {
                string strText = ((TextBlock)element).Text;
                return string.IsNullOrEmpty(strText) ? null : strText;
            }
            if (element is ButtonBase)
            {
                string strKind = element is HyperlinkButton ? "link" : element is RadioButton ? "radio" : "button";
                return "[" + strKind + strName + "] " + TextOf((ButtonBase)element) + (IsEnabled(element) ? "" : " (disabled)");
            }
            if (element is TextBox)
            {
                return "[textbox" + strName + "] " + ((TextBox)element).Text;
            }
            if (element is PasswordBox)
            {
                return "[password" + strName + "] " + new string('*', ((PasswordBox)element).Password.Length);
            }
            if (element is ListBox)
            {
                ListBox list = (ListBox)element;
                return string.Join(Environment.NewLine, list.Items.Select((item, i) => "[item " + i + "] " + item + (i == list.SelectedIndex ? " (selected)" : "")));
            }
            if (element is ProgressBar)
            {
                return "[progress" + (((ProgressBar)element).IsIndeterminate ? " ..." : "") + "]";
            }
            if (element is WebBrowser)
            {
                return "[browser] " + ((WebBrowser)element).Source;
            }
            return null;
        }

        // The element's name, or for a box inside a named user control (CompCtrlEditBox "APN") the control's.
        private static string NameOf(UIElement element)
        {
            FrameworkElement named = element as FrameworkElement;
            if (named != null && string.IsNullOrEmpty(named.Name) && named.Parent is UserControl)
            {
                named = (FrameworkElement)named.Parent;
            }
            return (named != null && !string.IsNullOrEmpty(named.Name)) ? " " + named.Name : "";
        }

        private static IEnumerable<UIElement> Ancestors(UIElement element)
        {
            for (DependencyObject parent = (element as FrameworkElement)?.Parent; parent is UIElement; parent = (parent as FrameworkElement)?.Parent)
            {
                yield return (UIElement)parent;
            }
        }

        private static bool IsEnabled(UIElement element)
        {
            return new[] { element }.Concat(Ancestors(element)).OfType<Control>().All(c => c.IsEnabled);
        }

        private static string TextOf(ButtonBase button)
        {
            return button.Content as string ?? string.Join(" ", Texts(button));
        }

        private static List<string> Texts(UIElement element)
        {
            return Visible(element).OfType<TextBlock>().Select(t => t.Text).Where(t => !string.IsNullOrEmpty(t)).ToList();
        }

        // The element and its visible descendants, in tree order.
        private static IEnumerable<UIElement> Visible(UIElement element)
        {
            if (element == null || element.Visibility == Visibility.Collapsed)
            {
                yield break;
            }
            yield return element;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                foreach (UIElement child in Visible((UIElement)VisualTreeHelper.GetChild(element, i)))
                {
                    yield return child;
                }
            }
        }
    }
}
