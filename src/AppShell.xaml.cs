/*
 * Builds the app shell and maps four route names to page types, so navigation can reach those
 * pages by string.
 */
using IXLANO.GALTAZO.Scanner.Views;
using Xamarin.Forms;

namespace IXLANO.GALTAZO.Scanner
{
	public partial class AppShell : Xamarin.Forms.Shell
	{
		public AppShell()
		{
			InitializeComponent();

			// Each route string must exactly match the name used when navigating.
			Routing.RegisterRoute("commitpage", typeof(CommitBarcodeBufferPage));
            Routing.RegisterRoute("configureconnectionpage", typeof(ConfigureConnectionPage));
            Routing.RegisterRoute("scannerpage", typeof(ScannerPage));
            Routing.RegisterRoute("mainmenupage", typeof(MainMenuPage));

        }
	}
}
