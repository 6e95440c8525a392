// Stand-in of the app's backend, to shared/api.md: checks passwords, hands out and checks session
// keys, answers the terminals of the session user's company, searches them by great-circle
// distance, and validates and keeps track logs in memory. Its data: the JSON file named by the
// first argument, else BACKEND_DATA, else the data.json beside it.
using System.Text.Json;

Backend.Create(args).Run();

public record BackendUser(string Username, string Password, string FullName, string CompanyName);

public record BackendTerminal(int Id, string Name, string City, string CountryCode, string RemoteIdentifier, string TerminalStatus, double Latitude, double Longitude, string CompanyName);

public record BackendData(string Endpoint, List<BackendUser> Users, List<BackendTerminal> Terminals);

public record Credentials(string Username, string Password);

public record TrackLogScanLogEntry(string Barcode);

public record TrackLog(string TerminalIdentifier, List<TrackLogScanLogEntry>? ScanLog);

public static class Backend
{
    public static WebApplication Create(string[] args)
    {
        var hasPath = args.Length > 0 && !args[0].StartsWith("--");
        var path = hasPath ? args[0] : Environment.GetEnvironmentVariable("BACKEND_DATA") ?? Path.Combine(AppContext.BaseDirectory, "data.json");
        var data = JsonSerializer.Deserialize<BackendData>(File.ReadAllText(path), JsonSerializerOptions.Web)!;
        var sessions = new Dictionary<string, BackendUser>();
        var trackLogs = new List<TrackLog>();

        var app = WebApplication.CreateBuilder(hasPath ? args[1..] : args).Build();

        BackendUser? SessionUser(HttpContext context)
        {
            lock (sessions)
            {
                return sessions.GetValueOrDefault(context.Request.Headers["X-Session-Key"].ToString());
            }
        }

        IEnumerable<BackendTerminal> Mine(HttpContext context) => data.Terminals.Where(t => t.CompanyName == SessionUser(context)!.CompanyName);

        var api = app.MapGroup("/{endpoint}/api").AddEndpointFilter(async (context, next) =>
            (string?)context.HttpContext.Request.RouteValues["endpoint"] == data.Endpoint ? await next(context) : Results.NotFound());

        api.MapGet("servertime", (HttpContext context) =>
            context.Request.Headers.ContainsKey("X-Session-Key") && SessionUser(context) == null ? Results.Unauthorized() : Results.Ok(DateTime.UtcNow));

        api.MapPost("login", (Credentials credentials) =>
        {
            var user = data.Users.FirstOrDefault(u => u.Username == credentials.Username && u.Password == credentials.Password);
            if (user == null)
            {
                return Results.Unauthorized();
            }

            var sessionKey = Guid.NewGuid().ToString("N");
            lock (sessions)
            {
                sessions[sessionKey] = user;
            }
            return Results.Ok(new { sessionKey, user = new { user.FullName, user.CompanyName } });
        });

        var session = api.MapGroup("").AddEndpointFilter(async (context, next) =>
            SessionUser(context.HttpContext) == null ? Results.Unauthorized() : await next(context));

        session.MapGet("terminals/my", (HttpContext context) => Mine(context));

        session.MapGet("terminals/{id:int}", (HttpContext context, int id) =>
            Mine(context).FirstOrDefault(t => t.Id == id) is { } terminal ? Results.Ok(terminal) : Results.NotFound());

        session.MapGet("terminals", (HttpContext context, double latitude, double longitude, double radius, string status) =>
            Mine(context)
                .Where(t => string.Equals(t.TerminalStatus, status, StringComparison.OrdinalIgnoreCase))
                .Select(t => (Terminal: t, Distance: Distance(latitude, longitude, t.Latitude, t.Longitude)))
                .Where(t => t.Distance <= radius)
                .OrderBy(t => t.Distance)
                .Select(t => t.Terminal));

        session.MapPost("tracklogs", (HttpContext context, TrackLog? trackLog) =>
        {
            var error = trackLog == null ? "Missing track log"
                : trackLog.ScanLog == null || trackLog.ScanLog.Count == 0 ? "Empty scan log"
                : !Mine(context).Any(t => t.RemoteIdentifier == trackLog.TerminalIdentifier) ? $"Unknown terminal {trackLog.TerminalIdentifier}"
                : null;
            if (error != null)
            {
                return Results.BadRequest(new { trackLogEntryID = 0, errorMessage = error });
            }

            lock (trackLogs)
            {
                trackLogs.Add(trackLog!);
                return Results.Ok(new { trackLogEntryID = trackLogs.Count });
            }
        });

        return app;
    }

    /// <summary>
    /// Great-circle distance in metres (haversine, mean earth radius).
    /// </summary>
    public static double Distance(double latitude1, double longitude1, double latitude2, double longitude2)
    {
        double Radians(double degrees) => degrees * Math.PI / 180;
        var a = Math.Pow(Math.Sin(Radians(latitude2 - latitude1) / 2), 2)
            + Math.Cos(Radians(latitude1)) * Math.Cos(Radians(latitude2)) * Math.Pow(Math.Sin(Radians(longitude2 - longitude1) / 2), 2);
        return 2 * 6371000 * Math.Asin(Math.Sqrt(a));
    }
}
