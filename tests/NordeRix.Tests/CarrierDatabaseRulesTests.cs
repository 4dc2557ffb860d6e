// The rules of the carrier database (CCountryItemCollection, COperatorItemCollection), each on the sample
// database that ships with the app (003_NordeRix/src/Data), installed into a fresh device root per test.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Phone;
using Microsoft.Phone.Shell;
using Xunit;

public class CarrierDatabaseRulesTests : IDisposable
{
    private const string SAMPLE_IMSI = "234150123456789";
    private const string APN_OPERATOR = "Vodafone UK Custom APN";

    private readonly string m_strRoot;
    private readonly string m_strInstall;
    private readonly string m_strWorkingFolder;

    public CarrierDatabaseRulesTests()
    {
        m_strWorkingFolder = Environment.CurrentDirectory;
        m_strRoot = Path.Combine(Path.GetTempPath(), "CarrierDatabaseRulesTests_" + Guid.NewGuid().ToString("N"));
        // This mirrors the device layout Applications\Install\<id>\Install, which the app reads
        // its database from.
        m_strInstall = Path.Combine(m_strRoot, "Applications", "Install", "9edbdbbc-2ab2-df11-8a2f-00237de2db9e", "Install");
        Directory.CreateDirectory(m_strInstall);
        foreach (string strFile in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "AppContent")))
        {
            File.Copy(strFile, Path.Combine(m_strInstall, Path.GetFileName(strFile)));
        }
        // Every case starts with RestrictedSimForO2=0; one case rewrites the file before building
        // its collection.
        WriteDeviceIni(0);
        DeviceRoot.Path = m_strRoot;
        // The service state is shared with PhoneApplicationService.Current; clearing it keeps one
        // case's USER_INPUT_DATA out of the next.
        new PhoneApplicationService().State.Clear();
    }

    public void Dispose()
    {
        // One case moves the working folder into the install folder; it is restored first so the
        // next case does not start there and the folder can be deleted.
        Environment.CurrentDirectory = m_strWorkingFolder;
        // A file still held open must not fail the case, so delete errors are dropped.
        try
        {
            Directory.Delete(m_strRoot, true);
        }
        catch (IOException)
        {
        }
    }

    #region Countries

    // The phone's language goes through LCNAMELCIDTable.xml (as the pages do it); names are sorted in that
    // language, falling back to defaultDisplay; 234 and 235 are both "United Kingdom" and become one country.
    [Theory]
    [InlineData("en-US", "France|Germany|India|United Kingdom|United States")]
    [InlineData("de-DE", "Deutschland|Frankreich|Indien|United Kingdom|United States")]
    public void CountriesAreSortedInThePhoneLanguageAndSameNamesMerged(string strCulture, string strExpected)
    {
        // The mapping is looked up from the install folder, where the copied LCNAMELCIDTable.xml
        // lies.
        Environment.CurrentDirectory = m_strInstall;
        // Drops the first two characters and keeps four, the form the other cases pass directly as
        // "0409".
        string strLocal = NordeRix.App.MappingLCName2LCID(strCulture).Substring(2, 4);

        CCountryItemCollection countries = NewCountries(strLocal);

        Assert.Equal(strExpected, string.Join("|", countries.Select(c => c.DisplayName)));
        CCountryItem uk = countries.Single(c => c.DisplayName == "United Kingdom");
        // Sorted because the merged country's order of MCCs is not part of the rule.
        Assert.Equal(new[] { "234", "235" }, uk.CountryCode.OrderBy(s => s).ToArray());
        // A merged country answers to either MCC.
        Assert.Equal("United Kingdom", countries.GetCountryName("235"));
    }

    // India's list joins 404 and 405 (Country.db lists India under 404 only), Germany's has all of 262,
    // any other country takes the operators of each of its MCCs (United Kingdom: 234 and 235).
    [Theory]
    [InlineData("India", "40420_00 Vodafone IN|405750_00 Vodafone IN East")]
    [InlineData("Germany", "26201_00 Telekom.de|26202_00 Vodafone.de")]
    [InlineData("United Kingdom", "23411_00 O2 UK|23411_01 O2 UK Prepaid|23415_00 Vodafone UK|23415_01 Vodafone UK Custom APN")]
    public void CountryOperatorListsComeFromTheIndiaGermanyOrMccLists(string strCountry, string strExpected)
    {
        // GetOperatorList takes the position in the sorted list, so the index is looked up by
        // name; these names are the en-US ones.
        CCountryItemCollection countries = NewCountries("0409");
        int nIndex = countries.FindIndex(c => c.DisplayName == strCountry);

        Assert.Equal(strExpected, Names(countries.GetOperatorList(nIndex)));
    }

    #endregion

    #region Operators of a SIM

    // 20802 is in no operator folder: [Conn_Mapping] 208_20801_00=20802 gives it Orange's folder, keeping its
    // own MCCMNC; 310 has a country but neither a folder nor a mapping: no operator (the app refuses).
    [Theory]
    [InlineData("208021234567890", "20801_00 Orange F", "20802")]
    [InlineData("310150123456789", "", "")]
    public void ConnMappingGivesAPartnerNetworkAnOperatorFolder(string strIMSI, string strExpected, string strInputMCCMNC)
    {
        COperatorItemCollection operators = new CCountryItemCollection("0409").GetOperatorList(strIMSI, eLaunchModeType.LAUNCHMODE_MANUAL);

        Assert.Equal(strExpected, Names(operators));
        // The folder is the mapped network's (20801_00), while InputMCCMNC keeps the SIM's own
        // 20802.
        Assert.Equal(strInputMCCMNC, string.Join("|", operators.Select(o => o.InputMCCMNC)));
    }

    // IMSI_Mapping.db: SIMs starting 2341599 get MNS_Conn_23415_01 suggested first; the sample SIM keeps folder order.
    [Theory]
    [InlineData(SAMPLE_IMSI, "23415_00 Vodafone UK|23415_01 Vodafone UK Custom APN")]
    [InlineData("234159912345678", "23415_01 Vodafone UK Custom APN|23415_00 Vodafone UK")]
    public void ImsiMappingMovesTheSuggestedOperatorToTheTop(string strIMSI, string strExpected)
    {
        COperatorItemCollection operators = new CCountryItemCollection("0409").GetOperatorList(strIMSI, eLaunchModeType.LAUNCHMODE_MANUAL);

        Assert.Equal(strExpected, Names(operators));
    }

    // O2 UK (23411): a restricted SIM (Device.ini RestrictedSimForO2=1, read through DMXMLCOM) gets the prepaid 23411_01 first.
    [Theory]
    [InlineData(0, "23411_00 O2 UK|23411_01 O2 UK Prepaid")]
    [InlineData(1, "23411_01 O2 UK Prepaid|23411_00 O2 UK")]
    public void O2UKRestrictedSimGetsThePrepaidOperatorFirst(int nRestricted, string strExpected)
    {
        // Written before the collection is built, replacing the default 0.
        WriteDeviceIni(nRestricted);

        COperatorItemCollection operators = new CCountryItemCollection("0409").GetOperatorList("234110123456789", eLaunchModeType.LAUNCHMODE_MANUAL);

        Assert.Equal(strExpected, Names(operators));
    }

    // [Skip_UI] 208=20801: at OOBE (read as DIRECT) that network is set up without UI; not so when launched by hand, nor for others.
    [Theory]
    [InlineData("208011234567890", eLaunchModeType.LAUNCHMODE_OOBE, true, "20801_00 Orange F")]
    [InlineData("208011234567890", eLaunchModeType.LAUNCHMODE_MANUAL, false, "20801_00 Orange F")]
    [InlineData(SAMPLE_IMSI, eLaunchModeType.LAUNCHMODE_OOBE, false, "23415_00 Vodafone UK|23415_01 Vodafone UK Custom APN")]
    public void SkipUIListedNetworkSkipsTheUIAtOOBE(string strIMSI, eLaunchModeType eLaunchMode, bool bNoUI, string strExpected)
    {
        CCountryItemCollection countries = new CCountryItemCollection("0409");

        COperatorItemCollection operators = countries.GetOperatorList(strIMSI, eLaunchMode);

        // NoUI is set as a side effect of GetOperatorList, so it is read after that call.
        Assert.Equal(bNoUI, countries.NoUI);
        Assert.Equal(strExpected, Names(operators));
    }

    #endregion

    #region Provisioning documents

    // 405750_00 has no MNS_Cust_ package: [Cust_Mapping] 405_40420_00=405750 gives it that of 40420_00, clear document too.
    // The same for a 5-digit network: this copy drops O2 UK's package and maps 23411 to 23415_00.
    [Fact]
    public void CustMappingGivesTheCustomizationOfAnotherFolder()
    {
        File.Delete(Path.Combine(m_strInstall, "MNS_Cust_23411_00.dbz"));
        // Adds a 5-digit mapping in the form MCC_folder=network, like 405_40420_00=405750.
        File.AppendAllText(Path.Combine(m_strInstall, "Cust_Mapping.db"), "234_23415_00=23411\n");
        CCountryItemCollection countries = new CCountryItemCollection("0409");
        COperatorItemCollection operators = countries.GetOperatorList("405750123456789", eLaunchModeType.LAUNCHMODE_MANUAL);

        string strCust = countries.GetCustProvXML(operators, "Vodafone IN East");

        Assert.Equal("Vodafone IN", Parm(strCust, "Operator"));
        // "", not null: the clear document keeps its Operator parm with an empty value.
        Assert.Equal("", Parm(File.ReadAllText(Path.Combine(m_strInstall, "CustClear.provxml")), "Operator"));

        operators = countries.GetOperatorList("234110123456789", eLaunchModeType.LAUNCHMODE_MANUAL);
        Assert.Equal("Vodafone UK", Parm(countries.GetCustProvXML(operators, "O2 UK"), "Operator"));
    }

    // DoProvision hands the documents to DMXMLCOM and reports that it did.
    [Fact]
    public void DoProvisionReportsTheHandOver()
    {
        CCountryItemCollection countries = new CCountryItemCollection("0409");
        COperatorItemCollection operators = countries.GetOperatorList(SAMPLE_IMSI, eLaunchModeType.LAUNCHMODE_MANUAL);

        Assert.True(countries.DoProvision("BRARI001", operators, "Vodafone UK", NordeRix.eAPPLYAPNSETTING.NONE_APNSETTING));
        Assert.Contains("NAP23415_00", File.ReadAllText(Path.Combine(m_strRoot, "Provisioning", "provisioned.xml")));
    }

    // The CID customization is handed out once per phone (AlreadyDoCIDProv.txt), and only when the CID has a package.
    [Fact]
    public void CidCustomizationIsAppliedOnce()
    {
        CCountryItemCollection countries = new CCountryItemCollection("0409");
        string strMarker = Path.Combine(m_strInstall, "AlreadyDoCIDProv.txt");

        // A CID without a package gives "" and writes no marker, so it does not use up the single
        // hand-out.
        Assert.Equal("", countries.GetCIDXML("NOCID000"));
        Assert.False(File.Exists(strMarker));

        Assert.Equal("BRARI001", Parm(countries.GetCIDXML("BRARI001"), "CID"));
        Assert.True(File.Exists(strMarker));

        // The marker now exists, so the same CID gets nothing a second time.
        Assert.Equal("", countries.GetCIDXML("BRARI001"));
    }

    // A customization holding showrebootUI raises the restart flag, and so does its clear document at the next provisioning.
    [Theory]
    [InlineData("234110123456789", "O2 UK", true)]
    [InlineData(SAMPLE_IMSI, "Vodafone UK", false)]
    public void ShowRebootUIInTheCustomizationRaisesTheRestartFlag(string strIMSI, string strOperator, bool bRestart)
    {
        CCountryItemCollection countries = new CCountryItemCollection("0409");
        COperatorItemCollection operators = countries.GetOperatorList(strIMSI, eLaunchModeType.LAUNCHMODE_MANUAL);

        countries.GetCustProvXML(operators, strOperator);
        Assert.Equal(bRestart, RestartFlag());

        // Reset between the calls, so the second check shows that the clear document raises the
        // flag by itself.
        NordeRix.App.SetPopRestartWarningMsgFlag(false);
        countries.GetCustClearProvXML();
        Assert.Equal(bRestart, RestartFlag());
    }

    // The user's APN input replaces the %%...%% values of Conn_UserData.provxml; an empty field removes its parm,
    // empty user name and password remove NAPAUTHINFO as a whole.
    [Theory]
    [InlineData("web.apn", "jo", "pw", "10.0.0.1", "8080")]
    [InlineData("web.apn", "jo", "", "", "")]
    [InlineData("web.apn", "", "pw", "10.0.0.1", "")]
    [InlineData("", "", "", "", "8080")]
    public void NewApnSettingReplacesOrRemovesThePlaceholders(string strAPN, string strUser, string strPassword, string strProxy, string strPort)
    {
        CCountryItemCollection countries = new CCountryItemCollection("0409");
        COperatorItemCollection operators = countries.GetOperatorList(SAMPLE_IMSI, eLaunchModeType.LAUNCHMODE_MANUAL);
        // This operator's package asks for APN input; both APN cases call this before building the
        // Conn document.
        Assert.True(countries.IsPopAPNSetting(operators, APN_OPERATOR));
        // An empty string stands for a field the user left blank.
        PhoneApplicationService.Current.State[NordeRix.App.USER_INPUT_DATA] = new Dictionary<string, object>
        {
            { "APN", strAPN }, { "Username", strUser }, { "Password", strPassword }, { "Proxyaddress", strProxy }, { "Proxyport", strPort }
        };

        string strXml = countries.GetConnProvXML(operators, APN_OPERATOR, NordeRix.eAPPLYAPNSETTING.NEW_APNSETTING);

        // No placeholder survives, even when only the port is filled in.
        Assert.DoesNotContain("%%", strXml);
        Assert.Equal(NullIfEmpty(strAPN), Parm(strXml, "NAP-ADDRESS"));
        Assert.Equal(NullIfEmpty(strUser), Parm(strXml, "AUTHNAME"));
        Assert.Equal(NullIfEmpty(strPassword), Parm(strXml, "AUTHSECRET"));
        Assert.Equal(NullIfEmpty(strProxy), Parm(strXml, "PXADDR"));
        Assert.Equal(NullIfEmpty(strPort), Parm(strXml, "PORTNBR"));
        // NAPAUTHINFO stays when either user name or password is given; for ("", "pw") it keeps
        // only AUTHSECRET.
        Assert.Equal(strUser != "" || strPassword != "", XDocument.Parse(strXml).Descendants("characteristic").Any(c => (string)c.Attribute("type") == "NAPAUTHINFO"));
    }

    // Without the user's input the template stays as it is; the exit button (original setting) uses Conn_00.provxml.
    [Fact]
    public void ApnTemplateIsKeptWithoutInputAndExitUsesConn00()
    {
        CCountryItemCollection countries = new CCountryItemCollection("0409");
        COperatorItemCollection operators = countries.GetOperatorList(SAMPLE_IMSI, eLaunchModeType.LAUNCHMODE_MANUAL);
        countries.IsPopAPNSetting(operators, APN_OPERATOR);

        // USER_INPUT_DATA was cleared in the constructor, so the placeholder is returned
        // unchanged.
        Assert.Equal("%%apn%%", Parm(countries.GetConnProvXML(operators, APN_OPERATOR, NordeRix.eAPPLYAPNSETTING.NEW_APNSETTING), "NAP-ADDRESS"));
        Assert.Equal("internet", Parm(countries.GetConnProvXML(operators, APN_OPERATOR, NordeRix.eAPPLYAPNSETTING.ORIGINIAL_APNSETTING), "NAP-ADDRESS"));
    }

    #endregion

    #region Helpers

    private void WriteDeviceIni(int nRestrictedSimForO2)
    {
        // Lines end in "\n"; BRARIBEXDevice and CID stay the same in every case.
        File.WriteAllText(Path.Combine(m_strRoot, "Device.ini"),
            "IMSI=" + SAMPLE_IMSI + "\nRestrictedSimForO2=" + nRestrictedSimForO2 + "\nCID=BRARI001\nBRARIBEXDevice=1\n");
    }

    private static CCountryItemCollection NewCountries(string strLocal)
    {
        CCountryItemCollection countries = new CCountryItemCollection(strLocal);
        // NewCountries is used wherever the country list must be filled; the SIM cases call
        // GetOperatorList(IMSI, mode) without it.
        Assert.True(countries.GetCountryList());
        return countries;
    }

    private static string Names(COperatorItemCollection operators)
    {
        // Order matters: the cases check which operator comes first.
        return string.Join("|", operators.Select(o => o.FolderName + " " + o.DisplayName));
    }

    // The value of the first parm of that name, null when there is none.
    private static string Parm(string strXml, string strName)
    {
        XElement parm = XDocument.Parse(strXml).Descendants("parm").FirstOrDefault(p => (string)p.Attribute("name") == strName);
        // Absent parm gives null, a parm with an empty value gives "", so the cases can tell a
        // removed parm from an emptied one.
        return parm == null ? null : (string)parm.Attribute("value");
    }

    private static string NullIfEmpty(string str)
    {
        // An emptied field removes its parm, so Parm then gives null.
        return str == "" ? null : str;
    }

    private static bool RestartFlag()
    {
        // The cast throws if the flag is missing or not a bool.
        return (bool)NordeRix.App.GetPopRestartWarningMsgFlag()[NordeRix.App.POPRESTARTWARNINGMSG];
    }

    #endregion
}
