/*
 * Turns the scanned barcode buffer into a check-in or check-out track log for one terminal.
 * DetermineLocation must run first and fills m_Terminal and ModeInfo. In driver mode it looks up
 * an active terminal near the device's GPS position; otherwise it fetches the terminal by the
 * stored current ID. Each command builds a request from m_Terminal and the buffer and sends it. On
 * a positive entry ID it records a history item, clears the buffer and returns to the root page.
 * ModeInfo also serves as the status line for failures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using IXLANO.GALTAZO.Scanner.Models;
using IXLANO.GALTAZO.Shipper.Globals.Models;
using IXLANO.GALTAZO.Shipper.Globals;

using Xamarin.Forms;
using Xamarin.Essentials;

namespace IXLANO.GALTAZO.Scanner.ViewModels
{
    public class CommitBarcodeBufferViewModel : BaseViewModel
    {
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

        public ICommand CheckInCommand { get; }
        public ICommand CheckOutCommand { get; }

        /// <summary>
        /// The terminal the next request is built for. It stays null until DetermineLocation
        /// succeeds, and while it is null both commands stop with the request-formation message.
        /// </summary>
        Terminal m_Terminal;

        /// <summary>
        /// Both info values come from global state and the buffer as they stand at construction.
        /// BufferInfo is not refreshed again by this class.
        /// </summary>
        public CommitBarcodeBufferViewModel()
        {
            CheckInCommand = new MvvmHelpers.Commands.AsyncCommand(ExecuteCheckInCommandAsync);
            CheckOutCommand = new MvvmHelpers.Commands.AsyncCommand(ExecuteCheckOutCommandAsync);

            UpdateModeInfo();
            UpdateBufferInfo();
        }

        public void UpdateModeInfo()
        {
            ModeInfo = App.GlobalState.CurrentTerminalName;
            OnPropertyChanged(nameof(ModeInfo));
        }

        public async Task DetermineLocation()
        {
            if (App.GlobalState.ScannerApplicationMode == ScannerApplicationMode.DriverMode)
            {
                await DetermineLocationByGPSPosition();
            }
            else
            {
                m_Terminal = await DataStore.GetCustomerTerminalAsync(App.GlobalState.CurrentTerminalID);
                // In terminal mode, a lookup that finds nothing is reported in ModeInfo and leaves
                // m_Terminal null.
                ModeInfo = m_Terminal == null ? "Failed to Locate Terminal by ID" : m_Terminal.Name;
            }
        }

        public async Task DetermineLocationByGPSPosition()
        {
            try
            {
                // Cleared first so a failed lookup never leaves a terminal from an earlier call in
                // place for a later check-in.
                m_Terminal = null;

                var location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium));

                if (location != null)
                {
                    Console.WriteLine($"Latitude: {location.Latitude}, Longitude: {location.Longitude}, Altitude: {location.Altitude}");

                    // Only active terminals near the coordinates are requested, and the first one
                    // returned is used. Any ordering comes from the data store.
                    var terminals = await DataStore.GetTerminalsAsync(location.Latitude, location.Longitude, 5000, TerminalStatus.Active);
                    if (terminals != null && terminals.Count() > 0)
                    {
                        m_Terminal = terminals.FirstOrDefault();
                        ModeInfo = m_Terminal.Name;
                    }
                    else
                    {
                        ModeInfo = "Failed to Locate Terminal by Coordinates";
                    }
                }
                else
                {
                    ModeInfo = "Failed to Determine Location";
                }
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                // Handle not supported on device exception
                Console.WriteLine("Exception: " + fnsEx.Message);
                ModeInfo = "Failed to Determine Location";
            }
            catch (FeatureNotEnabledException fneEx)
            {
                // Handle not enabled on device exception
                Console.WriteLine("Exception: " + fneEx.Message);
                ModeInfo = "Failed to Determine Location";
            }
            catch (PermissionException pEx)
            {
                // Handle permission exception
                Console.WriteLine("Exception: " + pEx.Message);
                ModeInfo = "Failed to Determine Location";
            }
            catch (Exception ex)
            {
                // Unable to get location
                Console.WriteLine("Exception: " + ex.Message);
                ModeInfo = "Failed to Determine Location";
            }
        }

        /// <summary>
        /// Sends the buffer as a Progress action. The early return for a null request still passes
        /// through the finally block, so IsBusy is reset. A result that is null, or that has a
        /// non-positive entry ID, keeps the buffer and shows the result's error message; that
        /// message is null when the result is null.
        /// </summary>
        async Task ExecuteCheckInCommandAsync()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
                var trackLogCreateRequest = GetTrackLogCreateRequest(TrackLogCreateRequestAction.Progress);
                if (trackLogCreateRequest == null)
                {
                    ModeInfo = "Failed to Form Track Log Creation Request";
                    return;
                }
                var trackLogCreateResult = await DataStore.CreateTrackLogAsync(trackLogCreateRequest);

                if (trackLogCreateResult != null && trackLogCreateResult.TrackLogEntryID > 0)
                {
                    await RecordHistoryItem(trackLogCreateRequest, trackLogCreateResult);

                    DataStore.ClearBarcodeBuffer();

                    await Shell.Current.Navigation.PopToRootAsync();
                }
                else
                {
                    ModeInfo = trackLogCreateResult?.ErrorMessage;
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The history entry reuses the server's track log entry ID. Text is the request's local
        /// time in general short date-time format followed by the action name. Description counts
        /// the scan log entries, so three scans give "3 barcodes".
        /// </summary>
        async Task RecordHistoryItem(TrackLogCreateRequest trackLogCreateRequest, TrackLogCreateResult trackLogCreateResult)
        {
            var newHistoryItem = new HistoryItem
            {
                Id = trackLogCreateResult.TrackLogEntryID,
                Text = $"{trackLogCreateRequest.dttmLocal:g} {trackLogCreateRequest.Action}",
                Description = $"{trackLogCreateRequest.ScanLog.Count} barcodes",
            };
            await DataStore.AddHistoryItemAsync(newHistoryItem);
        }

        /// <summary>
        /// Follows the same sequence as check-in but sends the Completed action.
        /// </summary>
        async Task ExecuteCheckOutCommandAsync()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
                var trackLogCreateRequest = GetTrackLogCreateRequest(TrackLogCreateRequestAction.Completed);
                if (trackLogCreateRequest != null)
                {
                    var trackLogCreateResult = await DataStore.CreateTrackLogAsync(trackLogCreateRequest);
                    if (trackLogCreateResult != null && trackLogCreateResult.TrackLogEntryID > 0)
                    {
                        await RecordHistoryItem(trackLogCreateRequest, trackLogCreateResult);

                        DataStore.ClearBarcodeBuffer();

                        await Shell.Current.Navigation.PopToRootAsync();
                    }
                    else
                    {
                        ModeInfo = trackLogCreateResult?.ErrorMessage;
                    }
                }
                else
                {
                    ModeInfo = "Failed to Form Track Log Creation Request";
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Returns null when there is no terminal. The request timestamp is local time from
        /// DateTime.Now, while each scan entry keeps its buffered ScanTime unchanged.
        /// </summary>
        TrackLogCreateRequest GetTrackLogCreateRequest(TrackLogCreateRequestAction trackLogCreateRequestAction)
        {
            if (m_Terminal == null)
            {
                return null;
            }

            var request = new TrackLogCreateRequest()
            {
                Action = trackLogCreateRequestAction,
                dttmLocal = DateTime.Now,
                LocationName = m_Terminal.Name,
                LocationCity = m_Terminal.City,
                LocationCountryCode = m_Terminal.CountryCode,
                TerminalIdentifier = m_Terminal.RemoteIdentifier,
                ScanLog = ConvertBarcodesBufferToScanLog(),
                Notes = string.Empty
            };

            return request;
        }

        List<TrackLogScanLogEntry> ConvertBarcodesBufferToScanLog()
        {
            List<TrackLogScanLogEntry> scanLog = new List<TrackLogScanLogEntry>();

            var barcodes = DataStore.GetBarcodeBuffer();
            // A null buffer produces an empty scan log rather than null, so callers can always
            // read ScanLog.Count.
            if (barcodes != null)
            {
                foreach (var barcode in barcodes)
                {
                    var logEntry = new TrackLogScanLogEntry()
                    {
                        Barcode = barcode.Barcode,
                        dttmScanUTC = barcode.ScanTime
                    };

                    scanLog.Add(logEntry);
                }
            }

            return scanLog;
        }

        /// <summary>
        /// Example: an empty buffer shows "0 barcodes" and disables the buffer commands; any
        /// positive count enables them.
        /// </summary>
        void UpdateBufferInfo()
        {
            int barcodes = DataStore.GetBarcodesCount();

            BufferInfo = $"{barcodes} barcodes";
            
            BufferCommandsEnabled = barcodes > 0;
        }
    }
}
