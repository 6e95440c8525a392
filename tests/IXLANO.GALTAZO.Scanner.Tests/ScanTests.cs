/*
 * Runs the app on the mock store and checks the scan page's buffer, camera mode, the main menu,
 * committing into history, and the scanner mode chosen from the device's maker and model. LogIn
 * with no user sets STANDIN_MOCK and logs in as demo/demo, so no server runs here.
 */
using IXLANO.GALTAZO.Shipper.Globals;
using Xunit;

namespace IXLANO.GALTAZO.Scanner.Tests;

/// <summary>
/// Scanning, the main menu, committing and CipherLab detection on the mock store.
/// </summary>
public class ScanTests : HostTests
{
    [Fact]
    public void Barcodes_reach_the_buffer_by_entry_scanner_and_simulate_and_leave_it_again()
    {
        Assert.Contains("== Scan Barcode [//main/scan]", LogIn());

        var screen = Run("enter Enter Barcode Here: 111", "scan 222", "tap Simulate");
        Assert.Contains("label 3 barcodes", screen);
        // Barcodes are listed newest first: the nine-digit simulated one, then 222, then 111.
        Assert.Matches(@"row \d{9} \|.*\nrow 222 \|.*\nrow 111 \|", screen);

        Assert.Contains("label 111 is already in the buffer!", Run("enter Enter Barcode Here: 111"));
        // An entry holding only a space counts as empty.
        Assert.Contains("label Empty Barcode!", Run("enter Enter Barcode Here:  "));

        // Remove Last drops the simulated barcode, the newest one, and the swipe deletes 111,
        // which leaves 222.
        screen = Run("tap Remove Last", "swipe 111: Delete");
        Assert.Contains("label 1 barcodes", screen);
        Assert.Contains("row 222", screen);

        screen = Run("tap Clear Buffer");
        Assert.Contains("label 0 barcodes", screen);
        // Next stays disabled while the buffer is empty.
        Assert.Contains("button Next (disabled)", screen);
    }

    [Fact]
    public void Camera_mode_scans_by_the_camera_view_and_a_scan_elsewhere_only_vibrates()
    {
        LogIn();
        var screen = Run("open //settings", "tap Camera", "open //scan");
        Assert.Contains("camera (scanning)", screen);
        Assert.DoesNotContain("entry Enter Barcode Here", screen);
        // The command delivers both texts to the camera view while it scans, and the newest is
        // listed first.
        Assert.Matches(@"row 556 \|.*\nrow 555 \|", Run("camera 555 556"));

        Run("open //history");
        // On a page other than the scanner, a hardware scan only vibrates and adds nothing to the
        // buffer.
        Assert.Contains("[vibrate]", Run("scan 666"));
        Assert.DoesNotContain("row 666", Run("open //scan"));
    }

    [Fact]
    public void Main_menu_empties_the_buffer_and_opens_the_scanner_in_its_mode()
    {
        LogIn();
        Run("scan 111", "open mainmenupage");

        // Check In opens a scanner page nested under the main menu with an empty buffer, although
        // 111 was scanned before.
        var screen = Run("tap Check In");
        Assert.Contains("[//main/scan/mainmenupage/scannerpage]", screen);
        Assert.Contains("label Check In", screen);
        Assert.Contains("label 0 barcodes", screen);
        Assert.Contains("label Check Out", Run("back", "tap Check Out"));

        // Back on the Scan tab, the hardware scanner fills the page shown.
        Assert.Contains("row 777", Run("back", "back", "scan 777"));
    }

    [Fact]
    public void Mock_store_commits_the_buffer_at_the_chosen_terminal_into_history()
    {
        LogIn();
        // Demo Terminal South is a terminal of the mock store.
        var screen = Run("open //settings", "pick Select Terminal: Demo Terminal South", "open //scan", "scan 111", "tap Next");
        Assert.Contains("== Commit", screen);
        Assert.Contains("label Demo Terminal South", screen);

        screen = Run("tap CHECK IN");
        Assert.Contains("[//main/scan]", screen);
        Assert.Contains("label 0 barcodes", screen);
        // The check-in appears in History with the status Progress.
        Assert.Contains("Progress | 1 barcodes", Run("open //history"));
    }

    [Fact]
    public void CipherLab_mode_needs_a_cipherlab_maker_and_an_RS_model()
    {
        // A maker name with surrounding spaces still counts as CipherLab.
        Environment.SetEnvironmentVariable("STANDIN_MANUFACTURER", " CipherLab ");
        Environment.SetEnvironmentVariable("STANDIN_MODEL", "RS35");
        // Host.Start runs the app's startup again, which reads the maker and model anew.
        Host.Start();
        Assert.Equal(ScannerMode.CipherLab, App.GlobalState.ScannerMode);

        Environment.SetEnvironmentVariable("STANDIN_MODEL", "CP60");
        Host.Start();
        // The same maker with a model not starting with RS leaves the mode Undefined.
        Assert.Equal(ScannerMode.Undefined, App.GlobalState.ScannerMode);
    }
}
