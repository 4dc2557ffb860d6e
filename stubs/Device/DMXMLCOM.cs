// Stand-in for the phone image's DMXMLCOM.dll COM server (device management): provisioning and reset recorded under the device root.
using System;
using System.IO;
using Microsoft.Phone;

public interface IProvisonXML
{
    Int64 MultipleDMProvisionXML(Int32 nLen1, string szXML1, Int32 nLen2, string szXML2, Int32 nLen3, string szXML3, Int32 nLen4, string szXML4, Int32 nLen5, string szXML5);

    Int64 GetRestrictedSimForO2(ref UInt32 pnRestrictedSimForO2);

    Int64 DMResetDevice();
}

// <root>/Provisioning/provisioned.xml: each call starts with "<!-- MultipleDMProvisionXML -->",
// each non-empty document follows its own "<!-- document N -->" line (N: its place among the five).
public class CProvisonXML : IProvisonXML
{
    private const Int64 E_FAIL = unchecked((Int32)0x80004005);

    public Int64 MultipleDMProvisionXML(Int32 nLen1, string szXML1, Int32 nLen2, string szXML2, Int32 nLen3, string szXML3, Int32 nLen4, string szXML4, Int32 nLen5, string szXML5)
    {
        string[] szXMLs = new string[] { szXML1, szXML2, szXML3, szXML4, szXML5 };

        using (StreamWriter writer = File.AppendText(fnGetRecordPath("provisioned.xml")))
        {
            writer.WriteLine("<!-- MultipleDMProvisionXML -->");
            for (int i = 0; i < szXMLs.Length; ++i)
            {
                if (!string.IsNullOrEmpty(szXMLs[i]))
                {
                    writer.WriteLine("<!-- document {0} -->", i + 1);
                    writer.WriteLine(szXMLs[i]);
                }
            }
        }

        return 0;
    }

    // Device.ini's RestrictedSimForO2 (1: a restricted, prepaid O2 SIM).
    public Int64 GetRestrictedSimForO2(ref UInt32 pnRestrictedSimForO2)
    {
        if (!UInt32.TryParse(DeviceRoot.Get("RestrictedSimForO2"), out pnRestrictedSimForO2))
        {
            return E_FAIL;
        }

        return 0;
    }

    public Int64 DMResetDevice()
    {
        File.AppendAllText(fnGetRecordPath("reset.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " DMResetDevice" + Environment.NewLine);

        return 0;
    }

    private static string fnGetRecordPath(string strFile)
    {
        string strFolder = Path.Combine(DeviceRoot.Path, "Provisioning");
        Directory.CreateDirectory(strFolder);
        return Path.Combine(strFolder, strFile);
    }
}
