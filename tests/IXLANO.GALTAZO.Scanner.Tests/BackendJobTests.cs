using Xunit;

namespace IXLANO.GALTAZO.Scanner.Tests;

/// <summary>
/// Connection, log in, silent log in and commit against the backend stand-in.
/// </summary>
public class BackendJobTests : HostTests
{
    [Fact]
    public void Configure_connection_keeps_only_an_endpoint_that_answers()
    {
        // This test never calls LogIn, which would otherwise start the server, so it starts the
        // server itself.
        StartServer();
        // With the preferences cleared, no endpoint is stored, so the app opens on Configure
        // Connection.
        Assert.Contains("== Configure Connection", Host.Start());
        Assert.Contains("label Enter Endpoint Name!", Run("tap Save and Test"));
        // The server's endpoint filter answers 404 to any name but the one in backend.json, so
        // "nowhere" fails the test call.
        Assert.Contains("label Connection Failed!", Run("type Endpoint: nowhere", "tap Save and Test"));
        // Cancelling without a working endpoint leaves the app unconfigured.
        Assert.Contains("label Missing Configuration!", Run("tap Cancel"));

        var screen = Run("tap Configure Connection", "type Endpoint: domino", "tap Save and Test");
        Assert.Contains("[alert] SUCCESS: Connection to domino Succeeded!", screen);
        Assert.Contains("== Login [//login]", screen);
        Assert.Contains("label Connected to: domino", screen);
        Assert.DoesNotContain("Missing Configuration", screen);
        // Only an endpoint whose test call succeeded is kept in GlobalState.
        Assert.Equal("domino", App.GlobalState.APIEndpoint);
    }

    [Fact]
    public void Log_in_needs_a_user_name_a_network_and_the_right_password()
    {
        // Empty strings are not null, so LogIn uses the backend rather than the mock store, and
        // the empty user name is refused.
        Assert.Contains("label Missing credentials", LogIn("", ""));
        Assert.Contains("label Invalid Credentials", Run("type Username: anna", "type Password: wrong", "tap Login"));
        // The form still holds the wrong password here. The variable is cleared again right after,
        // so the last login can reach the server.
        Environment.SetEnvironmentVariable("STANDIN_NETWORK", "none");
        Assert.Contains("label No internet connection", Run("tap Login"));
        Environment.SetEnvironmentVariable("STANDIN_NETWORK", null);

        // Passwords in backend.json follow the user name plus "-pass", as BackendRuleTests.LogInAs
        // also assumes.
        Assert.Contains("== Scan Barcode [//main/scan]", Run("type Password: anna-pass", "tap Login"));
        Assert.Equal("Anna Berger", App.GlobalState.CurrentUser.FullName);
    }

    [Fact]
    public void A_restart_logs_in_again_by_itself_while_the_session_holds()
    {
        LogIn("anna", "anna-pass");
        // A second Host.Start acts as a restart, and the stored session key takes the app past the
        // login screen.
        Assert.Contains("== Scan Barcode [//main/scan]", Host.Start());
        Assert.True(Host.App.IsApiSessionKeyValid());

        // The server answers servertime with 401 for a session key it never handed out.
        App.GlobalState.APISessionKey = "unknown";
        Assert.False(Host.App.IsApiSessionKeyValid());
    }

    [Fact]
    public async Task Commit_finds_the_terminal_by_ID_or_GPS_and_sends_the_buffer()
    {
        LogIn("anna", "anna-pass");
        var screen = Run("open //settings", "pick Select Terminal: Hamburg Billbrook", "open //scan", "scan 111", "tap Next");
        Assert.Contains("label Hamburg Billbrook", screen);
        screen = Run("tap CHECK IN");
        Assert.Contains("== Scan Barcode [//main/scan]", screen);
        Assert.Contains("label 0 barcodes", screen);

        // These coordinates lie about 90 m from Hamburg Hafen, so in Driver mode the GPS search
        // finds that terminal.
        Environment.SetEnvironmentVariable("STANDIN_GPS", "53.5405,9.9850");
        Assert.Contains("label Hamburg Hafen", Run("open //settings", "tap Driver", "open //scan", "scan 222", "tap Next"));
        Assert.Contains("label 0 barcodes", Run("tap CHECK OUT"));

        Environment.SetEnvironmentVariable("STANDIN_GPS", "48.1300,11.6500");
        // The backend returns no active terminal near these coordinates, so no terminal is found
        // and the commit cannot be formed.
        Assert.Contains("label Failed to Locate Terminal by Coordinates", Run("scan 333", "tap Next"));
        Assert.Contains("label Failed to Form Track Log Creation Request", Run("tap CHECK IN"));

        // ID 21 is not a terminal of anna's company, so the server answers 404 to the lookup by
        // ID.
        App.GlobalState.CurrentTerminalID = 21;
        Assert.Contains("label Failed to Locate Terminal by ID", Run("back", "open //settings", "tap Terminal", "open //scan", "tap Next"));

        await Server.StopAsync();
        // ID 12 is a valid terminal (Hamburg Billbrook). With the server stopped, the lookup still
        // fails with the same message.
        App.GlobalState.CurrentTerminalID = 12;
        Assert.Contains("label Failed to Locate Terminal by ID", Run("back", "tap Next"));
    }
}
