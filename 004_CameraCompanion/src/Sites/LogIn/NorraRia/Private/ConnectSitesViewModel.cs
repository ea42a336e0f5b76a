/*
 * Backs the view that lists stored sites and logs in to the selected one, or offers the setup
 * wizard. Each time the view loads, the site list is rebuilt from the site service, Enter is bound
 * to the login command, and a fresh cancellation source is made. Logging in stores the selected
 * site as the service's current site, awaits the login service and either opens the live view
 * workspaces or shows a message. The Show* flags are computed from IsLoggingIn and the site count
 * and raise no change events of their own, so every change to either is followed by
 * NotifyAllPropertiesChanged.
 */
using System;
using System.Reactive.Linq;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Axis.UI.Mvvm;
using CameraCompanion.ApplicationWindow;
using CameraCompanion.Common.UI.Controls.Messages;
using CameraCompanion.LogIn;
using CameraCompanion.Properties;
using CameraCompanion.Sites.LogIn.Private;
using Common.KeyboardManagement;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using JetBrains.Annotations;
using Common.Help;
using Axis.Core.Logging;
using CameraCompanion.ApplicationWindow.Private;
using System.Diagnostics.CodeAnalysis;

namespace CameraCompanion.Sites.LogIn.NorraRia.Private
{
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "It is not vital to dispose CancellationTokenSource.")]
    internal class ConnectSitesViewModel : ViewModelBase, IConnectSitesViewModel
    {
        private readonly ISiteService siteService;
        private readonly ILogInService logInService;
        private readonly IGlobalKeyboardService globalKeyboardService;
        private readonly IDeleteSiteService deleteSiteService;
        private readonly KeyGesture enterKey = new KeyGesture(Key.Enter);
        /// <summary>
        /// Cancels the login in progress. It is replaced at the start of each login, and
        /// CancelCommand acts on whichever one is current.
        /// </summary>
        private CancellationTokenSource logInCts;

        public ConnectSitesViewModel([NotNull] ConnectSitesExecuteActions executeActions,
                                     [NotNull] ISiteService siteService,
                                     [NotNull] ILogInService logInService,
                                     [NotNull] IGlobalKeyboardService globalKeyboardService,
                                     [NotNull] ISiteLimitService siteLimitService,
                                     [NotNull] IDeleteSiteService deleteSiteService)
        {
            this.siteService = siteService;
            this.logInService = logInService;
            this.globalKeyboardService = globalKeyboardService;
            this.deleteSiteService = deleteSiteService;
            // The wizard opens only through the site limit check. CanShowWizard turns the command
            // off while a login runs.
            ShowWizardCommand = new RelayCommand(() => siteLimitService.InvokeIfSiteLimitNotReached(executeActions.ShowWizardAction, this), CanShowWizard);
            ShowLiveviewWorkspaceAction = executeActions.ShowWorkspacesAction;
            Sites = new ObservableCollection<SiteViewModel>();
            LoginCommand = new RelayCommandAsync(LogInAsync);
            CancelCommand = new RelayCommand(Cancel);
        }

        public HelpId HelpId => HelpId.ConnectSitesMainView;
        public ICommand LoginCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand ShowWizardCommand { get; }

        public bool HasLoginError
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool IsLoggingIn
        {
            get => Get<bool>();
            set => Set(value);
        }

        public MessageType ErrorMessageType
        {
            get => Get<MessageType>();
            set => Set(value);
        }

        public string ErrorMessage
        {
            get => Get<string>();
            set => Set(value);
        }

        public SiteViewModel SelectedSite
        {
            get => Get<SiteViewModel>();
            set => Set(value);
        }

        /// <summary>
        /// Example: one site makes ShowSingleSite and ShowLogin true; three make ShowSiteList and
        /// ShowLogin true; none makes only ShowOnlyCreate true. While logging in, all four are
        /// false.
        /// </summary>
        public bool ShowSiteList => !IsLoggingIn && Sites.Count > 1;
        public bool ShowOnlyCreate => !IsLoggingIn && !Sites.Any();
        public bool ShowSingleSite => !IsLoggingIn && Sites.Count == 1;
        public bool ShowLogin => !IsLoggingIn && Sites.Any();

        public ObservableCollection<SiteViewModel> Sites { get; }
        private Action ShowLiveviewWorkspaceAction { get; }

        public override void OnLoaded()
        {
            logInCts = new CancellationTokenSource();
            // Enter runs the same command as the login button, so it passes the same
            // null-selection guard.
            globalKeyboardService.RegisterKeyListener(enterKey, () =>
            {
                LoginCommand.Execute(null);
                return true;
            });
            Sites.Clear();
            HasLoginError = false;

            foreach (Site site in siteService.Sites)
            {
                Sites.Add(new SiteViewModel(site, DeleteFuncAsync));
            }
            // With no sites, SelectedSite becomes null and LogInAsync returns without doing
            // anything.
            SelectedSite = Sites.FirstOrDefault();
            NotifyAllPropertiesChanged();
        }

        public override void OnUnloaded()
        {
            globalKeyboardService.UnregisterKeyListener(enterKey);
            logInCts?.Dispose();
        }

        private async Task DeleteFuncAsync(Guid guid)
        {
            await Axis.Core.Logging.Log.Context(async () =>
            {
                SiteViewModel siteToDelete = Sites.FirstOrDefault(s => s.Site.Id == guid);
                if (siteToDelete == null)
                {
                    Axis.Core.Logging.Log.Warn("Could not find site to delete.");
                    return;
                }

                // The site leaves the list only when the delete service reports success. A failed
                // or declined delete leaves it shown.
                bool deleteSucceeded = await deleteSiteService.DeleteSiteAsync(guid, this);
                if (deleteSucceeded)
                {
                    Sites.Remove(siteToDelete);
                }
            });
            // Runs after the delete so the Show* flags follow the new count, e.g. going from two
            // sites to one switches the list view to the single-site view.
            NotifyAllPropertiesChanged();
        }

        private void Cancel() => logInCts.Cancel();

        private async Task LogInAsync()
        {
            if (SelectedSite == null)
            {
                return;
            }
            IsLoggingIn = true;
            HasLoginError = false;
            NotifyAllPropertiesChanged();

            try
            {
                // Cancels any earlier login still running before a new source replaces it, so at
                // most one login token is live.
                logInCts.Cancel();
                logInCts = new CancellationTokenSource();

                // Set before the call, which is given only the token and no site.
                siteService.CurrentSite = SelectedSite.Site;
                LogInResult result = await logInService.LogInConnectAsync(logInCts.Token);

                if (result == LogInResult.Ok)
                {
                    ShowLiveviewWorkspaceAction();
                    // The finally block still runs on this path and clears IsLoggingIn.
                    return;
                }

                ReportResult(result);
            }
            catch (OperationCanceledException)
            {
                // Cancellation shows as information, not as an error.
                ReportResult(LogInResult.Canceled);
            }
            finally
            {
                IsLoggingIn = false;
                NotifyAllPropertiesChanged();
            }
        }

        private void ReportResult(LogInResult result)
        {
            switch (result)
            {
                // Not reached from LogInAsync, which returns before reporting Ok.
                case LogInResult.Ok:
                    break;
                case LogInResult.Canceled:
                    ErrorMessage = Resources.LogIn_ConnectionCanceled;
                    ErrorMessageType = MessageType.Information;
                    HasLoginError = true;
                    break;
                // Any result that is neither Ok nor Canceled shows the same
                // failed-to-contact-server error.
                default:
                    ErrorMessage = Resources.NorraRia_FailedToContactServerMessage;
                    ErrorMessageType = MessageType.Error;
                    HasLoginError = true;
                    break;
            }
        }

        private bool CanShowWizard() => !IsLoggingIn;
    }
}
