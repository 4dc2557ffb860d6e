// The app's jobs, each through the host as the console drives it, on a fresh device root from the sample profile.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using Microsoft.Phone;
using PhoneHost;
using Xunit;

/// <summary>
/// Each test drives a PhoneDriver with text commands such as "tap", "bar", "menu", "wait" and
/// "rotate", and checks the screen text each one returns and the files left under the device root.
/// </summary>
public class JobTests : IDisposable
{
    private readonly string m_strRoot = Path.Combine(Path.GetTempPath(), "NordeRixJobTests_" + Guid.NewGuid().ToString("N"));
    private readonly string m_strWorkingFolder = Environment.CurrentDirectory;
    /// <summary>
    /// Start overwrites this field, so Dispose can only end the phone started last.
    /// </summary>
    private PhoneDriver m_Phone;

    public void Dispose()
    {
        // Tests often close the app themselves ("(app closed)"), so End is called only on a
        // runtime that is still open.
        if (m_Phone != null && !m_Phone.Runtime.IsClosed)
        {
            // The working folder is restored and the root deleted only after this; the IOException
            // catch keeps a file that is still held from failing the test.
            m_Phone.Runtime.End("test over");
        }
        Environment.CurrentDirectory = m_strWorkingFolder;
        try
        {
            Directory.Delete(m_strRoot, true);
        }
        catch (IOException)
        {
        }
    }

    // The sample phone, with another IMSI when given.
    private PhoneDriver Start(string strImsi = null, string strAddress = null, bool bInstall = true)
    {
        DeviceRoot.Path = m_strRoot;
        if (strImsi != null)
        {
            string strIni = Path.Combine(m_strRoot, "Device.ini");
            // (?m) makes ^ and $ match at each line, so only the IMSI= line changes and the other
            // keys stay: IMSI=234150123456789 becomes IMSI=234110123456789, and "" leaves an empty
            // IMSI= line.
            File.WriteAllText(strIni, Regex.Replace(File.ReadAllText(strIni), "(?m)^IMSI=.*$", "IMSI=" + strImsi));
        }
        // Tests pass bInstall false when starting again on a root they already used, so what the
        // first run left there is seen again.
        return m_Phone = new PhoneDriver(m_strRoot, strAddress, bInstall);
    }

    private string Run(params string[] commands)
    {
        // Only the screen after the last command is returned; it is null if no command is given.
        string strScreen = null;
        foreach (string strCommand in commands)
        {
            strScreen = m_Phone.Execute(strCommand);
        }
        return strScreen;
    }

    private static string[] Lines(string strScreen)
    {
        // Trailing carriage returns are trimmed so lines compare equal whether the screen uses
        // CRLF or LF.
        return strScreen.Split('\n').Select(s => s.TrimEnd('\r')).ToArray();
    }

    private string Provisioned()
    {
        string strFile = Path.Combine(m_strRoot, "Provisioning", "provisioned.xml");
        // A missing file means nothing was provisioned, and it gives "" so tests can compare
        // against an empty string.
        return File.Exists(strFile) ? File.ReadAllText(strFile) : "";
    }

    private string Settings()
    {
        return File.ReadAllText(Path.Combine(m_strRoot, "Applications", "Data", m_Phone.ProductId, "Data", "IsolatedStore", "__ApplicationSettings"));
    }

    [Fact]
    public void StartShowsTheSimCountryAndItsOperators()
    {
        string[] screen = Lines(Start().Screen());

        // The first screen line names the current page and its orientation.
        Assert.Equal("== /MultipleConnection.xaml (Portrait) ==", screen[0]);
        Assert.Contains("[button] Country: United Kingdom (disabled)", screen);
        Assert.Contains("[button] Network operator: Vodafone UK", screen);
        Assert.Contains("[appbar] ok | exit", screen);
        Assert.Contains("[menu] manual select | about", screen);
    }

