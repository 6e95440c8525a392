/*
 * Drives the login screen and a silent re-login. Editing the username, password or endpoint resets
 * AreCredentialsValid, which in turn clears the error text. The login command authenticates
 * through the data store, records the result in App.GlobalState.IsUserLoggedIn and goes to the
 * scan route on success. IsReLoginSuccessful repeats authentication synchronously from the stored
 * API credentials. A ClearError message from ConfigureConnectionViewModel also clears the error
 * text.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

using MvvmHelpers;
using MvvmHelpers.Commands;

using IXLANO.GALTAZO.Scanner.Models;
using IXLANO.GALTAZO.Scanner.Services;
using IXLANO.GALTAZO.Scanner.Views;
using IXLANO.GALTAZO.Shipper.Globals.Models;

namespace IXLANO.GALTAZO.Scanner.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        const string EmptyErrorMessage = " ";

        bool m_AreCredentialsValid;
        public bool AreCredentialsValid
        {
            get => m_AreCredentialsValid;
            // Every assignment clears ErrorMessage, even when the value is unchanged, so code that
            // sets this property must set any error text afterwards.
            set
            {
                ErrorMessage = EmptyErrorMessage;
                SetProperty(ref m_AreCredentialsValid, value);
            }
        }

        string m_ErrorMessage;
        public string ErrorMessage
        {
            get => m_ErrorMessage;
            set => SetProperty(ref m_ErrorMessage, value);
        }

        string m_Username;
        public string Username
        {
            get => m_Username;
            set
            {
                AreCredentialsValid = false;
                SetProperty(ref m_Username, value);
            }
        }

        string m_Password;
        public string Password
        {
            get => m_Password;
            set
            {
                AreCredentialsValid = false;
                SetProperty(ref m_Password, value);
            }
        }

        public string ApiEndpoint
        {
            get => App.ApiEndpoint;
            // SetProperty takes App.ApiEndpoint by ref, so it is a static field that this setter
            // writes directly. It is the same value ConfigureConnectionViewModel changes.
            set
            {
                AreCredentialsValid = false;
                SetProperty(ref App.ApiEndpoint, value);
            }
        }

        public ICommand LogInCommand { get; }

        public LoginViewModel()
        {
            m_ErrorMessage = EmptyErrorMessage;

            Title = "Login";

            LogInCommand = new MvvmHelpers.Commands.AsyncCommand(ExecuteLogInCommandAsync);

            MessagingCenter.Subscribe<ConfigureConnectionViewModel>(this, "ClearError", (sender) =>
            {
                ClearErrorMessage();
            });
        }

        public void UpdateApiEndpointControls()
        {
            OnPropertyChanged(nameof(ApiEndpoint));
        }

        public void ClearErrorMessage()
        {
            ErrorMessage = EmptyErrorMessage;
        }

        async Task ExecuteLogInCommandAsync()
        {
            if (IsBusy)
            {
                return;
            }

            ErrorMessage = EmptyErrorMessage;
            IsBusy = true;

            try
            {
                var (isAuthenticated, error) = await AuthenticateUser(Username, Password);
                // Order matters here: setting AreCredentialsValid wipes ErrorMessage, so the
                // authentication error is assigned after it.
                AreCredentialsValid = isAuthenticated;
                ErrorMessage = error;

                App.GlobalState.IsUserLoggedIn = AreCredentialsValid;

                if (AreCredentialsValid)
                {
                    ErrorMessage = EmptyErrorMessage;
                    await Shell.Current.GoToAsync("//scan");
                }
                else
                {
                    // Falls back to a generic message when authentication failed without usable
                    // text, such as an exception with an empty message.
                    if (string.IsNullOrEmpty(ErrorMessage) || ErrorMessage == EmptyErrorMessage)
                    {
                        ErrorMessage = "Credentials are invalid!";
                    }
                }

            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The checks run in order: an empty username fails before anything else, then connectivity
        /// is checked, then the data store is called. The password is passed on as given. A user
        /// that is found becomes the global current user, and exceptions are returned as their
        /// message instead of being thrown.
        /// </summary>
        async Task<(bool result, string message)> AuthenticateUser(string username, string password)
        {
            try
            {
                if (string.IsNullOrEmpty(username))
                {
                    return (false, "Missing credentials" );
                }

                if (!App.IsConnectedToInternet())
                {
                    return (false, "No internet connection" );
                }

                var user = await DataStore.Authenticate(username, password);
                if (user != null)
                {
                    App.GlobalState.CurrentUser = user;

                    return (true, string.Empty);
                }
                else
                {
                    return (false, "Invalid Credentials");
                }
            }
            catch (Exception ex)
            {
                return (false, ex.Message);
            }
        }

        /// <summary>
        /// When offline, this returns false without touching state. When online, a failed re-login
        /// also clears the logged-in flag and the session key.
        /// </summary>
        public bool IsConnectedToInternetAndReLoginSuccessful()
        {
            if (App.IsConnectedToInternet())
            {
                if (IsReLoginSuccessful())
                {
                    return true;
                }
                else
                {
                    App.GlobalState.IsUserLoggedIn = false;
                    App.GlobalState.APISessionKey = string.Empty;
                }
            }

            return false;
        }

        /// <summary>
        /// Needs a non-blank stored username and endpoint. It gets the data store through
        /// DependencyService and blocks the calling thread until the result is ready. A null user,
        /// or any exception (which Result delivers wrapped), returns false.
        /// </summary>
        public bool IsReLoginSuccessful()
        {
            string username = App.GlobalState.APIUserName;
            if (!string.IsNullOrWhiteSpace(username) && !string.IsNullOrWhiteSpace(ApiEndpoint))
            {
                var password = App.GlobalState.APIPassword;
                IDataStore dataStore = DependencyService.Get<IDataStore>();
                try
                {
                    var waitTask = Task.Run<User>(() => dataStore.Authenticate(username, password));
                    var user = waitTask.Result;
                    if (user != null)
                    {
                        App.GlobalState.CurrentUser = user;
 
                        return true;
                    }
                }
                catch (Exception)
                {

                }
            }

            return false;
        }
    }
}
