using IXLANO.GALTAZO.Shipper.Globals;
using Xunit;

namespace IXLANO.GALTAZO.Scanner.Tests;

/// <summary>
/// History and Settings against the backend stand-in.
/// </summary>
public class HistorySettingsTests : HostTests
{
    [Fact]
    public void History_lists_the_commits_newest_first_and_opens_their_detail()
    {
        LogIn("anna", "anna-pass");
        // This makes two commits at Hamburg Hafen: a check-in with barcodes 1 and 2, then a
        // check-out with barcode 3.
        Run("open //settings", "pick Select Terminal: Hamburg Hafen", "open //scan", "scan 1", "scan 2", "tap Next", "tap CHECK IN", "scan 3", "tap Next", "tap CHECK OUT");

        // The pattern requires the 1-barcode check-out row above the 2-barcode check-in row, that
        // is, the later commit first.
        Assert.Matches(@"\nrow \d.* Completed \| 1 barcodes\nrow \d.* Progress \| 2 barcodes\n", Run("open //history"));
        // A row is tapped by its text, and its detail page lies under the //main/history route.
        var screen = Run("tap 1 barcodes");
        Assert.Matches(@"== \d.* Completed \[//main/history/", screen);
        Assert.Contains("label 1 barcodes", screen);
        Assert.Contains("== Recent Operations [//main/history]", Run("back"));
    }

    [Fact]
    public void Settings_show_the_user_keep_terminal_and_modes_and_log_out()
    {
        LogIn("anna", "anna-pass");
        var screen = Run("open //settings");
        Assert.Contains("label Current User: Anna Berger\nlabel Nordfracht\nlabel Connected to: domino", screen);
        // The picker starts with nothing chosen and lists only the active terminals, so Altona
        // does not appear.
        Assert.Contains("picker Select Terminal:  [Hamburg Hafen, Hamburg Billbrook]", screen);
        Assert.Contains("[browser] http://www.shipping-vendor.example", Run("tap About"));

        Run("pick Select Terminal: Hamburg Billbrook");
        Assert.Equal((12, "Hamburg Billbrook"), (App.GlobalState.CurrentTerminalID, App.GlobalState.CurrentTerminalName));
        // The choice survives leaving Settings and coming back.
        Assert.Contains("picker Select Terminal: Hamburg Billbrook [", Run("open //scan", "open //settings"));

        Run("tap Driver", "tap Camera");
        Assert.Equal(ScannerApplicationMode.DriverMode, App.GlobalState.ScannerApplicationMode);
        Assert.Equal(ScannerMode.CameraScanner, App.GlobalState.ScannerMode);
        Assert.Contains("camera (scanning)", Run("open //scan"));

        Assert.Contains("== Login [//login]", Run("open //settings", "tap Logout"));
        // The three strings are concatenated, so the assertion holds when each is empty or null.
        Assert.Equal("", App.GlobalState.APIUserName + App.GlobalState.APIPassword + App.GlobalState.APISessionKey);
        Assert.Null(App.GlobalState.CurrentUser.FullName);
        // Without a session, opening //login stays on the login screen.
        Assert.Contains("== Login [//login]", Run("open //login"));
    }

    [Fact]
    public void A_saved_terminal_that_is_no_longer_active_falls_back_to_none()
    {
        LogIn("anna", "anna-pass");
        // 13 is a terminal of the company that is missing from the picker's active list.
        App.GlobalState.CurrentTerminalID = 13;

        Assert.Contains("picker Select Terminal:  [Hamburg Hafen, Hamburg Billbrook]", Run("open //settings"));
        // The fallback is ID 1 with the name "(none)".
        Assert.Equal((1, "(none)"), (App.GlobalState.CurrentTerminalID, App.GlobalState.CurrentTerminalName));
    }
}