    [Fact]
    public void ChoosingAnotherOperatorShowsItOnTheMainPage()
    {
        Start();

        string[] list = Lines(Run("tap Network operator:"));
        string[] main = Lines(Run("tap Vodafone UK Custom APN"));

        Assert.Contains("[item 0] Vodafone UK (selected)", list);
        Assert.Contains("[item 1] Vodafone UK Custom APN", list);
        Assert.Equal("== /MultipleConnection.xaml (Portrait) ==", main[0]);
        Assert.Contains("[button] Network operator: Vodafone UK Custom APN", main);
    }

    [Fact]
    public void ApplyProvisionsTheFiveDocumentsAndTheCidOnlyOnce()
    {
        Start();
        Assert.Contains("[progress ...]", Lines(Run("bar ok")));
        Assert.Contains("Configuration finished.", Lines(Run("wait")));
        Assert.Equal("(app closed)", Run("tap Done"));
        string strFirst = Provisioned();

        Start(null, null, false);
        Run("bar ok", "wait");
        // provisioned.xml grows across runs; cutting off the first run's length leaves only what
        // the second run added, where document 4 appears again but document 1 does not.
        string strSecond = Provisioned().Substring(strFirst.Length);

        Assert.Contains("<!-- document 1 -->", strFirst);
        Assert.Contains("NAP23415_00", strFirst);
        Assert.DoesNotContain("<!-- document 1 -->", strSecond);
        Assert.Contains("<!-- document 4 -->", strSecond);
        Assert.Contains("ProvisionOperator=Vodafone UK", Settings());
        Assert.Contains("MCCMNC=23415", Settings());
    }

    [Fact]
    public void ApnSettingsReplaceThePlaceholdersWithWhatWasTyped()
    {
        Start();
        string[] page = Lines(Run("tap Network operator:", "tap Vodafone UK Custom APN", "bar ok"));
        Assert.Equal("== /APNSettingPage.xaml (PortraitUp) ==", page[0]);
        Assert.Contains("Vodafone UK Custom APN", page.First(line => line.StartsWith("Enter")));
        // With the APN still empty, ok stays disabled even though a user name and password were
        // typed.
        Assert.Contains("[appbar] ok (disabled) | exit", Lines(Run("type Username bob", "type Password secret")));
        // "8080123" was typed but the box holds "80801", so the port input is cut to five
        // characters.
        Assert.Contains("[textbox Proxyport] 80801", Lines(Run("type Proxyport 8080123")));

        Assert.Contains("[appbar] ok | exit", Lines(Run("type APN internet.example")));
        Run("bar ok", "wait");

        string strDocuments = Provisioned();
        Assert.Contains("value=\"internet.example\"", strDocuments);
        Assert.Contains("value=\"bob\"", strDocuments);
        Assert.Contains("value=\"80801\"", strDocuments);
        Assert.DoesNotContain("%%", strDocuments);
    }

    [Fact]
    public void ApnExitProvisionsThePackagesOwnSettingsAndTheNextStartPreselectsTheOperator()
    {
        Start();
        // "bar exit" on the APN page drops the typed APN; the package's own settings (NAP23415_01)
        // are provisioned instead.
        Run("tap Network operator:", "tap Vodafone UK Custom APN", "bar ok", "type APN typed.example", "bar exit");
        Assert.Contains("Configuration finished.", Lines(Run("wait")));
        Run("tap Done");

        Assert.DoesNotContain("typed.example", Provisioned());
        Assert.Contains("NAP23415_01", Provisioned());
        // The restart without installing shows the operator provisioned last as already selected.
        Assert.Contains("[button] Network operator: Vodafone UK Custom APN", Lines(Start(null, null, false).Screen()));
    }

