/*
 * Holds the app-wide settings and session state that the data stores and view models read through
 * App.GlobalState. Each persisted property reads and writes one Xamarin.Essentials preference
 * whose key is the property's own name, so renaming a property loses the value stored under the
 * old name. ScannerMode, the page flag, the login flag and CurrentUser start fresh in each
 * process.
 */
using IXLANO.GALTAZO.Shipper.Globals.Models;
using Xamarin.Essentials;

namespace IXLANO.GALTAZO.Shipper.Globals
{
    public enum ScannerMode
    {
        Undefined,
        CipherLab,
        CameraScanner,
        BluetoothScanner,
        IntegratedScanner
    }

    public enum ScannerApplicationMode
    {
        TerminalMode,
        DriverMode
    }

    /// <summary>
    /// The connection, credentials, terminal and application mode are kept in the device
    /// preferences, so they outlive a restart; the rest lives in memory.
    /// </summary>
    public class GlobalState
    {
        public string APIEndpoint
        {
            get => Preferences.Get(nameof(APIEndpoint), string.Empty);
            set => Preferences.Set(nameof(APIEndpoint), value);
        }

        public string APIUserName
        {
            get => Preferences.Get(nameof(APIUserName), string.Empty);
            set => Preferences.Set(nameof(APIUserName), value);
        }

        public string APIPassword
        {
            get => Preferences.Get(nameof(APIPassword), string.Empty);
            set => Preferences.Set(nameof(APIPassword), value);
        }

        public string APISessionKey
        {
            get => Preferences.Get(nameof(APISessionKey), string.Empty);
            set => Preferences.Set(nameof(APISessionKey), value);
        }

        public int CurrentTerminalID
        {
            // Reads 0 while no terminal has been stored.
            get => Preferences.Get(nameof(CurrentTerminalID), 0);
            set => Preferences.Set(nameof(CurrentTerminalID), value);
        }

        public string CurrentTerminalName
        {
            get => Preferences.Get(nameof(CurrentTerminalName), string.Empty);
            set => Preferences.Set(nameof(CurrentTerminalName), value);
        }

        public ScannerApplicationMode ScannerApplicationMode
        {
            // Stored as the member's integer, with TerminalMode as the default, so reordering the
            // enum's members changes what an already stored value means.
            get => (ScannerApplicationMode)Preferences.Get(nameof(ScannerApplicationMode), (int)ScannerApplicationMode.TerminalMode);
            set => Preferences.Set(nameof(ScannerApplicationMode), (int)value);
        }

        /// <summary>
        /// Not persisted; starts as Undefined, the enum's first member and default value.
        /// </summary>
        public ScannerMode ScannerMode { get; set; }

        public bool IsScannerPageActive { get; set; }

        public bool IsUserLoggedIn { get; set; }

        /// <summary>
        /// Starts as an empty User, not null, so reading CurrentUser's properties needs no null
        /// check.
        /// </summary>
        public User CurrentUser { get; set; } = new User();

        /// <summary>
        /// Empties the persisted session key, so AzureDataStore stops sending its session header,
        /// but keeps the stored endpoint, user name and password.
        /// </summary>
        public void ClearCurrentUser()
        {
            CurrentUser = new User();
            APISessionKey = string.Empty;
            IsUserLoggedIn = false;
        }
    }
}
