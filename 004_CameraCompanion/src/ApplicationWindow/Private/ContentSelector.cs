using System;
using System.Linq;
using Axis.Core.Logging;
using CameraCompanion.ApplicationWindow.Sra;
using CameraCompanion.ApplicationWindow.Telemetry;
using CameraCompanion.ApplicationWindow.Workspace;
using CameraCompanion.LogIn;
using CameraCompanion.SetupWizard;
using CameraCompanion.Sites;

namespace CameraCompanion.ApplicationWindow.Private
{
    /// <summary>
    /// Chooses the page of the main window: first the one-time telemetry and remote access notices,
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

        public ContentSelector(IMainWindowViewModel mainWindowViewModel,
            ISiteService siteService,
            Func<Action, ITelemetryNotificationMainWindowContent> telemetryNotificationProvider,
            Func<Action, ISraNotificationMainWindowContent> sraNotificationProvider,
            Func<GetStartedExecuteActions, IGetStartedControlViewModel> getStartedProvider,
            Func<LogInExecuteActions, ILogInControlViewModel> logInProvider,
            Func<WizardExecuteActions, IWizardControlViewModel> wizardProvider,
            Lazy<IWorkspaceContainerControlViewModel> workspaceContainer,
            SignIn.SolmeBex.ISignOutService signOutService)
        {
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
            Show(telemetryNotificationProvider(() => Show(sraNotificationProvider(ShowFirstPage))));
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