    [Fact]
    public void RestartWarningCancelStaysAndOkResetsThePhoneOnClosing()
    {
        // Provisioning for this IMSI's operator ends in a restart warning; cancel stays on the
        // finished page, and ok closes the app and leaves reset.log.
        Start("234110123456789");
        string[] warning = Lines(Run("bar ok", "wait"));
        Assert.StartsWith("[message] Warning: O2 UK", warning.Last());
        Assert.Equal("== /CSFinishedPage.xaml (Portrait) ==", Lines(Run("cancel"))[0]);

        Start(null, null, false);
        Run("bar ok", "wait");
        Assert.Equal("(app closed)", Run("ok"));
        Assert.True(File.Exists(Path.Combine(m_strRoot, "Provisioning", "reset.log")));
    }

    [Fact]
    public void ManualSelectProvisionsAnOperatorOfAnotherCountry()
    {
        Start();
        string[] countries = Lines(Run("menu manual select", "tap Country:"));
        // The United Kingdom is item 3 because France, Germany and India come before it in the
        // sorted list.
        Assert.Contains("[item 3] United Kingdom (selected)", countries);

        string[] page = Lines(Run("tap Germany", "tap Network operator:", "tap Vodafone.de"));
        Assert.Contains("[button] Country: Germany", page);
        Assert.Contains("[button] Network operator: Vodafone.de", page);
        // Here the finished text is expected straight after "bar ok", with no "wait" step.
        Assert.Contains("Configuration finished.", Lines(Run("bar ok")));
        Assert.Contains("NAP26202_00", Provisioned());
    }

    [Fact]
    public void AboutShowsTheVersionAndOpensTechnicalSupport()
    {
        Start();
        string[] about = Lines(Run("menu about"));
        Assert.Contains("Version 1.1 (Build 2071.39208)", about);
        Assert.Contains("Copyright 2005 - 2010", about);
        Assert.Contains("Connection Setup", about);

        Run("rotate LandscapeLeft");
        // The visual state is read from the page content to check that rotation switched the
        // orientation state.
        VisualStateGroup states = (VisualStateGroup)((FrameworkElement)m_Phone.Page.Content).FindName("OrientationStates");
        Assert.Equal("LandscapeLeft", states.CurrentState.Name);

        string[] support = Lines(Run("tap Technical support"));
        Assert.Equal("== /BRARIBEX.VersionInfo;component/PageHTMLContent.xaml (PortraitUp) ==", support[0]);
        // The support page is expected to show only its header and the browser line.
        Assert.Equal(new[] { support[0], "[browser] http://support.example/www/CS_Mail.aspx" }, support);
        Assert.StartsWith("== /VersionInfoPage.xaml", Run("back"));
    }

    [Theory]
    [InlineData("208020123456789", "?param=OOBE", "NAP20801_00")]
    [InlineData("208010123456789", "?param=OOBE", "")]
    [InlineData("208010123456789", "?param=SIMSWAP", "NAP20801_00")]
    public void LaunchModesProvisionASingleOperatorWithoutAsking(string strImsi, string strQuery, string strProvisioned)
    {
        // The query string sets the launch mode.
        Start(strImsi, "/MultipleConnection.xaml" + strQuery);

        Assert.Contains("Configuration finished.", Lines(Run("wait")));
        // provisioned.xml has to be empty exactly when no NAP is expected. Contains with "" always
        // holds, so the next line only checks the cases that expect a NAP.
        Assert.Equal(strProvisioned == "", Provisioned() == "");
        Assert.Contains(strProvisioned, Provisioned());
    }

    [Fact]
    public void SimSwapWithSeveralOperatorsShowsTheMainPage()
    {
        // The sample IMSI has two operators, so even in SIMSWAP mode the main page is shown
        // instead of provisioning at once.
        string[] screen = Lines(Start(null, "/MultipleConnection.xaml?param=SIMSWAP").Screen());

        Assert.Contains("[button] Network operator: Vodafone UK", screen);
        Assert.Contains("[appbar] ok | exit", screen);
    }

