// The version-info library as a caller uses it (examples/VersionInfoExample).
using System;
using System.IO;
using Xunit;

public class VersionInfoTests
{
    [Fact]
    public void CallersTextsShowAndTheCustomizedSupportPageTurnsItsBrowser()
    {
        // Each run sets the device root to a new temp folder named with a fresh GUID, so files
        // left by earlier runs are never read here.
        Microsoft.Phone.DeviceRoot.Path = Path.Combine(Path.GetTempPath(), "VersionInfoTests_" + Guid.NewGuid().ToString("N"));

        // Assert.Equal compares the arrays element by element, so Run must return exactly these
        // lines in this order.
        Assert.Equal(new[]
        {
            "Example Program",
            "Version 2.5 (Build 100.7)",
            "Copyright 2009 - 2011",
            "/BRARIBEX.VersionInfo;component/PageHTMLContent_Customized.xaml shows http://support.example/www/CS_Mail.aspx at 480x800",
            "LandscapeLeft: browser at 800x480, turned 90 degrees"
        }, VersionInfoExample.Program.Run());
    }
}
