/*
 * Gives each view model DataStore, looked up from DependencyService on every access rather than
 * cached.
 */
using IXLANO.GALTAZO.Scanner.Services;
using Xamarin.Forms;

namespace IXLANO.GALTAZO.Scanner.ViewModels
{
    public class BaseViewModel : MvvmHelpers.BaseViewModel
    {
        public IDataStore DataStore => DependencyService.Get<IDataStore>();
    }
}
