/*
 * Static helpers that reset the device through a registered provisioning COM object and end the
 * application.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Windows.Threading;
using Microsoft.Phone.InteropServices;

public class CommonAPI
{
    public static void RestartDevice()
    {
        BRARIBEXDebug.LogReg("[CommonAPI] RestartDevice+");
        try
        {
            UInt32 dwResult = ComBridge.RegisterComDll("Applications\\Install\\a858791b-15c9-421d-aef7-f1f411e2b407\\Install\\DMXMLCOM.dll", new Guid("9B0F4E01-7172-4A75-86AC-7F27AA9DD02D"));
            // A nonzero registration result becomes an exception, so it reaches the same catch
            // that logs other failures.
            if (dwResult != 0)
                throw new Exception("RegisterComDll Failed.");

            IProvisonXML provisoingCom = new CProvisonXML();

            Int64 dwRet = provisoingCom.DMResetDevice();

            // A return of zero is logged as success and any other value as failure; nothing is
            // returned to the caller.
            if (0 == dwRet)
            {
                BRARIBEXDebug.LogReg("[CommonAPI] RestartDevice: Success, lRet = {0}", dwRet);
            }
            else
            {
                BRARIBEXDebug.LogReg("[CommonAPI] RestartDevice: Fail, lRet = {0}", dwRet);

            }
        }
        catch (Exception e)
        {
            BRARIBEXDebug.LogReg("[CommonAPI] RestartDevice Msg: {0}", e.Message);
            BRARIBEXDebug.LogReg("[CommonAPI] RestartDevice Exception: {0}", e.ToString());
        }
        BRARIBEXDebug.LogReg("[CommonAPI] RestartDevice-");
    }

    public static void ExitAP()
    {
        BRARIBEXDebug.LogReg("[CommonAPI] ExitAP+");

        // Exit is called on a newly created XNA Game object.
        new Microsoft.Xna.Framework.Game().Exit();

        BRARIBEXDebug.LogReg("[CommonAPI] ExitAP-");
    }
}
