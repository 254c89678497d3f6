/*
 * Handles sign-in. It checks the input and connectivity, sets credentials on the shared proxy and
 * confirms them by fetching the profile. On success it stores the display name, user name and
 * password in secure storage, registers the push token and opens today's schedule. On arrival it
 * either logs off when the "action" parameter asks for it or goes straight to the schedule when
 * credentials are already stored. IsLoading and the button label are restored in the finally block
 * for every attempt that reaches the try.
 */
using Dalmedor.Data;
using Dalmedor.Tools;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using Plugin.FirebasePushNotification;
using Plugin.SecureStorage;
using Prism.Commands;
using Prism.Navigation;
using System;
using Xamarin.Forms;

namespace Dalmedor.ViewModels
{
    public class LoginPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Also the label the finally block restores after each attempt.
        /// </summary>
        private const string DefaultLoginButtonText = "Inloggen";

        private readonly INavigationService navigationService;

        public LoginPageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;

            this.CheckCredentialsCommand = new DelegateCommand(this.CheckCredentials);
            this.ForgotPasswordCommand = new DelegateCommand(this.ForgotPassword);
        }

        // ValidationMessage

        private string validationMessage;
        public string ValidationMessage
        {
            get { return this.validationMessage; }
            set { SetProperty(ref this.validationMessage, value); }
        }

        // UserName

        private string userName;
        public string UserName
        {
            get { return this.userName; }
            set { SetProperty(ref this.userName, value); }
        }

        // Password

        private string password;
        public string Password
        {
            get { return this.password; }
            set { SetProperty(ref this.password, value); }
        }

        // Button text

        private string buttonText = DefaultLoginButtonText;
        public string ButtonText
        {
            get { return this.buttonText; }
            set { SetProperty(ref this.buttonText, value); }
        }

        // Loading indicator

        private bool isLoading;
        public bool IsLoading
        {
            get { return this.isLoading; }
            set { SetProperty(ref this.isLoading, value); }
        }

        // CheckCredentials and login

        public DelegateCommand CheckCredentialsCommand { get; set; }
        private async void CheckCredentials()
        {
            // Checked first because credentials are written there on success; nothing else runs
            // when storage is unusable.
            if (!SecureStorageSupportProvider.IsSupportedAndErrorless())
            {
                ValidationMessage = "Cryptografische opslag niet ondersteund";
                return;
            }

            if (string.IsNullOrWhiteSpace(this.UserName) || string.IsNullOrWhiteSpace(this.Password))
            {
                // Name "a" with a blank password gives "Voer je wachtwoord in"; both blank gives
                // the combined message.
                if (string.IsNullOrWhiteSpace(this.UserName) && string.IsNullOrWhiteSpace(this.Password))
                {
                    ValidationMessage = "Voer je gebruikersnaam en wachtwoord in";
                }
                else if (string.IsNullOrWhiteSpace(this.UserName))
                {
                    ValidationMessage = "Voer je gebruikersnaam in";
                }
                else
                {
                    ValidationMessage = "Voer je wachtwoord in";
                }

                // Passes the message just set, so the net effect here is clearing the password
                // field.
                SetValidationMessageAndClearPassword(this.ValidationMessage);
                return;
            }

            try
            {
                this.IsLoading = true;
                this.ButtonText = "Inloggen...";

                if (CrossConnectivity.IsSupported && !CrossConnectivity.Current.IsConnected)
                {
                    SetValidationMessageAndClearPassword("Geen internetverbinding beschikbaar");
                    return;
                }

                // Set before the profile request because that request is how the credentials are
                // checked.
                App.DalmedorProxy.SetCredentials(this.UserName, this.Password);

                ProfileDto profile = await App.DalmedorProxy.GetProfileAsync();
                // A null profile counts as rejected credentials, and they are cleared so the proxy
                // does not keep them.
                if (profile == null)
                {
                    App.DalmedorProxy.ClearCredentials();
                    SetValidationMessageAndClearPassword("Ongeldige gebruikersnaam/wachtwoord combinatie");
                    return;
                }

                // Written only after the profile confirms the credentials; OnNavigatedTo's
                // auto-login looks for the username and password keys.
                CrossSecureStorage.Current.SetValue(SecureStorageNameProvider.GetValueName("displayname"), profile.FullName);
                CrossSecureStorage.Current.SetValue(SecureStorageNameProvider.GetValueName("username"), this.UserName);
                CrossSecureStorage.Current.SetValue(SecureStorageNameProvider.GetValueName("password"), this.Password);

                SetValidationMessageAndClearPassword(null);

                // Registration runs after the credentials are stored, so an exception here reaches
                // the catch with them already saved.
                await App.FirebaseDeviceRegister.RegisterAsync(CrossFirebasePushNotification.Current.Token);

                var navigationParameter = new NavigationParameters();
                navigationParameter.Add("date", DateTime.Today);
                // The absolute path starting with "/" replaces the navigation stack, so going back
                // does not return to the login page.
                await this.navigationService.NavigateAsync("/MyMasterDetail/MyNavigationPage/SchedulePage", navigationParameter);
            }
            catch (Exception ex)
            {
                // Any exception shows a generic message; unlike the validation paths, the password
                // is kept.
                this.ValidationMessage = "Kon niet inloggen. Probeer het later nog een keer.";
                Crashes.TrackError(ex);
            }
            finally
            {
                this.IsLoading = false;
                this.ButtonText = DefaultLoginButtonText;
            }
        }

        /// <summary>
        /// Used after failed checks and after success, so the password field does not keep its
        /// value.
        /// </summary>
        private void SetValidationMessageAndClearPassword(string message)
        {
            this.ValidationMessage = message;
            this.Password = null;
        }

        // ForgotPassword

        public DelegateCommand ForgotPasswordCommand { get; set; }
        private void ForgotPassword()
        {
            // Opens the password-reset page under the app domain through the platform's URI
            // handler.
            Device.OpenUri(new Uri(AppConstants.Domain + "site/WachtwoordVergeten.aspx"));
        }

        // OnNavigatedTo

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // The menu's log-off entry navigates here with action=logoff; the value arrives as a
            // string.
            if (parameters != null && parameters.ContainsKey("action") && (string)parameters["action"] == "logoff")
            {
                this.LogOff();
                return;
            }

            // Both keys are required for auto-login; the display name key is not checked.
            if (CrossSecureStorage.Current.HasKey(SecureStorageNameProvider.GetValueName("username"))
                && CrossSecureStorage.Current.HasKey(SecureStorageNameProvider.GetValueName("password")))
            {
                var navigationParameter = new NavigationParameters();
                navigationParameter.Add("date", DateTime.Today);
                await this.navigationService.NavigateAsync("/MyMasterDetail/MyNavigationPage/SchedulePage", navigationParameter);
            }
        }

        private async void LogOff()
        {
            if (App.DalmedorProxy.CredentialsAreSet())
            {
                // The unregister task is started but not awaited. Its result is read only if it
                // has already completed, so log-off carries on without waiting.
                var unregisterResult = App.FirebaseDeviceRegister.UnregisterAsync();
                if (unregisterResult.IsCompleted)
                {
                    _ = unregisterResult.Result;
                }
            }

            // Credentials are cleared whether or not unregistration was started.
            App.DalmedorProxy.ClearCredentials();

            CrossSecureStorage.Current.DeleteKey(SecureStorageNameProvider.GetValueName("displayname"));
            CrossSecureStorage.Current.DeleteKey(SecureStorageNameProvider.GetValueName("username"));
            CrossSecureStorage.Current.DeleteKey(SecureStorageNameProvider.GetValueName("password"));

            // Absolute navigation resets the stack to a fresh login page.
            await navigationService.NavigateAsync("/LoginPage");
        }
    }
}
