// The device-info library answers from the device root (each case loads BRARIBEX.DeviceInfo anew: it keeps its answers in statics).
using System;
using System.IO;
using System.Reflection;
using Xunit;

/// <summary>
/// Only fnStartDeviceInfo creates the root, so every test has to call it before Dispose deletes the
/// folder.
/// </summary>
public class DeviceInfoTests : IDisposable
{
    private string m_strRoot = Path.Combine(Path.GetTempPath(), "DeviceInfoTests_" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        Directory.Delete(m_strRoot, true);
    }

    // Writes the device root, then creates BRARIBEXDeviceInfo in a fresh load context.
    private dynamic fnStartDeviceInfo(string strIMSI, string strRomVersion, string strShipBuild)
    {
        Directory.CreateDirectory(m_strRoot);
        File.WriteAllText(Path.Combine(m_strRoot, "Device.ini"), "IMSI=" + strIMSI + "\n");
        // Device.ini is written with LF line endings and the .dat files with CRLF, so the library
        // is expected to read both.
        File.WriteAllText(Path.Combine(m_strRoot, "DeviceTargetingInfo.dat"), "ROMVersion=" + strRomVersion + "\r\n");
        File.WriteAllText(Path.Combine(m_strRoot, "Software_BRARIBEX.dat"), "Ship Build=" + strShipBuild + "\r\n");
        Microsoft.Phone.DeviceRoot.Path = m_strRoot;

        // A new AppLoadContext for each call loads another copy of the assembly, so values an
        // earlier test left in its statics are not seen here; "ConnectionSetup" is the constructor
        // argument.
        Assembly assembly = new PhoneHost.AppLoadContext().LoadFromAssemblyName(new AssemblyName("BRARIBEX.DeviceInfo"));
        return Activator.CreateInstance(assembly.GetType("BRARIBEX.DeviceInfo.BRARIBEXDeviceInfo"), "ConnectionSetup");
    }

    [Fact]
    public void SkuIsTheThirdPartOfTheRomVersion()
    {
        dynamic info = fnStartDeviceInfo("234150123456789", "2.5.401.1", "1");

        Assert.Equal("2.5.401.1", (string)info.GetRomVersion());
        Assert.Equal("401", (string)info.GetSkuID());
    }

    [Theory]
    [InlineData("1", true)]
    [InlineData("0", false)]
    public void ShipBuildComesFromSoftwareBRARIBEX(string strShipBuild, bool bExpected)
    {
        dynamic info = fnStartDeviceInfo("234150123456789", "2.5.401.1", strShipBuild);
        // The second instance comes from the same loaded type and so shares the first one's
        // statics; both are expected to report the same ship-build value.
        dynamic second = Activator.CreateInstance(((object)info).GetType(), "ConnectionSetup");

        Assert.Equal(bExpected, (bool)info.GetIsShipBuild());
        Assert.Equal(bExpected, (bool)second.GetIsShipBuild());
    }

    [Fact]
    public void MccAndMncAreCutFromTheImsi()
    {
        dynamic info = fnStartDeviceInfo("262071234567890", "2.5.401.1", "1");

        Assert.Equal("262071234567890", (string)info.GetIMSI());
        // The MCC is the first three digits of "262071234567890" ("262"), and the MNC is the next
        // two ("07"), kept with its leading zero as a string.
        Assert.Equal("262", (string)info.GetMcc());
        Assert.Equal("07", (string)info.GetMnc());
    }

    [Fact]
    public void UniqueIdsOfDifferentBytesDiffer()
    {
        dynamic info = fnStartDeviceInfo("234150123456789", "2.5.401.1", "1");
        // The line is added after the instance was made, and the first ID is read from it.
        File.AppendAllText(Path.Combine(m_strRoot, "Device.ini"), "DeviceUniqueId=010B\n");
        string strFirst = info.GetDeviceUniqueID();
        // WriteAllText replaces the whole file, which drops the IMSI line too; the same two bytes
        // in swapped order (01 0B against 0B 01) must give a different ID, so the second call has
        // to see the new file.
        File.WriteAllText(Path.Combine(m_strRoot, "Device.ini"), "DeviceUniqueId=0B01\n");

        Assert.NotEqual(strFirst, (string)info.GetDeviceUniqueID());
    }

    [Fact]
    public void ImsiShorterThanSixGivesNoMccOrMnc()
    {
        // A five-digit IMSI is under six digits, so both parts come back empty rather than a
        // partial MCC such as "234".
        dynamic info = fnStartDeviceInfo("23415", "2.5.401.1", "1");

        Assert.Equal("", (string)info.GetMcc());
        Assert.Equal("", (string)info.GetMnc());
    }
}
