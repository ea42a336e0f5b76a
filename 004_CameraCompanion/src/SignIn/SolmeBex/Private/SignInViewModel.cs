/*
 * Drives the browser-based OAuth sign-in page. When loaded it shows progress, requests temporary
 * credentials and sets Address to the authorize page built from them. The view reports navigation,
 * load and error events through the commands. Each navigation is checked for a verifier. Once one
 * is found, the navigation is cancelled and the verifier is exchanged for token credentials, which
 * are stored before the host is closed with true. Errors show a message box and close the host
 * with false. The hasCanceledNavigation and isClosed flags keep the browser hidden after a cancel
 * and let the host be closed at most once.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.Authentication;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using Axis.UI.UIDispatcher;
using Axis.Web;
using Axis.Web.OAuth;
using CameraCompanion.Properties;
using CameraCompanion.SignIn.SolmeBex.OAuth;
using CameraCompanion.SignIn.Private;
using Common.Localization;
using Common.OS;
using Common.Settings;
using Axis.Core.Contracts;

namespace CameraCompanion.SignIn.SolmeBex.Private
{
    internal class SignInViewModel : ViewModelBase, ISignInViewModel
    {
        /// <summary>
        /// Placeholder 0 takes the authorize endpoint. Placeholders 1 to 4 take the five-letter
        /// language code, the temporary token, the product version and the OS version, in that
        /// order.
        /// </summary>
        private const string AddressFormat = "{0}?client=acc&lang={1}&oauth_token={2}&current={3}&os={4}";
        private static readonly Uri CallbackUrl = new Uri("https://www.vendor.example/");
        private readonly IViewModelBase hostViewModel;
        private readonly bool storeAsRuntimeCredentials;
        private readonly bool isDeleting;
        /// <summary>
        /// Set at construction from the host's type; it decides which of the host's commands Close
        /// executes.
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

        /// <summary>
        /// Set once the page must not be shown or reported again: after a verifier is found or
        /// after an error is reported. LoadCompleted and ErrorNavigating both check it.
        /// </summary>
        private bool hasCanceledNavigation;
        /// <summary>
        /// True after Close or OnUnloaded. It stops Close from running the host command twice and
        /// stops the load-time error box when the view is already gone.
        /// </summary>
        private bool isClosed;
        /// <summary>
        /// Obtained in ShowSignInPageAsync; TryStoreTokenCredentialsAsync needs it later to
        /// exchange the verifier for token credentials.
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

            ErrorNavigatingCommand = new RelayCommand(ErrorNavigating);
            NavigatingCommand = new RelayCommandAsync(NavigatingAsync);
            LoadCompletedCommand = new RelayCommand(LoadCompleted);
            CloseCommand = new RelayCommand(() => Close(false));

            // A host that is not a DialogViewModelBase is treated as a WindowViewModelBase. If it
            // is neither, the cast in ParentAsWindow throws when Close runs.
            hasDialogParent = hostViewModel is DialogViewModelBase;
        }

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

        public ICommand NavigatingCommand { get; }
        public ICommand ErrorNavigatingCommand { get; }
        public ICommand LoadCompletedCommand { get; }
        public ICommand CloseCommand { get; }

        private DialogViewModelBase ParentAsDialog => (DialogViewModelBase) hostViewModel;
        private WindowViewModelBase ParentAsWindow => (WindowViewModelBase) hostViewModel;

        /// <summary>
        /// Resets both flags so the view model can be loaded again after an earlier close.
        /// </summary>
        public override async Task OnLoadedAsync()
        {
            isClosed = false;
            hasCanceledNavigation = false;

            ShowProgress();

            await ShowSignInPageAsync();
        }

        public override void OnUnloaded()
        {
            isClosed = true;
        }

        /// <summary>
        /// After a web error, the message box appears only if no earlier error was reported and the
        /// view is still open. Close(false) follows in either case and does nothing if the host is
        /// already closed.
        /// </summary>
        private async Task ShowSignInPageAsync()
        {
            try
            {
                Log.Info("Acquiring temporary credentials");

                temporaryCredentials = await oAuthService.AcquireTemporaryCredentialsAsync(
                    await axisOAuthEndpointsService.GetTemporaryCredentialsEndpointAsync(),
                    clientCredentialsService.GetClientCredentials(),
                    CallbackUrl);

                Address = await GetTemporaryCredentialsAddressAsync();
            }
            catch (AxisWebException e)
            {
                Log.Warn("Could not get temporary credentials from server: {0}", e);

                if (!hasCanceledNavigation && !isClosed)
                {
                    hasCanceledNavigation = true;

                    ShowErrorMessage(IsBlockedContact(e) ? ErrorMessageType.BlockedContact : ErrorMessageType.NoContact);
                }

                Close(false);
            }
        }

        /// <summary>
        /// Invariant culture keeps the formatting independent of the user's regional settings.
        /// </summary>
        private async Task<Uri> GetTemporaryCredentialsAddressAsync()
        {
            return new Uri(string.Format(
                CultureInfo.InvariantCulture,
                AddressFormat,
                await axisOAuthEndpointsService.GetAuthorizeEndpointAsync(),
                languageService.GetSelectedLanguageCode().GetFiveLetterLanguageCode(),
                temporaryCredentials.Token,
                versionInfo.Value.ProductVersion,
                osVersion.Value));
        }

        /// <summary>
        /// Handles a failed page navigation: it reports the failure once and closes the host with
        /// false. It is ignored once hasCanceledNavigation is set, so a cancelled or already
        /// reported navigation shows no second message.
        /// </summary>
        private void ErrorNavigating(object obj)
        {
            if (hasCanceledNavigation)
            {
                return;
            }

            Log.Warn("Could not navigate to sign in pages.");

            hasCanceledNavigation = true;

            ShowErrorMessage(ErrorMessageType.NoContact);

            Close(false);
        }

        /// <summary>
        /// Runs for every navigation, and progress stays visible until LoadCompleted shows the
        /// browser again. Pages without a verifier load normally.
        /// </summary>
        private async Task NavigatingAsync(object navigatingData)
        {
            ShowProgress();

            NavigatingData data = (NavigatingData) navigatingData;

            Log.Info("ControlEvent - Navigating to: {0}", data.Uri);

            VerificationResult result = verifierParser.Parse(data.Uri);

            if (!result.IsSuccessful)
            {
                return;
            }

            // Set before cancelling, so load or error events for this cancelled navigation keep
            // the browser hidden and report nothing.
            hasCanceledNavigation = true;

            data.CancelNavigate();

            await TryStoreTokenCredentialsAsync(result);
        }

        /// <summary>
        /// Shows the browser only while no navigation was cancelled; after a verifier or an error,
        /// the progress view stays.
        /// </summary>
        private void LoadCompleted(object obj)
        {
            if (!hasCanceledNavigation)
            {
                ShowBrowser();
            }
        }

        /// <summary>
        /// Exchanges the verifier, together with the temporary credentials, for token credentials.
        /// storeAsRuntimeCredentials chooses StoreRuntimeCredentials over StoreCredentials. Success
        /// closes the host with true. A web error shows the blocked or no-contact message, and a
        /// COMException shows the no-contact message; each then closes the host with false.
        /// </summary>
        private async Task TryStoreTokenCredentialsAsync(VerificationResult result)
        {
            try
            {
                Log.Info("Acquiring token credentials using verifier");

                TokenCredentials tokenCredentials = await oAuthService.AcquireTokenCredentialsAsync(
                    await axisOAuthEndpointsService.GetTokenCredentialsEndpointAsync(), 
                    clientCredentialsService.GetClientCredentials(),
                    temporaryCredentials, 
                    result.Verifier);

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

                ShowErrorMessage(IsBlockedContact(e) ? ErrorMessageType.BlockedContact : ErrorMessageType.NoContact);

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
        /// Chooses the blocked-contact message when the exception's inner exception itself wraps an
        /// AuthenticationException. Any other shape gives the no-contact message.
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
        /// The host's command is run through the UI-thread dispatcher. isClosed is set right after
        /// dispatching, so later calls cannot queue a second close.
        /// </summary>
        private void Close(bool result)
        {
            if (isClosed)
            {
                return;
            }

            if (hasDialogParent)
            {
                dispatcherService.DispatchOnUIThread(() => ParentAsDialog.DialogResultCommand.Execute(result));
            }
            else
            {
                dispatcherService.DispatchOnUIThread(() => ParentAsWindow.CloseCommand.Execute(result));
            }

            isClosed = true;
        }

        /// <summary>
        /// The message box is owned by this view model. An enum value outside the two cases fails
        /// through Asserter.
        /// </summary>
        private void ShowErrorMessage(ErrorMessageType errorMessageType)
        {
            string errorMessage;

            switch (errorMessageType)
            {
                case ErrorMessageType.NoContact:
                    errorMessage = Resources.SignInDialog_ErrorMessage;
                    break;

                case ErrorMessageType.BlockedContact:
                    errorMessage = Resources.SignInDialog_BlockedErrorMessage;
                    break;

                default:
                    throw Asserter.FailException("Unknown error message type: {0}", errorMessageType);
            }

            viewService.ShowMessageBox(
                this,
                errorMessage,
                Resources.SignInDialog_ErrorTitle,
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }

        /// <summary>
        /// BlockedContact is chosen only when IsBlockedContact matches; every other error path uses
        /// NoContact.
        /// </summary>
        private enum ErrorMessageType
        {
            NoContact,
            BlockedContact,
        }
    }
}
