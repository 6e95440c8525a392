/*
 * Edits and tests the API endpoint. Save and Test points App.ApiEndpoint at the entered value,
 * rebuilds the data store's client and asks the server for its time. A time above
 * DateTime.MinValue counts as success, and the value is then also saved to global state. A failure
 * or an exception restores the previous endpoint and client.
 */
using MvvmHelpers.Commands;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace IXLANO.GALTAZO.Scanner.ViewModels
{
    public class ConfigureConnectionViewModel : BaseViewModel
    {
        /// <summary>
        /// The cleared state for ErrorMessage; LoginViewModel uses the same single-space value.
        /// </summary>
        const string EmptyErrorMessage = " ";

        string m_ErrorMessage;
        public string ErrorMessage
        {
            get => m_ErrorMessage;
            set => SetProperty(ref m_ErrorMessage, value);
        }

        string m_APIEndpoint;
        public string APIEndpoint
        {
            get => m_APIEndpoint;
            set => SetProperty(ref m_APIEndpoint, value);
        }

        public ICommand SaveAndTestCommand { get; }
        public ICommand CancelCommand { get; }

        public ConfigureConnectionViewModel()
        {
            // The field is set directly, so the entry starts with the current endpoint without
            // raising a change.
            m_APIEndpoint = App.ApiEndpoint;
            ErrorMessage = EmptyErrorMessage;

            SaveAndTestCommand = new MvvmHelpers.Commands.AsyncCommand(ExecuteSaveAndTestCommandAsync);
            CancelCommand = new MvvmHelpers.Commands.AsyncCommand(ExecuteCancelCommandAsync);
        }

        async Task ExecuteSaveAndTestCommandAsync()
        {
            if (IsBusy)
            {
                return;
            }

            ErrorMessage = EmptyErrorMessage;

            // A blank or whitespace-only endpoint only sets the prompt message; IsBusy is not
            // touched on this path.
            if (!string.IsNullOrWhiteSpace(m_APIEndpoint))
            {
                IsBusy = true;

                var oldEndpoint = App.ApiEndpoint;
                try
                {
                    App.ApiEndpoint = m_APIEndpoint;
                    DataStore.BuildApiClient();

                    var serverTime = await DataStore.GetServerTimeAsync();
                    if(serverTime > DateTime.MinValue)
                    {
                        App.GlobalState.APIEndpoint = m_APIEndpoint;

                        await Application.Current.MainPage.DisplayAlert("SUCCESS", "Connection to " + APIEndpoint + " Succeeded!", "OK");

                        // LoginViewModel subscribes to this message and clears its own error once
                        // a working endpoint is saved.
                        MessagingCenter.Send(this, "ClearError");

                        await Shell.Current.GoToAsync("..");
                    }
                    else
                    {
                        // On failure the previous endpoint and client are restored, as they are
                        // after an exception.
                        App.ApiEndpoint = oldEndpoint;
                        DataStore.BuildApiClient();

                        ErrorMessage = "Connection Failed!";
                    }
                }
                catch (Exception ex)
                {
                    App.ApiEndpoint = oldEndpoint;
                    DataStore.BuildApiClient();

                    ErrorMessage = ex.Message;
                }
                finally
                {
                    IsBusy = false;
                }
            }
            else
            {
                ErrorMessage = "Enter Endpoint Name!";
            }
        }

        /// <summary>
        /// Cancel leaves App.ApiEndpoint untouched, since only Save and Test changes it.
        /// </summary>
        async Task ExecuteCancelCommandAsync()
        {
            ErrorMessage = EmptyErrorMessage;

            await Shell.Current.GoToAsync("..");
        }
    }
}
