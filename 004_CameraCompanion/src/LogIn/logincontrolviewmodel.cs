/*
 * Drives the log-in page: it holds the typed password and remember-password flag, turns the log-in
 * command into a call to the log-in service, and maps each LogInResult to navigation or an error
 * message. LogInStatus is the state the view binds to, through the derived visibility properties
 * and command availability. OnLoadedAsync starts the page, subscribing to site changes, loading
 * the saved password and possibly logging in automatically after a site switch or a full-screen
 * start, retrying every 15 seconds while that keeps failing. OnUnloaded cancels any running
 * attempt and unsubscribes.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.ApplicationStartup.AutoStart;
using CameraCompanion.ApplicationWindow;
using CameraCompanion.Common;
using CameraCompanion.Common.Delay;
using CameraCompanion.Common.UI.Controls.Messages;
using CameraCompanion.Properties;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Import;
using CameraCompanion.Sites.LogIn;
using Common.Help;

namespace CameraCompanion.LogIn
{
	internal class LogInControlViewModel : ViewModelBase, ILogInControlViewModel, IMainWindowContent
	{
		/// <summary>
		/// Wait between automatic log-in retries in PerformReconnectionAttemptsAsync.
		/// </summary>
		private static readonly TimeSpan ReconnectInterval = TimeSpan.FromSeconds(15);

		private readonly ILogInService logInService;
		private readonly ISiteService siteService;
		private readonly ILogOutService logOutService;
		private readonly ISiteSelectionControlViewModel siteSelectionControlViewModel;
		private readonly IPasswordService passwordService;
		private readonly IViewService viewService;
		private readonly ICommandManagerService commandManagerService;
		private readonly IDelayService delayService;
		private readonly ICommand showGetStartedPageCommand;
		private readonly ISiteSession siteSession;

		/// <summary>
		/// LogInAsync replaces this source for every attempt, while Cancel, OnUnloaded and the
		/// retry loop each use whichever instance is current at the time.
		/// </summary>
		private CancellationTokenSource logInCts = new CancellationTokenSource();

		/// <summary>
		/// Read once from the setting and cleared by the first automatic log-in, so a later load of
		/// the page does not auto log in again for this reason.
		/// </summary>
		private bool startInFullScreen;
		/// <summary>
		/// Result of the latest attempt; it decides whether typing a password or changing the site
		/// clears a shown error.
		/// </summary>
		private LogInResult lastLogInResult;

		public LogInControlViewModel(
			LogInExecuteActions executeActions,
			ILogInService logInService,
			ISiteService siteService,
			Func<Action, Func<bool>, IImportSiteControlViewModel> importSiteControlViewModelProvider,
			IStartInFullScreenSetting startInFullScreenSetting,
			ILogOutService logOutService,
			Func<Action, ISiteSelectionControlViewModel> siteSelectionControlProvider,
			IPasswordService passwordService,
			IViewService viewService,
			ICommandManagerService commandManagerService,
			IDelayService delayService,
			ISiteLimitService siteLimitService,
			ISiteSession siteSession)
		{
			this.logInService = logInService;
			this.siteService = siteService;
			this.logOutService = logOutService;
			this.passwordService = passwordService;
			this.viewService = viewService;
			this.commandManagerService = commandManagerService;
			this.delayService = delayService;
			this.siteSession = siteSession;

			this.startInFullScreen = startInFullScreenSetting.Value;

			// Both child view models get the sign-in page action; import is allowed only while no
			// log-in runs, through CanImportSite.
			this.siteSelectionControlViewModel = siteSelectionControlProvider(executeActions.ShowSignInPageAction);
			this.ImportSiteControlViewModel = importSiteControlViewModelProvider(executeActions.ShowSignInPageAction, this.CanImportSite);

			// Opening the wizard goes through the site limit service, which gets the action and
			// this view model, and is disabled while a log-in is in progress.
			this.ShowWizardCommand = new RelayCommand(() => siteLimitService.InvokeIfSiteLimitNotReached(executeActions.ShowWizardAction, this), this.CanShowWizard);
			this.ShowWorkspacesCommand = new RelayCommand(executeActions.ShowWorkspacesAction);
			this.showGetStartedPageCommand = new RelayCommand(executeActions.ShowGetStartedPageAction);
			this.LogInCommand = new RelayCommandAsync(this.LogInAsync);
			// Cancel is enabled only during an attempt; it cancels the token that
			// PerformLogInAsync passes to the log-in service.
			this.CancelCommand = new RelayCommand(this.Cancel, () => this.LogInStatus == LogInStatus.InProgress);
		}

		public string CapsLockMessage => Resources.LogIn_CapsLockMessage;

		public LogInStatus LogInStatus
		{
			get { return this.Get<LogInStatus>(); }
			private set
			{
				// Each status change re-raises all property notifications, because the visibility
				// properties derive from the status, and asks for a command requery so checks such
				// as CanShowWizard refresh.
				this.Set(value);
				this.NotifyAllPropertiesChanged();
				this.commandManagerService.InvalidateRequerySuggested();
			}
		}

		public IImportSiteControlViewModel ImportSiteControlViewModel { get; }

		public ICommand ShowWizardCommand { get; }

		public ICommand ShowWorkspacesCommand { get; }

		public RelayCommandAsync LogInCommand { get; }

		public ICommand CancelCommand { get; }

		public string Password
		{
			get { return this.Get<string>(); }
			set
			{
				this.Set(value);
				// Editing the password after a wrong-password error returns to Ready and hides the
				// message; other errors, such as NoContact, stay shown.
				if (this.LogInStatus == LogInStatus.ShowErrorMessage && this.lastLogInResult == LogInResult.InvalidCredentials)
				{
					this.LogInStatus = LogInStatus.Ready;
				}
			}
		}

		public bool SavePassword
		{
			get { return this.Get<bool>(); }
			set
			{
				// Only a real change is handled, so setting false twice resets the stored password
				// once.
				if (this.SavePassword != value)
				{
					Set(value);
					if (!value)
					{
						this.passwordService.ResetSavedPassword();
					}
				}
			}
		}

		public string ErrorMessage
		{
			get { return this.Get<string>(); }
			set
			{
				this.Set(value);
				this.NotifyAllPropertiesChanged();
			}
		}

		public MessageType ErrorMessageType
		{
			get { return this.Get<MessageType>(); }
			set { this.Set(value); }
		}

		/// <summary>
		/// Site selection shows in Ready and in ShowErrorMessage, so another site can be picked
		/// after a failure, and hides in any other status such as InProgress.
		/// </summary>
		public Visibility SiteSelectionVisibility => (this.LogInStatus == LogInStatus.Ready || this.LogInStatus == LogInStatus.ShowErrorMessage) ? Visibility.Visible : Visibility.Collapsed;

		public Visibility ProgressVisibility => this.LogInStatus == LogInStatus.InProgress ? Visibility.Visible : Visibility.Collapsed;

		public bool IsNotInProgress => this.LogInStatus != LogInStatus.InProgress;

		public Visibility ErrorMessageVisibility => this.LogInStatus == LogInStatus.ShowErrorMessage ? Visibility.Visible : Visibility.Collapsed;

		public HelpId HelpId => HelpId.LogIn;

		/// <summary>
		/// Empty while no site is selected; otherwise the resource text formatted with the current
		/// site's name.
		/// </summary>
		public string LogInButtonToolTipText => this.siteService.CurrentSite == null ? string.Empty : Resources.LogIn_LogInButtonToolTipText.FormatUI(this.siteService.CurrentSite.Name);

		public ISiteSelectionControlViewModel SiteSelectionControlViewModel => this.siteSelectionControlViewModel;

		public override async Task OnLoadedAsync()
		{
			UpdatePassword();
			this.siteService.CurrentSiteChanged += OnCurrentSiteChanged;
			this.LogInStatus = LogInStatus.Ready;

			// A non-null SwitchingToSite means the page was reached by switching to that site; it
			// is selected only if a site with the same Id is still in the list.
			var automaticRedirectToLogIn = this.logOutService.SwitchingToSite != null;
			if (automaticRedirectToLogIn)
			{
				if (this.siteService.Sites.Any(site => site.Id == this.logOutService.SwitchingToSite.Id))
				{
					this.siteService.CurrentSite = this.logOutService.SwitchingToSite;
				}
				else
				{
					this.ShowSiteRemovedMessage();

					// A removed target site gets a message and no automatic log-in.
					automaticRedirectToLogIn = false;
				}

				// Cleared so the switch request is used once; a later load starts without it.
				this.logOutService.SwitchingToSite = null;
			}

			// Automatic log-in needs a remembered password and happens either after a site switch
			// or on a full-screen start before any log-out.
			if (SavePassword)
			{
				if (automaticRedirectToLogIn)
				{
					Log.Info("Auto switching site since remembered password");
					await LogInAsync().ConfigureAwait(false);
				}
				else if (this.startInFullScreen && !this.logOutService.HasLoggedOutAtLeastOnce)
				{
					Log.Info("Auto logging in since start in full screen");
					// Cleared before the attempt, so this path runs at most once per view model.
					this.startInFullScreen = false;
					await LogInAsync().ConfigureAwait(false);
					// Only the full-screen path retries, looping while the attempt ended with an
					// error message.
					await PerformReconnectionAttemptsAsync().ConfigureAwait(false);
				}
			}
		}

		public override void OnUnloaded()
		{
			// Also cancels a pending retry wait, which holds the current token, ending the retry
			// loop.
			this.logInCts.Cancel();
			this.siteService.CurrentSiteChanged -= OnCurrentSiteChanged;
		}

		private void OnCurrentSiteChanged(object sender, EventArgs e)
		{
			this.UpdatePassword();
			this.NotifyAllPropertiesChanged();
			this.UpdateStatusAfterSiteChange();
		}

		private void UpdatePassword()
		{
			// The default password is shown as an empty field; LogInAsync puts it back when the
			// field is blank, so an empty box logs in with it.
			this.Password = this.passwordService.Password == DefaultCredentials.DefaultAxisPassword ? string.Empty : this.passwordService.Password;
			this.SavePassword = this.passwordService.SavePassword;
		}

		private void UpdateStatusAfterSiteChange()
		{
			if (this.LogInStatus == LogInStatus.ShowErrorMessage)
			{
				// Switching site clears an invalid-password or no-contact error, as it belonged to
				// the previous site; other errors stay shown.
				if (this.lastLogInResult == LogInResult.InvalidCredentials || this.lastLogInResult == LogInResult.NoContact)
				{
					this.LogInStatus = LogInStatus.Ready;
				}
			}
		}

		private async Task PerformReconnectionAttemptsAsync()
		{
			try
			{
				// Each round needs a shown error, no cancellation and a remembered password, so
				// unchecking SavePassword ends retries after the current wait.
				while (this.LogInStatus == LogInStatus.ShowErrorMessage && !this.logInCts.IsCancellationRequested && SavePassword)
				{
					Log.Info("Started waiting for reconnect");
					await this.delayService.WaitAsync(ReconnectInterval, this.logInCts.Token).ConfigureAwait(false);
					// Checked again after the wait, since a site change or a manual attempt during
					// it may have cleared the error.
					if (this.LogInStatus == LogInStatus.ShowErrorMessage)
					{
						Log.Info("Reconnect attempt");
						await LogInAsync().ConfigureAwait(false);
					}
				}
			}
			catch (OperationCanceledException)
			{
				Log.Info("Reconnect canceled");
			}
		}

		private bool CanShowWizard()
		{
			return this.LogInStatus != LogInStatus.InProgress;
		}

		private bool CanImportSite()
		{
			return this.LogInStatus != LogInStatus.InProgress;
		}

		private Task LogInAsync()
		{
			return Log.Context(async () =>
			{
				Log.Info("ControlEvent - Execute log in");

				// A call made while an attempt runs, such as from the retry loop or a repeated
				// click, does nothing.
				if (this.LogInStatus != LogInStatus.InProgress)
				{
					this.LogInStatus = LogInStatus.InProgress;

					// Values are captured before awaiting, so edits during the attempt do not
					// change it.
					var password = this.Password;
					var shouldSavePassword = this.SavePassword;

					// A blank or whitespace-only password falls back to the default password.
					if (string.IsNullOrWhiteSpace(password))
					{
						password = DefaultCredentials.DefaultAxisPassword;
					}

					// The old source is cancelled before being replaced, which also ends a retry
					// wait holding its token; the new attempt gets a fresh token.
					this.logInCts.Cancel();
					this.logInCts = new CancellationTokenSource();
					var result = await PerformLogInAsync(password, shouldSavePassword);
					await SetLogInResultAsync(result).ConfigureAwait(false);
				}
			});
		}

		private async Task<LogInResult> PerformLogInAsync(string password, bool shouldSavePassword)
		{
			LogInResult result;
			try
			{
				result = await this.logInService.LogInAsync(password, shouldSavePassword, this.logInCts.Token).ConfigureAwait(false);
			}
			catch (OperationCanceledException)
			{
				result = LogInResult.Canceled;
				this.siteSession.EndSession();
			}

			return result;
		}

		private void Cancel()
		{
			Log.Info("Cancel clicked.");
			this.logInCts.Cancel();
		}

		private async Task SetLogInResultAsync(LogInResult result)
		{
			this.lastLogInResult = result;
			// The message is cleared first, so only the failure branches set new text.
			this.ErrorMessage = string.Empty;

			switch (result)
			{
				case LogInResult.Ok:
					Log.Info("Logged in successfully.");
					// On success the status stays InProgress and the workspaces action takes over
					// navigation.
					this.ShowWorkspacesCommand.Execute(null);
					break;
				case LogInResult.SiteRemoved:
					Log.Info("Site to log in to was removed");
					// A removed site is not an error state: the page returns to Ready, shows the
					// removed-site message and then refreshes the site list.
					this.LogInStatus = LogInStatus.Ready;
					this.ShowSiteRemovedMessage();
					await RefreshSiteSelectionAsync()
						.ConfigureAwait(false);
					break;
				case LogInResult.NoContact:
					ShowErrorMessage(Resources.LogIn_ConnectionError, MessageType.Error);
					break;
				case LogInResult.InvalidCredentials:
					ShowErrorMessage(Resources.LogIn_InvalidPassword, MessageType.Error);
					break;
				case LogInResult.Canceled:
					ShowErrorMessage(Resources.LogIn_ConnectionCanceled, MessageType.Information);
					break;
				case LogInResult.SiteSyncFailed:
					ShowErrorMessage(Resources.LogIn_SiteSyncFailed, MessageType.Error);
					break;
				case LogInResult.UntrustedCertificate:
					ShowErrorMessage(Resources.Login_UntrustedCertificate, MessageType.Error);
					break;
				default:
					// Any LogInResult value without a branch above throws the exception built by
					// Asserter.FailException.
					throw Asserter.FailException("Unknown state {0}", result);
			}
		}

		private void ShowSiteRemovedMessage()
		{
			this.viewService.ShowMessageBox(this, Resources.LogInControlViewModel_SiteRemovedByAnotherClient, Resources.LogInControlViewModel_SiteRemovedByAnotherClientTitle, MessageBoxButton.OK, MessageBoxImage.Information);
		}

		private async Task RefreshSiteSelectionAsync()
		{
			// With sites left, the selection is reloaded and the password field cleared; with
			// none, the page moves to get-started.
			if (this.siteService.Sites.Any())
			{
				await siteSelectionControlViewModel.RefreshSitesFromServiceAsync()
					.ConfigureAwait(false);
				this.Password = string.Empty;
			}
			else
			{
				this.showGetStartedPageCommand.Execute(null);
			}
		}

		private void ShowErrorMessage(string message, MessageType messageType)
		{
			Log.Info("Failed to log in, {0}", message);
			// Status is set before the message text, and both setters re-raise all property
			// notifications.
			this.LogInStatus = LogInStatus.ShowErrorMessage;
			this.ErrorMessage = message;
			this.ErrorMessageType = messageType;
		}
	}
}
