/*
 * The data operations that view models reach through DependencyService.Get in BaseViewModel.
 * AzureDataStore serves them from the backend and MockDataStore from fixed data; both inherit the
 * barcode buffer and history members from LocalDataStore. The members fall into three groups:
 * connection and login, terminals and track logs, and the in-memory buffer and history.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXLANO.GALTAZO.Scanner.Models;
using IXLANO.GALTAZO.Shipper.Globals.Models;

namespace IXLANO.GALTAZO.Scanner.Services
{
    public interface IDataStore
    {
        void BuildApiClient();
        Task<DateTime> GetServerTimeAsync();
        Task<User> Authenticate(string username, string password);

        Task<IEnumerable<Terminal>> GetMyTerminalsAsync(bool forceRefresh = false);
        Task<Terminal> GetCustomerTerminalAsync(int terminalID);
        Task<IEnumerable<Terminal>> GetTerminalsAsync(double latitude, double longitude, int radius, TerminalStatus status);
        Task<TrackLogCreateResult> CreateTrackLogAsync(TrackLogCreateRequest request);

        IEnumerable<ScanLogEntry> GetBarcodeBuffer();
        int GetBarcodesCount();
        bool AddBarcodeToBuffer(string barcode);
        void RemoveLastBarcode();
        void RemoveBarcode(ScanLogEntry entry);
        void ClearBarcodeBuffer();

        Task AddHistoryItemAsync(HistoryItem item);
        Task<IEnumerable<HistoryItem>> GetHistoryAsync(bool forceRefresh = false);
    }
}
