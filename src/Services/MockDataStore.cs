/*
 * Answers each backend call from data held in the class, with already completed tasks and no
 * network, while the buffer and history come from LocalDataStore. Authenticate writes GlobalState
 * as AzureDataStore does, using a new GUID as the session key. As a result, code that checks the
 * key or the stored credentials behaves the same in both stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXLANO.GALTAZO.Shipper.Globals.Models;

namespace IXLANO.GALTAZO.Scanner.Services
{
    /// <summary>
    /// Works offline: its own users and terminals, track log IDs counted in memory.
    /// </summary>
    public class MockDataStore : LocalDataStore, IDataStore
    {
        /// <summary>
        /// A single user; both fields must match exactly, including case.
        /// </summary>
        readonly (string Username, string Password, User User)[] users =
        {
            ("demo", "demo", new User { FullName = "Demo Driver", CompanyName = "Demo Shipping" }),
        };

        readonly List<Terminal> terminals = new List<Terminal>
        {
            new Terminal { ID = 2, Name = "Demo Terminal North", City = "Hamburg", CountryCode = "DE", RemoteIdentifier = "DEMO-N", TerminalStatus = TerminalStatus.Active },
            new Terminal { ID = 3, Name = "Demo Terminal South", City = "Munich", CountryCode = "DE", RemoteIdentifier = "DEMO-S", TerminalStatus = TerminalStatus.Active },
            new Terminal { ID = 4, Name = "Demo Terminal Closed", City = "Berlin", CountryCode = "DE", RemoteIdentifier = "DEMO-C", TerminalStatus = TerminalStatus.Inactive },
        };

        /// <summary>
        /// Pre-incremented from 0, so the first committed track log gets 1 and the next gets 2. The
        /// count lives only in this instance.
        /// </summary>
        int lastTrackLogEntryID;

        /// <summary>
        /// Nothing to build, since no requests are sent.
        /// </summary>
        public void BuildApiClient()
        {
        }

        public Task<DateTime> GetServerTimeAsync() => Task.FromResult(DateTime.UtcNow);

        public Task<User> Authenticate(string username, string password)
        {
            // With no match, FirstOrDefault gives the default tuple, whose User is null, so the
            // call returns null just as AzureDataStore does on a failure status.
            var user = users.FirstOrDefault(u => u.Username == username && u.Password == password).User;
            if (user != null)
            {
                App.GlobalState.APISessionKey = Guid.NewGuid().ToString();
                App.GlobalState.APIUserName = username;
                App.GlobalState.APIPassword = password;
            }

            return Task.FromResult(user);
        }

        /// <summary>
        /// Returns the list itself, so all three terminals come back, the inactive one included.
        /// </summary>
        public Task<IEnumerable<Terminal>> GetMyTerminalsAsync(bool forceRefresh = false) => Task.FromResult<IEnumerable<Terminal>>(terminals);

        /// <summary>
        /// Unknown IDs give null; for example ID 1 finds nothing, because the IDs run from 2 to 4.
        /// </summary>
        public Task<Terminal> GetCustomerTerminalAsync(int terminalID) => Task.FromResult(terminals.FirstOrDefault(t => t.ID == terminalID));

        /// <summary>
        /// The mock's terminals have no coordinates, so every one with the status counts as near.
        /// </summary>
        public Task<IEnumerable<Terminal>> GetTerminalsAsync(double latitude, double longitude, int radius, TerminalStatus status)
        {
            // For example, status Inactive returns only "Demo Terminal Closed", whatever the
            // position and radius.
            return Task.FromResult(terminals.Where(t => t.TerminalStatus == status));
        }

        public Task<TrackLogCreateResult> CreateTrackLogAsync(TrackLogCreateRequest request)
        {
            // A null request, a null ScanLog or an empty one is refused with ID 0, and the counter
            // does not advance.
            if (request == null || request.ScanLog == null || request.ScanLog.Count == 0)
            {
                return Task.FromResult(new TrackLogCreateResult { ErrorMessage = "Nothing to commit" });
            }

            return Task.FromResult(new TrackLogCreateResult { TrackLogEntryID = ++lastTrackLogEntryID });
        }
    }
}
