/*
 * Provides the two entry points to scanning. Each command empties the barcode buffer, then
 * navigates to the relative scannerpage route with mode set to checkin or checkout, so every
 * scanning session starts from an empty buffer.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace IXLANO.GALTAZO.Scanner.ViewModels
{
    public class MainMenuViewModel : BaseViewModel
    {
        public ICommand NavigateToCheckInPageCommand { get; }
        public ICommand NavigateToCheckOutPageCommand { get; }

        public MainMenuViewModel()
        {
            NavigateToCheckInPageCommand = new MvvmHelpers.Commands.AsyncCommand(ExecuteNavigateToCheckInPageCommandAsync);
            NavigateToCheckOutPageCommand = new MvvmHelpers.Commands.AsyncCommand(ExecuteNavigateToCheckOutPageCommandAsync);
        }

        async Task ExecuteNavigateToCheckInPageCommandAsync()
        {
            DataStore.ClearBarcodeBuffer();

            await Shell.Current.GoToAsync("scannerpage?mode=checkin");
        }

        async Task ExecuteNavigateToCheckOutPageCommandAsync()
        {
            DataStore.ClearBarcodeBuffer();

            await Shell.Current.GoToAsync("scannerpage?mode=checkout");
        }
    }
}
