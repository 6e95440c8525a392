/*
 * Code-behind of the connection page: the compiled XAML is built first, then a new
 * ConfigureConnectionViewModel becomes the binding context.
 */
using IXLANO.GALTAZO.Scanner.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IXLANO.GALTAZO.Scanner.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigureConnectionPage : ContentPage
    {
        public ConfigureConnectionPage()
        {
            InitializeComponent();

            BindingContext = new ConfigureConnectionViewModel();
        }
    }
}
