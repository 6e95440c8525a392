/*
 * Talks to the backend over HTTP with JSON through Newtonsoft.Json, and inherits the in-memory
 * barcode buffer and history from LocalDataStore. Every request goes through SendAsync, which
 * builds the HttpClient on first use, adds the session key once Authenticate has stored one in
 * GlobalState, and serializes a body only for POST. The terminal and server-time reads go through
 * GetAsync, which turns failure statuses and unreachable servers into default values; Authenticate
 * and CreateTrackLogAsync read the response themselves.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using IXLANO.GALTAZO.Shipper.Globals.Models;
using Newtonsoft.Json;

namespace IXLANO.GALTAZO.Scanner.Services
{
    /// <summary>
    /// The backend's client: {App.AzureBackendUrl}/{App.ApiEndpoint}/api/.
    /// </summary>
    public class AzureDataStore : LocalDataStore, IDataStore
    {
        /// <summary>
        /// Null until BuildApiClient runs. SendAsync only builds the client when it is null, so a
        /// changed backend URL takes effect only on the next BuildApiClient call.
        /// </summary>
        HttpClient client;

        public void BuildApiClient()
        {
            // The trailing slash matters for standard URI resolution: "servertime" resolves to
            // .../api/servertime, whereas without the slash it would replace the "api" segment.
            client = new HttpClient { BaseAddress = new Uri($"{App.AzureBackendUrl}/{App.ApiEndpoint}/api/") };
        }

        async Task<HttpResponseMessage> SendAsync(HttpMethod method, string path, object body = null)
        {
            if (client == null)
            {
                BuildApiClient();
            }

            var request = new HttpRequestMessage(method, path);
            var sessionKey = App.GlobalState.APISessionKey;
            // No header is sent before a login, or after ClearCurrentUser has emptied the key.
            if (!string.IsNullOrEmpty(sessionKey))
            {
                request.Headers.Add("X-Session-Key", sessionKey);
            }
            // A GET carries no body, and any body argument passed with it is dropped.
            if (method == HttpMethod.Post)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }

            return await client.SendAsync(request);
        }

        /// <summary>
        /// The answer's body on success, otherwise (also when the server can't be reached) the
        /// type's default, which the callers take as "not found".
        /// </summary>
        async Task<T> GetAsync<T>(string path)
        {
            try
            {
                var response = await SendAsync(HttpMethod.Get, path);
                // default is null for reference types and DateTime.MinValue for DateTime, so a 404
                // on "terminals/7" gives a null Terminal.
                return response.IsSuccessStatusCode ? JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync()) : default;
            }
            catch (HttpRequestException)
            {
                return default;
            }
        }

        public async Task<DateTime> GetServerTimeAsync()
        {
            try
            {
                // Both outcomes give MinValue: GetAsync already turns failures into
                // default(DateTime), and any other exception is caught here.
                return await GetAsync<DateTime>("servertime");
            }
            catch (Exception)
            {
                return DateTime.MinValue;
            }
        }

        public async Task<User> Authenticate(string username, string password)
        {
            // An unreachable server is not caught here, so an HttpRequestException reaches the
            // caller.
            var response = await SendAsync(HttpMethod.Post, "login", new { username, password });
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            // The session key and credentials are stored only after a success status; any failure
            // status returns null and leaves GlobalState as it was.
            var login = JsonConvert.DeserializeObject<LoginResult>(await response.Content.ReadAsStringAsync());
            App.GlobalState.APISessionKey = login.SessionKey;
            App.GlobalState.APIUserName = username;
            App.GlobalState.APIPassword = password;

            return login.User;
        }

        public Task<IEnumerable<Terminal>> GetMyTerminalsAsync(bool forceRefresh = false) => GetAsync<IEnumerable<Terminal>>("terminals/my");

        public Task<Terminal> GetCustomerTerminalAsync(int terminalID) => GetAsync<Terminal>($"terminals/{terminalID}");

        public Task<IEnumerable<Terminal>> GetTerminalsAsync(double latitude, double longitude, int radius, TerminalStatus status)
        {
            // InvariantCulture keeps a dot as the decimal separator on any device culture, for
            // example 53.55 rather than 53,55. The status is written by its enum name, for example
            // Active.
            return GetAsync<IEnumerable<Terminal>>(string.Format(CultureInfo.InvariantCulture, "terminals?latitude={0}&longitude={1}&radius={2}&status={3}", latitude, longitude, radius, status));
        }

        public async Task<TrackLogCreateResult> CreateTrackLogAsync(TrackLogCreateRequest request)
        {
            try
            {
                var response = await SendAsync(HttpMethod.Post, "tracklogs", request);
                // The body is read whatever the status code.
                var result = JsonConvert.DeserializeObject<TrackLogCreateResult>(await response.Content.ReadAsStringAsync());

                // When the body deserializes to null, for example because it is empty, the result
                // carries the status instead, for example "502 Bad Gateway".
                return result ?? new TrackLogCreateResult { ErrorMessage = $"{(int)response.StatusCode} {response.ReasonPhrase}" };
            }
            catch (HttpRequestException ex)
            {
                return new TrackLogCreateResult { ErrorMessage = "Server not reachable: " + ex.Message };
            }
        }

        /// <summary>
        /// The shape of the login reply: the session key for later requests and the user that
        /// Authenticate returns.
        /// </summary>
        class LoginResult
        {
            public string SessionKey { get; set; }
            public User User { get; set; }
        }
    }
}
