// Example of the version-info library: a caller shows the About control with its own program name, version,
// build and copyright, asks for the customized support page, taps Technical support and turns the phone.
// Usage: dotnet run --project examples/VersionInfoExample
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BRARIBEX.VersionInfo;
using Microsoft.Phone;
using Microsoft.Phone.Controls;

namespace VersionInfoExample
{
    /// <summary>
    /// Needs no members: its base constructor makes it Application.Current and the runtime's
    /// Application, and the frame looks up page XAML in that object's assembly, which here is this
    /// one.
    /// </summary>
    public class ExampleApp : Application
    {
    }

    public partial class ExamplePage : PhoneApplicationPage
    {
        /// <summary>
        /// Public and readonly so Run can reach the control through the page once the frame shows
        /// it.
        /// </summary>
        public readonly BRARIBEXVersionInfo VersionInfo = new BRARIBEXVersionInfo();

        public ExamplePage()
        {
            InitializeComponent();
            VersionInfo.SetProgramName("Example Program");
            VersionInfo.SetVersion(2, 5);
            VersionInfo.SetBuildNumber("100.7");
            VersionInfo.SetCopyRight(2009, 2011);
            VersionInfo.SetCustomizeOrientation(true);
            VersionInfo.Show();
            Content = VersionInfo;
        }
    }

    public static class Program
    {
        public static void Main()
        {
            foreach (string strLine in Run())
            {
                Console.WriteLine(strLine);
            }
        }

        public static List<string> Run()
        {
            List<string> lines = new List<string>();
            PhoneRuntime runtime = new PhoneRuntime("VersionInfoExample", null);
            // The app is built before the work that Navigate posts runs, and that work needs it;
            // the new frame makes itself the runtime's Frame, which is how the lines below find
            // the page without holding the frame.
            runtime.Invoke(() =>
            {
                new ExampleApp();
                new PhoneApplicationFrame().Navigate(new Uri("/ExamplePage.xaml", UriKind.Relative));
            });
            BRARIBEXVersionInfo info = ((ExamplePage)runtime.Frame.Content).VersionInfo;
            foreach (string strName in new string[] { "ProgramName", "Version", "Copyright" })
            {
                lines.Add(((TextBlock)info.FindName(strName)).Text);
            }

            // The click runs through Invoke; afterwards the support page is the frame's content,
            // and ExamplePage has gone onto the back stack.
            runtime.Invoke(((HyperlinkButton)info.FindName("TechnicalSupport")).RaiseClick);
            PhoneApplicationPage support = (PhoneApplicationPage)runtime.Frame.Content;
            WebBrowser browser = (WebBrowser)support.FindName("browser");
            lines.Add(runtime.Frame.CurrentSource + " shows " + browser.Source + " at " + browser.Width + "x" + browser.Height);

            // The turn reaches the support page only if that page supports landscape:
            // LandscapeLeft is 18, and 18 & 3 = 2 must share a bit with its SupportedOrientations,
            // so with Portrait (1) the browser keeps its size.
            runtime.Invoke(() => runtime.Frame.Rotate(PageOrientation.LandscapeLeft));
            TransformGroup transforms = (TransformGroup)((FrameworkElement)support.FindName("LayoutRoot")).RenderTransform;
            lines.Add("LandscapeLeft: browser at " + browser.Width + "x" + browser.Height + ", turned " + ((RotateTransform)transforms.Children[0]).Angle + " degrees");
            runtime.End("example over");
            return lines;
        }
    }
}