    [Theory]
    [InlineData("", "No SIM")]
    [InlineData("310260123456789", "")]
    public void NoSimAndUnknownOperatorAreRefused(string strImsi, string strWarning)
    {
        string[] screen = Lines(Start(strImsi).Screen());

        // For the unknown operator strWarning is "", so only the warning prefix is checked.
        Assert.StartsWith("[message] Warning: " + strWarning, screen.Last());
        Assert.Equal("(app closed)", Run("ok"));
        Assert.Equal("", Provisioned());
    }

    [Fact]
    public void NoDatabaseIsRefused()
    {
        // The first start installs the app; it is ended so Country.db can be deleted before
        // starting again without installing.
        Start().Runtime.End("test over");
        File.Delete(Path.Combine(m_Phone.InstallFolder, "Country.db"));

        Assert.StartsWith("[message] Warning: ", Lines(Start(null, null, false).Screen()).Last());
        Assert.Equal("(app closed)", Run("ok"));
    }

    [Fact]
    public void BackWhileProvisioningAsksFirst()
    {
        Start();
        Run("bar ok");
        // Back during provisioning asks first: cancel returns to the progress screen, and back
        // then ok closes the app.
        Assert.StartsWith("[message] Warning: ", Lines(Run("back")).Last());
        Assert.Contains("[progress ...]", Lines(Run("cancel")));
        Run("back");
        Assert.Equal("(app closed)", Run("ok"));
    }

    [Fact]
    public void RotatingRelaysOutThePageAndTurnsTheFrame()
    {
        Start();
        Run("wait");

        string[] screen = Lines(Run("rotate LandscapeLeft"));
        FrameworkElement layoutRoot = (FrameworkElement)m_Phone.Page.FindName("LayoutRoot");
        Assert.Equal("== /MultipleConnection.xaml (LandscapeLeft) ==", screen[0]);
        // Landscape lays the root out 800 wide and moves the projection centre to 0.75; portrait
        // gives 480 and 0.5.
        Assert.Equal(800, layoutRoot.Width);
        Assert.Equal(0.75, ((PlaneProjection)m_Phone.Runtime.Frame.Projection).CenterOfRotationX);

        Run("rotate PortraitUp");
        Assert.Equal(480, layoutRoot.Width);
        Assert.Equal(0.5, ((PlaneProjection)m_Phone.Runtime.Frame.Projection).CenterOfRotationX);
    }

    [Fact]
    public void LifecycleSavesRestoresAndClearsTheChoice()
    {
        Start();
        // The operator chosen before "manual select" is still the choice after going back to the
        // main page.
        Run("tap Network operator:", "tap Vodafone UK Custom APN", "menu manual select", "back");

        // Home deactivates the app and saves the choice and the IMSI to the settings, and resume
        // shows the choice again.
        Assert.Equal("(app deactivated)", Run("home"));
        Assert.Contains("SelectedOperator=Vodafone UK Custom APN", Settings());
        Assert.Contains("IMSI=234150123456789", Settings());
        Assert.Contains("[button] Network operator: Vodafone UK Custom APN", Lines(Run("resume")));

        Assert.Equal("(app closed)", Run("back"));
        // "FirstPageSelectedOperator=" is removed before the check because it contains
        // "SelectedOperator="; closing with back has to clear only the plain key.
        Assert.DoesNotContain("SelectedOperator=", Settings().Replace("FirstPageSelectedOperator=", ""));
        Assert.Contains("FirstPageSelectedOperator=Vodafone UK Custom APN", Settings());
    }

    [Fact]
    public void DatabaseUpdatePageShowsItsLabels()
    {
        // Starting at this address opens the database update page directly.
        string[] screen = Lines(Start(null, "/DatabaseUpdate.xaml").Screen());

        Assert.Equal("== /DatabaseUpdate.xaml (PortraitUp) ==", screen[0]);
        Assert.Contains("[button BtnDBupdateManually] Update", screen);
        Assert.Contains("[radio RadioButton2] All operators", screen);
    }
}
