/*
 * Routes the login screen each time it appears: it reloads the app-level API endpoint into the
 * view model, redirects once to the connection configuration route when the endpoint is blank, and
 * otherwise opens the main route if the re-login check succeeds.
 */
using System;
using System.Threading.Tasks;
using IXLANO.GALTAZO.Scanner.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IXLANO.GALTAZO.Scanner.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Set before the first automatic redirect, so coming back without an endpoint shows an
        /// error instead of redirecting again in a loop.
        /// </summary>
        bool isConfigurationPageVisited;

        LoginViewModel viewModel;

        public LoginPage()
        {
            InitializeComponent();

            viewModel = new LoginViewModel();
            BindingContext = viewModel;
        }

        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await NavigateToConfigurationPage();
        }

        static async Task NavigateToConfigurationPage()
        {
            await Shell.Current.GoToAsync("//login/configureconnectionpage");
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Reloaded on every appearance because the configuration page may have changed
            // App.ApiEndpoint.
            viewModel.ApiEndpoint = App.ApiEndpoint;
            viewModel.ClearErrorMessage();
            viewModel.UpdateApiEndpointControls();

            if (string.IsNullOrWhiteSpace(viewModel.ApiEndpoint))
            {
                if (isConfigurationPageVisited)
                {
                    viewModel.ErrorMessage = "Missing Configuration! Tap on the Configure Connection link.";
                }
                else
                {
                    isConfigurationPageVisited = true;
                    await NavigateToConfigurationPage();
                }
            }
            else if (viewModel.IsConnectedToInternetAndReLoginSuccessful())
            {
                await Shell.Current.GoToAsync("//main");
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, so the page is never left this way.
            return true;
        }
    }
}
