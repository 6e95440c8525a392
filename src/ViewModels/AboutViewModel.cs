/*
 * Backs a settings screen. Paired boolean properties map radio-style toggles onto the application
 * mode and the scanner mode in App.GlobalState, and selecting a terminal writes its ID and name
 * there too. The user and endpoint values are read straight from shared state, so they only
 * refresh when UpdateCurrentUserControls or UpdateApiEndpointControls is called.
 * LoadTerminalsCommand refills Locations with active terminals and checks the stored terminal ID
 * against them. Logout clears the user and the stored API credentials, then goes to the login
 * route.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using IXLANO.GALTAZO.Shipper.Globals;
using IXLANO.GALTAZO.Shipper.Globals.Models;

namespace IXLANO.GALTAZO.Scanner.ViewModels
{
    public class AboutViewModel : BaseViewModel
    {
        /// <summary>
        /// The two mode properties are complements over one global value. Setting IsTerminalMode to
        /// false selects DriverMode, and setting IsDriverMode to false selects TerminalMode, so
        /// either toggle alone decides the mode.
        /// </summary>
        public bool IsTerminalMode
        {
            get => App.GlobalState.ScannerApplicationMode == ScannerApplicationMode.TerminalMode;
            set
            {
                App.GlobalState.ScannerApplicationMode = value == true ? ScannerApplicationMode.TerminalMode : ScannerApplicationMode.DriverMode;
                OnPropertyChanged(nameof(IsTerminalMode));
            }
        }
        public bool IsDriverMode
        {
            get => App.GlobalState.ScannerApplicationMode == ScannerApplicationMode.DriverMode;
            set
            {
                App.GlobalState.ScannerApplicationMode = value == true ? ScannerApplicationMode.DriverMode : ScannerApplicationMode.TerminalMode;
                OnPropertyChanged(nameof(IsDriverMode));
            }
        }
        /// <summary>
        /// Each scanner-kind setter writes only when given true. A false value, as a radio button
        /// sends when another one is chosen, leaves ScannerMode as it is, so the newly chosen kind
        /// is kept whichever event arrives last.
        /// </summary>
        public bool IsCameraScanner
        {
            get => App.GlobalState.ScannerMode == ScannerMode.CameraScanner;
            set
            {
                if (value == true)
                {
                    App.GlobalState.ScannerMode = ScannerMode.CameraScanner;
                }
                OnPropertyChanged(nameof(IsCameraScanner));
            }
        }
        public bool IsBluetoothScanner
        {
            get => App.GlobalState.ScannerMode == ScannerMode.BluetoothScanner;
            set
            {
                if (value == true)
                {
                    App.GlobalState.ScannerMode = ScannerMode.BluetoothScanner;
                }
                OnPropertyChanged(nameof(IsBluetoothScanner));
            }
        }
        public bool IsIntegratedScanner
        {
            get => App.GlobalState.ScannerMode == ScannerMode.IntegratedScanner;
            set
            {
                if (value == true)
                {
                    App.GlobalState.ScannerMode = ScannerMode.IntegratedScanner;
                }
                OnPropertyChanged(nameof(IsIntegratedScanner));
            }
        }

        Terminal m_SelectedTerminal;
        /// <summary>
        /// After the change is raised, a non-null terminal is copied into the global current
        /// terminal ID and name. Assigning null clears the selection here but keeps the global
        /// values.
        /// </summary>
        public Terminal SelectedTerminal
        {
            get => m_SelectedTerminal;
            set
            {
                SetProperty(ref m_SelectedTerminal, value);
                if (value != null)
                {
                    App.GlobalState.CurrentTerminalID = value.ID;
                    App.GlobalState.CurrentTerminalName = value.Name;
                }
            }
        }

        /// <summary>
        /// Computed from App.GlobalState.CurrentUser on each read. Nothing raises a change for
        /// these by itself, so UpdateCurrentUserControls must be called after the user changes.
        /// </summary>
        public string CurrentUserFullName => App.GlobalState.CurrentUser.FullName;
        public string CurrentUserCompanyName => App.GlobalState.CurrentUser.CompanyName;
        public string ApiEndpoint => App.ApiEndpoint;
        
        int m_LocationPickerSelectedIndex;
        public int LocationPickerSelectedIndex
        {
            get => m_LocationPickerSelectedIndex;
            set => SetProperty(ref m_LocationPickerSelectedIndex, value);
        }

        public ObservableCollection<Terminal> Locations { get; set; }

        public ICommand OpenWebCommand { get; }
        public ICommand LogoutCommand { get; }
        public ICommand LoadTerminalsCommand { get; }

        public AboutViewModel()
        {
            Title = "Settings";

            Locations = new ObservableCollection<Terminal>();

            // The IsBusy check stops a second tap from opening the browser again while the first
            // open is still pending.
            OpenWebCommand = new Command(async () =>
            {
                if (IsBusy)
                {
                    return;
                }

                IsBusy = true;

                await Browser.OpenAsync("http://www.shipping-vendor.example");

                IsBusy = false;
            });

            // The stored credentials are blanked along with the current user, so
            // LoginViewModel.IsReLoginSuccessful finds no username and returns false afterwards.
            LogoutCommand = new Command(() =>
            {
                App.GlobalState.ClearCurrentUser();
                App.GlobalState.APIUserName = App.GlobalState.APIPassword = string.Empty;
                Shell.Current.GoToAsync("//login");
            });

            LoadTerminalsCommand = new MvvmHelpers.Commands.AsyncCommand(ExecuteLoadTerminalsCommandAsync);
        }

        public void UpdateApiEndpointControls()
        {
            OnPropertyChanged(nameof(ApiEndpoint));
        }

        public void UpdateCurrentUserControls()
        {
            OnPropertyChanged(nameof(CurrentUserFullName));
            OnPropertyChanged(nameof(CurrentUserCompanyName));
        }

        /// <summary>
        /// Adds the IsBusy guard around LoadTerminals. LoadTerminals reports data-store failures
        /// with an alert; any other exception that escapes is discarded here, and IsBusy is reset
        /// either way.
        /// </summary>
        async Task ExecuteLoadTerminalsCommandAsync()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
                await LoadTerminals();
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        async Task LoadTerminals()
        {
            // Captured before the reload so the check below compares against the ID that was
            // stored before any selection changed.
            var terminalID = App.GlobalState.CurrentTerminalID;
            // The existing collection is cleared rather than replaced, so bound views keep the
            // same instance. A new one is made only if Locations was set to null.
            if (Locations == null)
            {
                Locations = new ObservableCollection<Terminal>();
            }
            else
            {
                Locations.Clear();
            }

            try
            {
                var terminals = await DataStore.GetMyTerminalsAsync(true);

                foreach (Terminal terminal in terminals)
                {
                    if (terminal.TerminalStatus == TerminalStatus.Active)
                    {
                        Locations.Add(terminal);

                    }
                }

                OnPropertyChanged(nameof(Locations));
                
                // IDs of 1 or less are left alone; 1 is the value this method stores for no
                // terminal. Example: a stored ID of 7 with active terminals 3 and 7 selects 7. If
                // 7 is inactive or missing, the global state falls back to ID 1 and "(none)".
                if (terminalID > 1)
                {
                    SelectedTerminal = Locations.FirstOrDefault(t => t.ID == terminalID);
                    if (SelectedTerminal != null)
                    {
                        if (SelectedTerminal.ID != terminalID)
                        {
                            App.GlobalState.CurrentTerminalID = SelectedTerminal.ID;
                            App.GlobalState.CurrentTerminalName = SelectedTerminal.Name;
                        }
                    }
                    else
                    {
                        App.GlobalState.CurrentTerminalID = 1;
                        App.GlobalState.CurrentTerminalName = "(none)";
                    }
                }
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert("ERROR", "Failed to Load Terminals!", "OK");
            }
        }
    }
}
