/*
 * Sets up the app by registering either a mock or a remote data store with the dependency service,
 * showing the shell as the main page, and setting the scanner mode from the device's manufacturer
 * and model. Static fields hold configuration and the global state shared across the app. Scanned
 * barcodes reach the scanner page's buffer only while that page is active.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using IXLANO.GALTAZO.Scanner.Services;
using IXLANO.GALTAZO.Scanner.Views;
using IXLANO.GALTAZO.Shipper.Globals;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace IXLANO.GALTAZO.Scanner
{
    public partial class App : Application
    {
		public static string AzureBackendUrl = "https://galtazo.azurewebsites.net";
		public static string ApiEndpoint = "domino";
		public static bool UseMockDataStore = false;
		public static GlobalState GlobalState = new GlobalState();

		public MainMenuPage MainMenuPage;
		public ScannerPage ScannerPage;

		public App()
        {
            InitializeComponent();

			Device.SetFlags(new string[] { "CarouselView_Experimental", "IndicatorView_Experimental", "SwipeView_Experimental", "RadioButton_Experimental" });

			// Overwrites the initializer value, so the endpoint always comes from the global state
			// once the constructor runs.
			ApiEndpoint = GlobalState.APIEndpoint;

			// The store must be registered here because later code resolves IDataStore through
			// DependencyService.Get.
			if (UseMockDataStore)
			{
				DependencyService.Register<MockDataStore>();
			}
			else
			{
				DependencyService.Register<AzureDataStore>();
			}

            MainPage = new AppShell();

			GlobalState.ScannerMode = ScannerMode.Undefined;
			// The manufacturer is trimmed and lower-cased before comparison, and the model is
			// upper-cased, so a model of "rs35" becomes "RS35" and matches.
			if (Device.RuntimePlatform == Device.Android && DeviceInfo.Manufacturer.ToLowerInvariant().Trim() == "cipherlab" && DeviceInfo.Model.ToUpperInvariant().StartsWith("RS"))
			{
				GlobalState.ScannerMode = ScannerMode.CipherLab;
			}
		}

		public static bool IsConnectedToInternet()
		{
			if (UseMockDataStore)
				return true;

			return Connectivity.NetworkAccess == NetworkAccess.Internet;
		}

        public bool IsApiSessionKeyValid()
        {
            if (string.IsNullOrWhiteSpace(GlobalState.APISessionKey))
                return false;

            var dataStore = DependencyService.Get<IDataStore>();

            // Blocks the caller until the server time arrives, and any time later than
            // DateTime.MinValue counts as a valid session.
            var task = Task.Run(() => dataStore.GetServerTimeAsync());
            
            DateTime serverTime = task.Result;

            return serverTime > DateTime.MinValue;
        }

		public void HandleScannedBarcode(string barcode)
        {
			// A missing scanner page or a blank barcode is ignored without any signal.
			if (ScannerPage != null && !string.IsNullOrWhiteSpace(barcode))
			{
				if (GlobalState.IsScannerPageActive)
				{
					ScannerPage.AddBarcodeToBuffer(barcode);
				}
				else
				{
					// A scan that arrives while the page is inactive is not buffered, so it is
					// lost apart from this vibration.
					Vibration.Vibrate();
				}
			}
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
