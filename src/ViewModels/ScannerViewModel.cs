/*
 * Backs the scanner page: typed, scanned or simulated barcodes go into the data store's buffer.
 * After each change ChangeBuffer rebuilds the bound collection, the count text and the enabled
 * flag from the store, so the store stays the single source of the list. The page itself is kept
 * to read its ModeID and to focus its entry, so UpdateModeInfo and UpdateBarcodeScanner need the
 * page's controls to exist. Errors such as empty or duplicate barcodes are shown through
 * ErrorMessage rather than thrown.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

using IXLANO.GALTAZO.Scanner.Models;
using IXLANO.GALTAZO.Scanner.Views;
using IXLANO.GALTAZO.Shipper.Globals;

namespace IXLANO.GALTAZO.Scanner.ViewModels
{
    /// <summary>
    /// Collects scanned barcodes into the buffer, newest first, before they are committed.
    /// </summary>
    public class ScannerViewModel : BaseViewModel
    {
        /// <summary>
        /// The only way the view model reaches the page's ModeID and its BarcodeEntry.
        /// </summary>
        readonly ScannerPage m_Page;
        readonly Random m_Random = new Random();

        string m_ModeInfo;
        public string ModeInfo
        {
            get => m_ModeInfo;
            set => SetProperty(ref m_ModeInfo, value);
        }

        string m_BufferInfo;
        public string BufferInfo
        {
            get => m_BufferInfo;
            set => SetProperty(ref m_BufferInfo, value);
        }

        bool m_BufferCommandsEnabled;
        public bool BufferCommandsEnabled
        {
            get => m_BufferCommandsEnabled;
            set => SetProperty(ref m_BufferCommandsEnabled, value);
        }

        /// <summary>
        /// Starts true, so the entry shows until UpdateBarcodeScanner has checked the scanner mode.
        /// </summary>
        bool m_IsManualEntry = true;
        /// <summary>
        /// False in camera mode, where the camera view takes the entry's place.
        /// </summary>
        public bool IsManualEntry
        {
            get => m_IsManualEntry;
            set => SetProperty(ref m_IsManualEntry, value);
        }

        string m_Barcode;
        public string Barcode
        {
            get => m_Barcode;
            set => SetProperty(ref m_Barcode, value);
        }

        string m_ErrorMessage;
        public string ErrorMessage
        {
            get => m_ErrorMessage;
            // Also raises IsErrorMessageVisible, because that derived property has no setter of
            // its own to announce a change.
            set => SetProperty(ref m_ErrorMessage, value, onChanged: () => OnPropertyChanged(nameof(IsErrorMessageVisible)));
        }

        public bool IsErrorMessageVisible => !string.IsNullOrEmpty(ErrorMessage);

        /// <summary>
        /// No change notification is raised for it.
        /// </summary>
        public bool IsSimulationCommandsVisible => App.UseMockDataStore;

        /// <summary>
        /// A copy that LoadBarcodeBuffer refills from the store; adding to it directly does not
        /// reach the store.
        /// </summary>
        public ObservableCollection<ScanLogEntry> BarcodeBuffer { get; } = new ObservableCollection<ScanLogEntry>();

        public ScanLogEntry SelectedEntry { get; set; }

        public ICommand AddBarcodeToBufferCommand { get; }
        public ICommand ClearBarcodeBufferCommand { get; }
        public ICommand RemoveLastBarcodeCommand { get; }
        public ICommand RemoveScanLogEntryCommand { get; }
        public ICommand SimulateScanCommand { get; }
        public ICommand NavigateToCommitPageCommand { get; }

        public ScannerViewModel(ScannerPage page)
        {
            m_Page = page;

            AddBarcodeToBufferCommand = new Command(ExecuteAddBarcodeToBufferCommand);
            // Every buffer command goes through ChangeBuffer, so the list and the count follow the
            // store.
            ClearBarcodeBufferCommand = new Command(() => ChangeBuffer(DataStore.ClearBarcodeBuffer));
            RemoveLastBarcodeCommand = new Command(() => ChangeBuffer(DataStore.RemoveLastBarcode));
            // Removes by reference. Rows of BarcodeBuffer hold the store's own entries, because
            // GetBarcodeBuffer copies the list but not the objects, so a tapped row is found.
            RemoveScanLogEntryCommand = new Command<ScanLogEntry>(entry => ChangeBuffer(() => DataStore.RemoveBarcode(entry)));
            SimulateScanCommand = new Command(() =>
            {
                // The upper bound of Random.Next is exclusive, so the codes run from 100000000 to
                // 999999998 and always have nine digits. A repeated draw is refused as a
                // duplicate.
                Barcode = m_Random.Next(100000000, 999999999).ToString();
                ExecuteAddBarcodeToBufferCommand();
            });
            NavigateToCommitPageCommand = new MvvmHelpers.Commands.AsyncCommand(() => Shell.Current.GoToAsync("commitpage"));
        }

        public void UpdateModeInfo()
        {
            // Any other ModeID, null included, shows the current terminal name.
            switch (m_Page.ModeID)
            {
                case "checkin":
                    ModeInfo = "Check In";
                    break;
                case "checkout":
                    ModeInfo = "Check Out";
                    break;
                default:
                    ModeInfo = App.GlobalState.CurrentTerminalName;
                    break;
            }
        }

        public void UpdateBarcodeScanner()
        {
            // Every mode except CameraScanner, Undefined included, uses the entry, which takes
            // focus at once so the next keyboard input goes into it.
            IsManualEntry = App.GlobalState.ScannerMode != ScannerMode.CameraScanner;
            if (IsManualEntry)
            {
                m_Page.BarcodeEntry.Focus();
            }
        }

        public void LoadBarcodeBuffer()
        {
            // Cleared and refilled rather than replaced, because the property has no setter and
            // the bound list follows this collection's change events.
            BarcodeBuffer.Clear();
            foreach (var entry in DataStore.GetBarcodeBuffer())
            {
                BarcodeBuffer.Add(entry);
            }
        }

        public void UpdateBufferInfo()
        {
            // For example, a count of 0 gives "0 barcodes" and disables the buffer commands.
            int barcodes = DataStore.GetBarcodesCount();

            BufferInfo = $"{barcodes} barcodes";
            BufferCommandsEnabled = barcodes > 0;
        }

        /// <summary>
        /// The entry is emptied for the next scan whether the barcode is taken or refused.
        /// </summary>
        void ExecuteAddBarcodeToBufferCommand()
        {
            // Kept in a local before the entry is cleared, because the checks below still need the
            // text.
            var barcode = Barcode;
            Barcode = string.Empty;

            // Whitespace-only input counts as empty. Other input goes to the store untrimmed, so "
            // 123" and "123" are different barcodes.
            if (string.IsNullOrWhiteSpace(barcode))
            {
                ErrorMessage = "Empty Barcode!";
            }
            else if (!DataStore.AddBarcodeToBuffer(barcode))
            {
                // LocalDataStore finds duplicates by exact string match. The buffer is unchanged,
                // so nothing is reloaded and the old list stays shown.
                ErrorMessage = $"{barcode} is already in the buffer!";
            }
            else
            {
                // Only a successful add reloads the list and the count, with clearing the old
                // error as the change.
                ChangeBuffer(() => ErrorMessage = string.Empty);
            }
        }

        /// <summary>
        /// The change runs first, then the list and the count are rebuilt from the store. A change
        /// that throws skips the rebuild.
        /// </summary>
        void ChangeBuffer(Action change)
        {
            change();
            LoadBarcodeBuffer();
            UpdateBufferInfo();
        }
    }
}
