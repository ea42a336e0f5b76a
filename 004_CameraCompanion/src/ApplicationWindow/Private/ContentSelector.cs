using System;
using System.Linq;
using System.Threading.Tasks;
using Axis.UI.Mvvm;
using Axis.Core.Logging;
using CameraCompanion.ApplicationWindow.Sra;
using CameraCompanion.ApplicationWindow.Telemetry;
using CameraCompanion.ApplicationWindow.Workspace;
using CameraCompanion.LogIn;
using CameraCompanion.SetupWizard;
using CameraCompanion.Sites;
using CameraCompanion.Sites.LogIn.NorraRia;
using CameraCompanion.Sites.LogIn.NorraRia.Private;
using CameraCompanion.SignIn.OpenId;
using Common.FeatureToggling;

namespace CameraCompanion.ApplicationWindow.Private
{
    /// <summary>
    /// Chooses the page of the main window: first the one-time telemetry and remote access notices
    /// and the account sign-in,
    /// then the sign-in page when sites exist (else the get-started page), from there the setup
    /// wizard or the workspaces.
    /// </summary>
    internal class ContentSelector : IContentSelector
    {
        private readonly IMainWindowViewModel mainWindowViewModel;
        private readonly ISiteService siteService;
        private readonly Func<Action, ITelemetryNotificationMainWindowContent> telemetryNotificationProvider;
        private readonly Func<Action, ISraNotificationMainWindowContent> sraNotificationProvider;
        private readonly Func<GetStartedExecuteActions, IGetStartedControlViewModel> getStartedProvider;
        private readonly Func<LogInExecuteActions, ILogInControlViewModel> logInProvider;
        private readonly Func<WizardExecuteActions, IWizardControlViewModel> wizardProvider;
        private readonly Lazy<IWorkspaceContainerControlViewModel> workspaceContainer;
        private readonly SignIn.SolmeBex.ISignOutService signOutService;
        private readonly SignIn.SolmeBex.IInitializeSignInService initializeSignInService;
        private readonly INorraRiaSignInService norraRiaSignInService;
        private readonly IFeatureToggleService featureToggleService;
        private readonly Func<ConnectSitesExecuteActions, IConnectSitesViewModel> connectSitesProvider;

        public ContentSelector(IMainWindowViewModel mainWindowViewModel,
            ISiteService siteService,
            Func<Action, ITelemetryNotificationMainWindowContent> telemetryNotificationProvider,
            Func<Action, ISraNotificationMainWindowContent> sraNotificationProvider,
            Func<GetStartedExecuteActions, IGetStartedControlViewModel> getStartedProvider,
            Func<LogInExecuteActions, ILogInControlViewModel> logInProvider,
            Func<WizardExecuteActions, IWizardControlViewModel> wizardProvider,
            Lazy<IWorkspaceContainerControlViewModel> workspaceContainer,
            SignIn.SolmeBex.ISignOutService signOutService,
            SignIn.SolmeBex.IInitializeSignInService initializeSignInService,
            INorraRiaSignInService norraRiaSignInService,
            IFeatureToggleService featureToggleService,
            Func<ConnectSitesExecuteActions, IConnectSitesViewModel> connectSitesProvider)
        {
            this.initializeSignInService = initializeSignInService;
            this.norraRiaSignInService = norraRiaSignInService;
            this.featureToggleService = featureToggleService;
            this.connectSitesProvider = connectSitesProvider;
            this.signOutService = signOutService;
            this.mainWindowViewModel = mainWindowViewModel;
            this.siteService = siteService;
            this.telemetryNotificationProvider = telemetryNotificationProvider;
            this.sraNotificationProvider = sraNotificationProvider;
            this.getStartedProvider = getStartedProvider;
            this.logInProvider = logInProvider;
            this.wizardProvider = wizardProvider;
            this.workspaceContainer = workspaceContainer;
        }

        public void Start()
        {
            mainWindowViewModel.ShowSignInPageAction = ShowLogIn;
            signOutService.ShowSignInPageAction = ShowLogIn;
            signOutService.IsInWizard = () => mainWindowViewModel.CurrentContent is IWizardControlViewModel;
            Show(telemetryNotificationProvider(() => Show(sraNotificationProvider(() => SignInAndShowFirstPageAsync().FailOnFaulted()))));
        }

        /// <summary>
        /// Once at start: with cloud sites on, the cloud sign-in loads the cloud folders as sites;
        /// otherwise the vendor account sign-in is asked for when needed. The first page follows either way.
        /// </summary>
        private async Task SignInAndShowFirstPageAsync()
        {
            var owner = (IViewModelBase)mainWindowViewModel;
            try
            {
                if (featureToggleService.NorraRiaIsEnabled)
                {
                    await norraRiaSignInService.SignInIfNeededAsync(owner);
                }
                else
                {
                    await initializeSignInService.SignInIfNeededAsync(owner);
                }
            }
            finally
            {
                ShowFirstPage();
            }
        }

        private void ShowFirstPage()
        {
            if (siteService.Sites.Any())
            {
                ShowLogIn();
            }
            else
            {
                ShowGetStarted();
            }
        }

        private void ShowGetStarted()
        {
            Show(getStartedProvider(new GetStartedExecuteActions(ShowWizard, ShowLogIn)));
        }

        private void ShowLogIn()
        {
            // Cloud sites are logged in to from the cloud sites page.
            if (featureToggleService.NorraRiaIsEnabled)
            {
                Show(connectSitesProvider(new ConnectSitesExecuteActions(ShowWorkspaces, ShowWizard)));
                return;
            }

            Show(logInProvider(new LogInExecuteActions(ShowWizard, ShowWorkspaces, ShowGetStarted, ShowLogIn)));
        }

        private void ShowWizard()
        {
            Show(wizardProvider(new WizardExecuteActions(ShowFirstPage, ShowWorkspaces)));
        }

        private void ShowWorkspaces()
        {
            Show(workspaceContainer.Value);
        }

        private void Show(IMainWindowContent content)
        {
            Log.Info("Main window shows {0}", content.GetType().Name);
            mainWindowViewModel.CurrentContent = content;
        }
    }
}
