/*
 * Backs the sign-in window. It picks the login address from the environment setting and handles
 * two commands fed by the embedded browser. A redirect goes to the session store, and the window
 * closes once a session id is stored. A load-completed event closes the window on any non-success
 * status, and sets IsLogInPageLoaded when the loaded URL contains the login-page marker.
 */
using System;
using System.Windows.Input;
using CameraCompanion.SignIn.OpenId.Web;
using CameraCompanion.Settings;
using CefSharp;

namespace CameraCompanion.SignIn.OpenId
{
    internal class OpenIdSignInViewModel : Axis.UI.Mvvm.WindowViewModelBase, IOpenIdSignInViewModel
    {
        private const string LoginProductionAddress = "https://connect.vendor.example";
        private const string LoginBetaAddress = "https://beta.connect.vendor.example";
        private const string LoginCustomEnvironmentAddressFormat = "https://{0}.connect-dev.vendor.example";

        private readonly IOpenIdStoreSessionInMemoryService openIdStoreSessionInMemoryService;
        private const string LogInPageIdentifier = "idp/login";

        public OpenIdSignInViewModel(IOpenIdStoreSessionInMemoryService openIdStoreSessionInMemoryService, INorraRiaEnvironmentSetting norraRiaEnvironmentSetting)
        {
            this.openIdStoreSessionInMemoryService = openIdStoreSessionInMemoryService;
            RedirectCommand = new Axis.UI.Mvvm.RelayCommand(HandleRedirect);
            LoadCompletedCommand = new Axis.UI.Mvvm.RelayCommand(HandleLoadCompleted);

            var environment = norraRiaEnvironmentSetting.Value;
            // Matching ignores case: "prod" and "beta" pick the fixed addresses. Any other value,
            // for example "test", is placed into the {0} slot of the custom format.
            LoginAddress = environment.Equals("prod", StringComparison.OrdinalIgnoreCase)
                ? LoginProductionAddress
                : environment.Equals("beta", StringComparison.OrdinalIgnoreCase)
                    ? LoginBetaAddress
                    : LoginCustomEnvironmentAddressFormat.FormatInvariant(environment);
        }

        public string LoginAddress { get; }

        public bool IsLogInPageLoaded
        {
            get => Get<bool>();
            set => Set(value);
        }

        public ICommand RedirectCommand { get; }

        public ICommand LoadCompletedCommand { get; }

        private void HandleRedirect(object obj)
        {
            // Commands receive a plain object; anything that is not RedirectData is ignored.
            if (!(obj is RedirectData redirectData))
            {
                return;
            }

            // StoreSessionId returns false for redirects that are not the session callback, so the
            // window stays open through intermediate redirects.
            if (openIdStoreSessionInMemoryService.StoreSessionId(redirectData))
            {
                CloseWindow();
            }
        }

        private void HandleLoadCompleted(object obj)
        {
            if (!(obj is LoadCompletedData loadCompletedData))
            {
                return;
            }

            // A failed load closes the window but does not return, so the login-page check below
            // still runs.
            if (loadCompletedData.Status != UrlRequestStatus.Success)
            {
                CloseWindow();
            }

            // This is a substring match, so any loaded resource whose URL contains the marker sets
            // the flag. Nothing here sets it back to false.
            if (loadCompletedData.RequestUrl.Contains(LogInPageIdentifier))
            {
                IsLogInPageLoaded = true;
            }
        }

        private void CloseWindow()
        {
            CloseCommand.Execute(null);
        }
    }
}
