using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace IXLANO.GALTAZO.Scanner.Tests;

/// <summary>
/// The backend stand-in's rules that the jobs rest on.
/// </summary>
public class BackendRuleTests : HostTests
{
    readonly HttpClient client;

    /// <summary>
    /// The trailing slash after "api" makes relative paths such as "login" resolve under the
    /// endpoint instead of replacing its last segment.
    /// </summary>
    public BackendRuleTests() => client = new HttpClient { BaseAddress = new Uri(StartServer() + "/domino/api/") };

    async Task<string> LogInAs(string user)
    {
        var login = await client.PostAsJsonAsync("login", new { username = user, password = user + "-pass" });
        var key = (await login.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("sessionKey").GetString();
        // Without the Remove, a second key would be added beside the old one. The header would
        // then read as a comma-joined pair that matches no session.
        client.DefaultRequestHeaders.Remove("X-Session-Key");
        client.DefaultRequestHeaders.Add("X-Session-Key", key);
        return key;
    }

    async Task<int> Status(string path) => (int)(await client.GetAsync(path)).StatusCode;

    async Task<string> Ids(string path) => string.Join(",", (await client.GetFromJsonAsync<JsonElement>(path)).EnumerateArray().Select(t => t.GetProperty("remoteIdentifier").GetString()));

    [Fact]
    public async Task Session_keys_are_handed_out_for_the_right_password_and_checked()
    {
        Assert.Equal(200, await Status("servertime"));
        // "../../other/api/servertime" resolves to /other/api/servertime, so the endpoint filter
        // rejects the wrong name with 404.
        Assert.Equal(404, await Status("../../other/api/servertime"));
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.PostAsJsonAsync("login", new { username = "anna", password = "wrong" })).StatusCode);
        // With no key at all, the session group answers 401, while servertime stays open.
        Assert.Equal(401, await Status("terminals/my"));

        // Once a key is sent, servertime checks it as well: an unknown key gives 401, where no
        // header gave 200.
        client.DefaultRequestHeaders.Add("X-Session-Key", "unknown");
        Assert.Equal(401, await Status("servertime"));
        await LogInAs("anna");
        Assert.Equal(200, await Status("servertime"));
    }

    [Fact]
    public async Task Terminals_are_those_of_the_users_company_and_searched_by_distance()
    {
        await LogInAs("anna");
        // Only the terminals of the session user's company come back, in the order of the data
        // file.
        Assert.Equal("NF-HH1,NF-HH2,NF-HH3", await Ids("terminals/my"));
        // A terminal outside the user's company gives 404, the same as one that does not exist.
        Assert.Equal(404, await Status("terminals/21"));

        // Hafen is 90 m off, Altona (inactive) 3.5 km, Billbrook 7 km.
        const string near = "terminals?latitude=53.5405&longitude=9.9850&radius=";
        // Hafen at 90 m is inside 5000 m, Billbrook at 7 km is outside, and Altona is dropped by
        // its status. At 8000 m, Billbrook joins, sorted after the nearer Hafen.
        Assert.Equal("NF-HH1", await Ids(near + "5000&status=Active"));
        Assert.Equal("NF-HH1,NF-HH2", await Ids(near + "8000&status=Active"));
        Assert.Equal("NF-HH3", await Ids(near + "5000&status=Inactive"));
        // No terminal matches, and the empty array joins to "".
        Assert.Equal("", await Ids("terminals?latitude=48.13&longitude=11.65&radius=5000&status=Active"));
    }

    [Fact]
    public async Task Track_logs_need_barcodes_and_a_terminal_of_the_company_and_are_counted()
    {
        await LogInAs("anna");
        async Task<string> Post(string terminal, params string[] barcodes)
        {
            // With no barcodes, scanLog is an empty array, not null, so the server's Count check
            // rejects it.
            var response = await client.PostAsJsonAsync("tracklogs", new { terminalIdentifier = terminal, scanLog = barcodes.Select(b => new { barcode = b }) });
            return $"{(int)response.StatusCode} {await response.Content.ReadAsStringAsync()}";
        }

        // The barcode check comes before the terminal check, so this error wins even though NF-HH1
        // is valid.
        Assert.Equal("400 {\"trackLogEntryID\":0,\"errorMessage\":\"Empty scan log\"}", await Post("NF-HH1"));
        Assert.Equal("400 {\"trackLogEntryID\":0,\"errorMessage\":\"Unknown terminal SL-M1\"}", await Post("SL-M1", "111"));
        // Accepted logs are numbered by how many this server has kept, starting at 1. Rejected
        // ones do not count.
        Assert.Equal("200 {\"trackLogEntryID\":1}", await Post("NF-HH1", "111"));
        Assert.Equal("200 {\"trackLogEntryID\":2}", await Post("NF-HH2", "222"));
    }
}
