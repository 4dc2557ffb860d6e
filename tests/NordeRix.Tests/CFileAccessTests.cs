// CFileAccess.ReadZipFileAsXMLString: a provisioning document read out of a .dbz carrier package (a zip archive);
// SaveFile: what it writes is what the next read gives, and a write that fails is reported.
using System;
using System.IO;
using System.IO.Compression;
using System.Xml.Linq;
using Xunit;

/// <summary>
/// xUnit creates a new instance for each test, so the constructor and Dispose give every test its
/// own temporary device root holding one freshly written carrier package.
/// </summary>
public class CFileAccessTests : IDisposable
{
    private const string CONN_XML = "<wap-provisioningdoc><characteristic type=\"CM_GPRSEntries\"><parm name=\"GPRSInfoAccessPointName\" value=\"mobile.o2.co.uk\" /></characteristic></wap-provisioningdoc>";

    /// <summary>
    /// The GUID in the folder name keeps parallel or leftover runs from sharing a root.
    /// </summary>
    private string m_strRoot = Path.Combine(Path.GetTempPath(), "CFileAccessTests_" + Guid.NewGuid().ToString("N"));

    public CFileAccessTests()
    {
        Directory.CreateDirectory(Path.Combine(m_strRoot, "Packages"));
        // The archive holds two entries, with the clear document first, so a read has to pick the
        // entry by its name rather than take the first one.
        using (ZipArchive archive = ZipFile.Open(Path.Combine(m_strRoot, "Packages", "MNS_Conn_23415_01.dbz"), ZipArchiveMode.Create))
        {
            using (StreamWriter writer = new StreamWriter(archive.CreateEntry("Conn_00_Clear.provxml").Open()))
            {
                writer.Write("<wap-provisioningdoc />");
            }
            using (StreamWriter writer = new StreamWriter(archive.CreateEntry("Conn_00.provxml").Open()))
            {
                writer.Write(CONN_XML);
            }
        }
        Microsoft.Phone.DeviceRoot.Path = m_strRoot;
    }

    public void Dispose()
    {
        Directory.Delete(m_strRoot, true);
    }

    [Fact]
    public void ReadsTheNamedEntry()
    {
        string szXML = new CFileAccess().ReadZipFileAsXMLString(@"\Packages\MNS_Conn_23415_01.dbz", "Conn_00.provxml");

        // The expected text is CONN_XML passed through XDocument.Parse and ToString, so the read
        // gives the entry back reformatted as XML, not its raw bytes.
        Assert.Equal(XDocument.Parse(CONN_XML).ToString(), szXML);
    }

    [Fact]
    public void MissingEntryGivesEmptyString()
    {
        // No entry of this name is in the archive; the read is expected to give an empty string
        // rather than throw.
        string szXML = new CFileAccess().ReadZipFileAsXMLString(@"\Packages\MNS_Conn_23415_01.dbz", "Conn_UserData.provxml");

        Assert.Equal("", szXML);
    }

    [Fact]
    public void SavedFileIsReadAnewAndAFailedWriteIsReported()
    {
        CFileAccess cFileAccess = new CFileAccess();
        cFileAccess.SaveFile(@"\Packages\Saved.txt", "first");
        Assert.Equal("first", cFileAccess.GetFileString(@"\Packages\Saved.txt"));

        // Overwriting must replace the old content: the next read gives "second", not
        // "firstsecond".
        Assert.True(cFileAccess.SaveFile(@"\Packages\Saved.txt", "second"));
        Assert.Equal("second", cFileAccess.GetFileString(@"\Packages\Saved.txt"));

        // Saved.txt is now a file, so a path that uses it as a folder cannot be written; SaveFile
        // is expected to return false rather than throw.
        Assert.False(cFileAccess.SaveFile(@"\Packages\Saved.txt\Inner.txt", "third"));
    }
}
