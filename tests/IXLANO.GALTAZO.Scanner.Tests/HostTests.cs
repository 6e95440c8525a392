using IXLANO.GALTAZO.Scanner.Host;
using Xamarin.Essentials;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXLANO.GALTAZO.Scanner.Tests;

/// <summary>
/// Each test runs the real app in the host on a new device, against the mock store or its own
/// backend stand-in on a free loopback port.
/// </summary>
public abstract class HostTests : IDisposable
{
    protected static readonly AppHost Host = new();
    protected Microsoft.AspNetCore.Builder.WebApplication Server;

    protected HostTests()
    {
        Preferences.Clear();
        foreach (var name in new[] { "STANDIN_BACKEND_URL", "STANDIN_MOCK", "STANDIN_NETWORK", "STANDIN_GPS", "STANDIN_MANUFACTURER", "STANDIN_MODEL" })
        {
            Environment.SetEnvironmentVariable(name, null);
        }
    }

    protected string StartServer()
    {
        Server = Backend.Create(["backend.json", "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning"]);
        Server.StartAsync().Wait();
        Environment.SetEnvironmentVariable("STANDIN_BACKEND_URL", Server.Urls.First());
        return Server.Urls.First();
    }

    /// <summary>
    /// Starts the app with the endpoint set and logs in; a null user starts the mock store.
    /// </summary>
    protected string LogIn(string user = null, string password = null)
    {
        if (user == null)
        {
            Environment.SetEnvironmentVariable("STANDIN_MOCK", "1");
            (user, password) = ("demo", "demo");
        }
        else if (Server == null)
        {
            StartServer();
        }
        App.GlobalState.APIEndpoint = "domino";
        Host.Start();
        return Run($"type Username: {user}", $"type Password: {password}", "tap Login");
    }

    /// <summary>
    /// Runs the commands; returns what the last printed and its screen.
    /// </summary>
    protected static string Run(params string[] commands) => commands.Select(Host.Run).ToList().Last();

    public void Dispose() => Server?.StopAsync().Wait();
}
