/*
 * A Xamarin.Forms page that builds one view model in its constructor and binds it, then on each
 * appearance refreshes endpoint and user controls before running the terminal-loading command.
 */
using System.ComponentModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using IXLANO.GALTAZO.Scanner.ViewModels;

namespace IXLANO.GALTAZO.Scanner.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible(false)]
    public partial class AboutPage : ContentPage
    {
        AboutViewModel m_ViewModel;

        public AboutPage()
        {
            InitializeComponent();

            m_ViewModel = new AboutViewModel();

            BindingContext = m_ViewModel;
        }

        protected override void OnAppearing()
        {
            // Keeps the base page behavior before the view model refreshes.
            base.OnAppearing();

            m_ViewModel.UpdateApiEndpointControls();
            m_ViewModel.UpdateCurrentUserControls();

            // Runs on every appearance with a null parameter.
            m_ViewModel.LoadTerminalsCommand.Execute(null);
        }
    }
}
