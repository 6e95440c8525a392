using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXLANO.GALTAZO.Scanner.Models;

namespace IXLANO.GALTAZO.Scanner.Services
{
    /// <summary>
    /// The barcode buffer and the history, kept in memory with the newest entry first; both data
    /// stores use it.
    /// </summary>
    public class LocalDataStore
    {
        readonly List<ScanLogEntry> barcodeBuffer = new List<ScanLogEntry>();
        readonly List<HistoryItem> history = new List<HistoryItem>();

        public IEnumerable<ScanLogEntry> GetBarcodeBuffer() => barcodeBuffer.ToList();

        public int GetBarcodesCount() => barcodeBuffer.Count;

        /// <summary>
        /// Returns false, and adds nothing, when the barcode is already in the buffer.
        /// </summary>
        public bool AddBarcodeToBuffer(string barcode)
        {
            if (barcodeBuffer.Any(entry => entry.Barcode == barcode))
            {
                return false;
            }

            barcodeBuffer.Insert(0, new ScanLogEntry { Barcode = barcode, ScanTime = DateTime.UtcNow });
            return true;
        }

        public void RemoveLastBarcode()
        {
            if (barcodeBuffer.Count > 0)
            {
                barcodeBuffer.RemoveAt(0);
            }
        }

        public void RemoveBarcode(ScanLogEntry entry) => barcodeBuffer.Remove(entry);

        public void ClearBarcodeBuffer() => barcodeBuffer.Clear();

        public Task AddHistoryItemAsync(HistoryItem item)
        {
            history.Insert(0, item);
            return Task.CompletedTask;
        }

        public Task<IEnumerable<HistoryItem>> GetHistoryAsync(bool forceRefresh = false) => Task.FromResult<IEnumerable<HistoryItem>>(history.ToList());
    }
}
