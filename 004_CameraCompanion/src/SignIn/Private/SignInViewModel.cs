/*
 * Runs the browser-based OAuth sign-in inside a dialog or window. On load it acquires temporary
 * credentials and sets Address to the authorize page carrying the temporary token. The view then
 * reports navigation, load and error events through the three commands. When the verifier parser
 * recognises a URI, navigation is cancelled, the verifier is exchanged for token credentials,
 * those are stored as runtime or persistent credentials, and the host is closed with true. Errors
 * show a message once and close with false; hasCanceledNavigation and isClosed stop messages from
 * appearing twice and a host from being closed again.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using Axis.UI.UIDispatcher;
using Axis.Web;
using Axis.Web.OAuth;
using CameraCompanion.Properties;
using CameraCompanion.SignIn.OAuth;
using Common.Localization;
using Common.OS;
using Common.Settings;

namespace CameraCompanion.SignIn.Private
{
    internal class SignInViewModel : ViewModelBase, ISignInViewModel
    {
        /// <summary>
        /// The placeholders are, in order: authorize endpoint, language code, temporary token,
        /// product version and OS version; the client value is fixed.
        /// </summary>
        private const string AddressFormat = "{0}?client=acc&lang={1}&oauth_token={2}&current={3}&os={4}";
        private static readonly Uri CallbackUrl = new Uri("https://www.vendor.example/");
        private readonly IViewModelBase hostViewModel;
        private readonly bool storeAsRuntimeCredentials;
        private readonly bool isDeleting;
        /// <summary>
        /// Chosen once from the host's type; Close uses it to pick either the dialog-result command
        /// or the window-close command.
        /// </summary>
        private readonly bool hasDialogParent;
        private readonly IViewService viewService;
        private readonly IDispatcherService dispatcherService;
        private readonly IVerifierParser verifierParser;
        private readonly IAxisOAuthEndpointsService axisOAuthEndpointsService;
        private readonly IOAuthService oAuthService;
        private readonly IClientCredentialsService clientCredentialsService;
        private readonly ITokenCredentialsService tokenCredentialsService;
        private readonly IVersionInfo versionInfo;
        private readonly IOSVersion osVersion;
        private readonly ILanguageService languageService;

        private readonly ICommand navigatingCommand;
        private readonly ICommand errorNavigatingCommand;
        private readonly ICommand loadCompletedCommand;

        /// <summary>
        /// Set once a verifier is found or an error is reported. It keeps the progress indicator in
        /// place of the browser and prevents a second error message.
        /// </summary>
        private bool hasCanceledNavigation;
        /// <summary>
        /// True after unload or a first Close. It makes Close run only once and suppresses error
        /// messages once the view is gone.
        /// </summary>
        private bool isClosed;
        /// <summary>
        /// Issued on load and needed again to exchange the verifier for token credentials, so the
        /// exchange only works after ShowSignInPageAsync has succeeded.
        /// </summary>
        private TemporaryCredentials temporaryCredentials;

        public SignInViewModel(
            SignInViewModelParameters parameters,
            IViewService viewService,
            IDispatcherService dispatcherService,
            IVerifierParser verifierParser,
            IAxisOAuthEndpointsService axisOAuthEndpointsService,
            IOAuthService oAuthService,
            IClientCredentialsService clientCredentialsService,
            ITokenCredentialsService tokenCredentialsService,
            IVersionInfo versionInfo,
            IOSVersion osVersion,
            ILanguageService languageService)
        {
            this.viewService = viewService;
            this.dispatcherService = dispatcherService;
            this.verifierParser = verifierParser;
            this.axisOAuthEndpointsService = axisOAuthEndpointsService;
            this.oAuthService = oAuthService;
            this.clientCredentialsService = clientCredentialsService;
            this.tokenCredentialsService = tokenCredentialsService;
            this.versionInfo = versionInfo;
            this.osVersion = osVersion;
            this.languageService = languageService;

            hostViewModel = parameters.HostViewModel;
            storeAsRuntimeCredentials = parameters.StoreAsRuntimeCredentials;
            isDeleting = parameters.IsDeleting;

            errorNavigatingCommand = new RelayCommand(ErrorNavigating);
            navigatingCommand = new RelayCommandAsync(NavigatingAsync);
            loadCompletedCommand = new RelayCommand(LoadCompleted);

            hasDialogParent = hostViewModel is DialogViewModelBase;
        }

        /// <summary>
        /// Stays null until the temporary credentials are acquired and the sign-in address is
        /// built.
        /// </summary>
        public Uri Address
        {
            get { return Get<Uri>(); }

            set { Set(value); }
        }

        public string HeaderText
        {
            get
            {
                return isDeleting
                           ? Resources.SignInDialog_HeaderDeleteInfo
                           : Resources.SignInDialog_HeaderInfo;
            }
        }

        public Visibility ProgressVisibility
        {
            get { return Get<Visibility>(); }

            private set { Set(value); }
        }

        public Visibility BrowserVisibility
        {
            get { return Get<Visibility>(); }

            private set { Set(value); }
        }

        public ICommand NavigatingCommand
        {
            get { return navigatingCommand; }
        }

        public ICommand ErrorNavigatingCommand
        {
            get { return errorNavigatingCommand; }
        }

        public ICommand LoadCompletedCommand
        {
            get { return loadCompletedCommand; }
        }

        /// <summary>
        /// ParentAsDialog needs the host to be a DialogViewModelBase, and ParentAsWindow needs a
        /// WindowViewModelBase. A host of any other type makes the window cast fail when Close
        /// runs.
        /// </summary>
        private DialogViewModelBase ParentAsDialog
        {
            get { return (DialogViewModelBase)hostViewModel; }
        }

        private WindowViewModelBase ParentAsWindow
        {
            get { return (WindowViewModelBase)hostViewModel; }
        }

        /// <summary>
        /// Resets both flags so a reloaded view starts fresh, hides the browser behind the progress
        /// indicator, then requests the sign-in page.
        /// </summary>
        public override async Task OnLoadedAsync()
        {
            isClosed = false;
            hasCanceledNavigation = false;

            ShowProgress();

            await ShowSignInPageAsync();
        }

        /// <summary>
        /// Marks the view closed so pending async work neither shows errors nor closes the host
        /// again.
        /// </summary>
        public override void OnUnloaded()
        {
            isClosed = true;
        }

        /// <summary>
        /// Any AxisWebException from the endpoint lookup, the credential request or the address
        /// building ends sign-in with false. The error box appears only if no error was shown yet
        /// and the view is still open, since the user may close it while a request is pending.
        /// </summary>
        private async Task ShowSignInPageAsync()
        {
            try
            {
                Log.Info("Acquiring temporary credentials");

                var axisOAuthUrl = await axisOAuthEndpointsService.GetTemporaryCredentialsEndpointAsync(CancellationToken.None).ConfigureAwait(true);

                var clientCredentials = clientCredentialsService.GetClientCredentials();
                temporaryCredentials = await oAuthService.AcquireTemporaryCredentialsAsync(axisOAuthUrl, clientCredentials, CallbackUrl, CancellationToken.None).ConfigureAwait(true);

                var signInPageAddress = await GetTemporaryCredentialsAddressAsync().ConfigureAwait(true);

                Address = signInPageAddress;
            }
            catch (AxisWebException e)
            {
                Log.Warn("Could not get temporary credentials from server: {0}", e);

                if (!hasCanceledNavigation && !isClosed)
                {
                    hasCanceledNavigation = true;

                    var errorMessageType = IsBlockedContact(e) ? ErrorMessageType.BlockedContact : ErrorMessageType.NoContact;
                    ShowErrorMessage(errorMessageType);
                }

                Close(false);
            }
        }

        /// <summary>
        /// Example: with authorize endpoint E, language code L, temporary token T, product version
        /// V and OS version O, the result is
        /// E?client=acc&amp;lang=L&amp;oauth_token=T&amp;current=V&amp;os=O. Invariant culture
        /// keeps the formatting independent of the user's regional settings.
        /// </summary>
        private async Task<Uri> GetTemporaryCredentialsAddressAsync()
        {
            var cultureInfo = CultureInfo.InvariantCulture;

            var authorizeEndpoint = await axisOAuthEndpointsService.GetAuthorizeEndpointAsync(CancellationToken.None).ConfigureAwait(true);
            var azureLanguageCode = LanguageCodeHelper.GetFiveLetterLanguageCode(languageService.GetSelectedLanguageCode());

            var address = string.Format(
                cultureInfo,
                AddressFormat,
                authorizeEndpoint,
                azureLanguageCode,
                temporaryCredentials.Token,
                versionInfo.Value.ProductVersion,
                osVersion.Value);

            return new Uri(address);
        }

        /// <summary>
        /// Runs on a browser navigation error. It reports the error and closes only if navigation
        /// was not already cancelled by a success or an earlier error.
        /// </summary>
        private void ErrorNavigating(object obj)
        {
            if (!hasCanceledNavigation)
            {
                Log.Warn("Could not navigate to sign in pages.");

                hasCanceledNavigation = true;
                ShowErrorMessage(ErrorMessageType.NoContact);

                Close(false);
            }
        }

        /// <summary>
        /// Called for every navigation. Progress is shown first, so a partly loaded page stays
        /// hidden until LoadCompleted. The argument must be a NavigatingData. When the parser finds
        /// a verifier in the target URI, the flag is set before cancelling so LoadCompleted does
        /// not reveal the browser, and then the credential exchange runs.
        /// </summary>
        private async Task NavigatingAsync(object navigatingData)
        {
            ShowProgress();

            var navData = (NavigatingData)navigatingData;

            Log.Info("ControlEvent - Navigating to: {0}", navData.Uri);

            var result = verifierParser.Parse(navData.Uri);
            if (result.IsSuccessful)
            {
                hasCanceledNavigation = true;

                navData.CancelNavigate();

                await TryStoreTokenCredentialsAsync(result).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Reveals the browser only while sign-in is still in progress.
        /// </summary>
        private void LoadCompleted(object obj)
        {
            if (!hasCanceledNavigation)
            {
                ShowBrowser();
            }
        }

        /// <summary>
        /// Exchanges the temporary credentials and the verifier for token credentials. Runtime
        /// storage is used when the host asked for it, and the persistent store otherwise.
        /// AxisWebException and COMException both show an error and close with false; other
        /// exceptions propagate.
        /// </summary>
        private async Task TryStoreTokenCredentialsAsync(VerificationResult result)
        {
            try
            {
                Log.Info("Acquiring token credentials using verifier");

                var axisOAuthUrl = await axisOAuthEndpointsService.GetTokenCredentialsEndpointAsync(CancellationToken.None).ConfigureAwait(true);

                var clientCredentials = clientCredentialsService.GetClientCredentials();
                var tokenCredentials = await oAuthService.AcquireTokenCredentialsAsync(axisOAuthUrl, clientCredentials, temporaryCredentials, result.Verifier, CancellationToken.None).ConfigureAwait(true);

                if (storeAsRuntimeCredentials)
                {
                    tokenCredentialsService.StoreRuntimeCredentials(tokenCredentials);
                }
                else
                {
                    tokenCredentialsService.StoreCredentials(tokenCredentials);
                }

                Close(true);
            }
            catch (AxisWebException e)
            {
                Log.Warn("Could not get token credentials from server: {0}", e);

                hasCanceledNavigation = true;
                var errorMessageType = IsBlockedContact(e) ? ErrorMessageType.BlockedContact : ErrorMessageType.NoContact;
                ShowErrorMessage(errorMessageType);

                Close(false);
            }
            catch (COMException e)
            {
                Log.Error("Unknown COMException, {0}", e);
                ShowErrorMessage(ErrorMessageType.NoContact);
                Close(false);
            }
        }

        /// <summary>
        /// True only for an AuthenticationException exactly two levels below e. That case gets the
        /// blocked-contact message; every other failure gets the plain no-contact one.
        /// </summary>
        private static bool IsBlockedContact(AxisWebException e)
        {
            return e.InnerException != null &&
                   e.InnerException.InnerException != null &&
                   e.InnerException.InnerException is AuthenticationException;
        }

        private void ShowProgress()
        {
            BrowserVisibility = Visibility.Collapsed;
            ProgressVisibility = Visibility.Visible;
        }

        private void ShowBrowser()
        {
            ProgressVisibility = Visibility.Collapsed;
            BrowserVisibility = Visibility.Visible;
        }

        /// <summary>
        /// The host command runs on the UI thread through the dispatcher. The guard, together with
        /// the flag set afterwards, makes later calls do nothing.
        /// </summary>
        private void Close(bool result)
        {
            if (isClosed)
            {
                return;
            }

            if (hasDialogParent) dispatcherService.DispatchOnUIThread(() => ParentAsDialog.DialogResultCommand.Execute(result));
            else dispatcherService.DispatchOnUIThread(() => ParentAsWindow.CloseCommand.Execute(result));

            isClosed = true;
        }

        /// <summary>
        /// Only two message types exist; any other value fails through Asserter. The message box
        /// uses this view model as its owner.
        /// </summary>
        private void ShowErrorMessage(ErrorMessageType errorMessageType)
        {
            string message;

            switch (errorMessageType)
            {
                case ErrorMessageType.NoContact:
                    message = Resources.SignInDialog_ErrorMessage;
                    break;
                case ErrorMessageType.BlockedContact:
                    message = Resources.SignInDialog_BlockedErrorMessage;
                    break;
                default:
                    throw Asserter.FailException("Unknown error message type: {0}", errorMessageType);
            }

            viewService.ShowMessageBox(this, message, Resources.SignInDialog_ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private enum ErrorMessageType
        {
            NoContact,
            BlockedContact
        }
    }
}
