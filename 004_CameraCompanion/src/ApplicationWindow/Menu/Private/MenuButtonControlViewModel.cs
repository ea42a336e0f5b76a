/*
 * View model behind the application's menu button. The constructor wires each menu entry to a
 * command whose handler opens a dialog through the view service or runs a sign-in, log-out or
 * system-report flow. The computed text and visibility properties are re-read from the session,
 * credential, site and setting services each time they are accessed. They only refresh in the view
 * when CurrentContent is set, because its setter raises change notifications for all properties.
 * ShowSignInPageAction must be assigned by the owner before the sign-in, site-switch or log-out
 * commands run, since those handlers call it without a null check.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.ApplicationWindow.About;
using CameraCompanion.ApplicationWindow.Menu.Private.Feedback;
using CameraCompanion.ApplicationWindow.Menu.Private.SystemReport;
using CameraCompanion.ApplicationWindow.Telemetry;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Configuration.ContactInformation;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.LogIn;
using CameraCompanion.Properties;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Sites.InternetSites;
using CameraCompanion.Sites.SwitchToSite;
using CameraCompanion.SignIn.SolmeBex;
using CameraCompanion.SignIn.SolmeBex.OAuth;
using CameraCompanion.SignIn.SolmeBex.UserAccount;
using Common.FeatureToggling;
using Common.FileSystem;
using Common.Help;

namespace CameraCompanion.ApplicationWindow.Menu.Private
{
  /// <summary>
  /// Defines an <see cref="MenuButtonControlViewModel"/> class instance. An instance
  /// of which encapsulates the state for an <see cref="MenuButtonControl"/> instance.
  /// </summary>
  internal class MenuButtonControlViewModel : ViewModelBase, IMenuButtonControlViewModel
  {
    #region Constructor

    /// <summary>
    /// Initializes an instance of type <see cref="MenuButtonControlViewModel"/>.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506", Justification = ".")]
    public MenuButtonControlViewModel(IHelpService helpService, Func<HelpId> currentHelpId,
      IViewService viewService, IProgressService progressService, ISystemReportService systemReportService,
      ISystemReportDirectorySetting systemReportDirectorySetting, ISiteService siteService, IFileSystemOperations fileSystemOperations,
      IAboutDialogViewModel aboutDialogViewModel, ITelemetrySettingDialogViewModel telemetrySettingDialogViewModel,
      ICurrentUserService currentUserService, Func<ContactInformationViewModelData, IContactInformationViewModel> contactViewModelProvider,
      IContactInformationSetting contactInformationSetting, ILogOutService logOutService, ISignInService signInService,
      ITokenCredentialsService tokenCredentialsService, IUserAccountDialogViewModel userAccountDialogViewModel, IInternetSiteSyncService internetSiteSyncService,
      ISwitchSiteFlyOutControlViewModel switchSiteFlyOutControlViewModel, IFeedbackService feedbackService, IOngoingBlockingOperationsService ongoingBlockingOperationsService, ISiteSession siteSession,
      IInternetCameraDownloadService internetCameraDownloadService)
    {
      AboutDialogViewModel = aboutDialogViewModel;
      TelemetrySettingDialogViewModel = telemetrySettingDialogViewModel;

      // Commands are created before the service fields are assigned. That is fine because the
      // handlers only read the fields when executed, after construction.
      AxisSignInCommand = new RelayCommandAsync(SignInAndOutAsync);
      ShowHelpCommand = new RelayCommand(ShowHelp);
      GenerateSystemReportCommand = new RelayCommandAsync(GenerateSystemReportAsync);
      OpenFlyOutCommand = new RelayCommandAsync(OpenFlyOutAsync);
      ShowAboutCommand = new RelayCommand(ShowAbout);
      ShowTelemetrySettingCommand = new RelayCommand(ShowTelemetrySetting);
      ShowContactInformationCommand = new RelayCommand(ShowContactInformation);
      LogOutCommand = new RelayCommand(LogOut);

      // The can-execute delegate reads Features.Feedback, so the feedback entry is only enabled
      // while that feature toggle is on. This view model is passed as the dialog owner.
      ShowFeedbackCommand = new RelayCommandAsync(() => feedbackService.ShowFeedbackDialogAsync(this), () => Features.Feedback);

      this.helpService = helpService;

      this.currentHelpId = currentHelpId;

      this.viewService = viewService;

      this.progressService = progressService;
      this.systemReportService = systemReportService;
      this.systemReportDirectorySetting = systemReportDirectorySetting;
      this.siteService = siteService;
      this.fileSystemOperations = fileSystemOperations;
      this.contactInformationViewModelProvider = contactViewModelProvider;
      this.currentUserService = currentUserService;
      this.contactInformationSetting = contactInformationSetting;
      this.logOutService = logOutService;
      this.signInService = signInService;
      this.tokenCredentialsService = tokenCredentialsService;
      this.userAccountDialogViewModel = userAccountDialogViewModel;
      this.internetSiteSyncService = internetSiteSyncService;
      this.switchSiteFlyOutControlViewModel = switchSiteFlyOutControlViewModel;
      this.ongoingBlockingOperationsService = ongoingBlockingOperationsService;
      this.siteSession = siteSession;
      this.internetCameraDownloadService = internetCameraDownloadService;
    }

    #endregion

    #region Implementation of IMenuButtonControlViewModel

    /// <summary>
    /// The command that logs in to SolmeBex account.
    /// </summary>
    public RelayCommandAsync AxisSignInCommand { get; }

    /// <summary>
    /// The command that shows the help dialog.
    /// </summary>
    public ICommand ShowHelpCommand { get; }

    /// <summary>
    /// The command to show feedback dialog.
    /// </summary>
    public RelayCommandAsync ShowFeedbackCommand { get; }

    /// <summary>
    /// The command that generates a system report.
    /// </summary>
    public RelayCommandAsync GenerateSystemReportCommand { get; }

    /// <summary>
    /// The command that shows the site flyout.
    /// </summary>
    public RelayCommandAsync OpenFlyOutCommand { get; }

    /// <summary>
    /// The site flyout, shown by the menu's view below the menu button.
    /// </summary>
    public ISwitchSiteFlyOutControlViewModel SwitchSiteFlyOutControlViewModel => switchSiteFlyOutControlViewModel;

    public ICommand ShowContactInformationCommand { get; }

    /// <summary>
    /// A command to show the about dialog.
    /// </summary>
    public ICommand ShowAboutCommand { get; }

    /// <summary>
    /// The command that shows the telemetry setting dialog.
    /// </summary>
    public ICommand ShowTelemetrySettingCommand { get; }

    /// <summary>
    /// The command that logs out.
    /// </summary>
    public ICommand LogOutCommand { get; }

    /// <summary>
    /// Supplied by the owner and invoked after log-out, after a site switch, and after a sign-in
    /// that leaves no site logged in.
    /// </summary>
    public Action ShowSignInPageAction { get; set; }

    public IAboutDialogViewModel AboutDialogViewModel { get; }

    public ITelemetrySettingDialogViewModel TelemetrySettingDialogViewModel { get; }

    /// <summary>
    /// Supplied by the owner; read only by SignInSolmeBexVisibility.
    /// </summary>
    public Func<bool> IsInSignIn { get; set; }

    /// <summary>
    /// Setting the content raises change notifications for every property. This is what refreshes
    /// the derived visibilities and texts below, which raise none of their own.
    /// </summary>
    public IMainWindowContent CurrentContent
    {
      get { return Get<IMainWindowContent>(); }
      set { Set(value); NotifyAllPropertiesChanged(); }
    }

    public Visibility ContactInformationVisibility =>
      contactInformationSetting.Value.HasContactInformation ? Visibility.Visible : Visibility.Collapsed;

    /// <summary>
    /// Uses the same HasCredentials check that decides which branch SignInAndOutAsync takes.
    /// </summary>
    public string SignInStatusText => tokenCredentialsService.HasCredentials ? Resources.HelpButtonControlViewModel_SignOut : Resources.HelpButtonControlViewModel_SignIn;

    public Visibility LogOutVisibility => siteSession.IsLoggedIn ? Visibility.Visible : Visibility.Collapsed;

    /// <summary>
    /// Needs both a logged-in session and more than one site. With exactly one site the entry is
    /// collapsed, as there is nothing to switch to.
    /// </summary>
    public Visibility SwitchSiteVisibility => siteSession.IsLoggedIn && siteService.Sites.Count() > 1 ? Visibility.Visible : Visibility.Collapsed;

    /// <summary>
    /// Until IsInSignIn is assigned, the sign-in entry is shown.
    /// </summary>
    public Visibility SignInSolmeBexVisibility => IsInSignIn?.Invoke() == true ? Visibility.Collapsed : Visibility.Visible;

    /// <summary>
    /// Gets the header text for log out button.
    /// </summary>
    public string LogOutHeader => siteService.CurrentSite == null ? string.Empty : Resources.HelpButtonControlViewModel_LogOut.FormatUI(siteService.CurrentSite.Name);

    #endregion

    #region Command handlers

    /// <summary>
    /// With credentials present, this opens the account dialog instead of signing out directly.
    /// Otherwise it signs in and then either synchronizes internet sites or shows the sign-in page.
    /// </summary>
    private async Task SignInAndOutAsync()
    {
      if (tokenCredentialsService.HasCredentials) //Sign Out
      {
        viewService.ShowDialog<UserAccountDialog>(this, userAccountDialogViewModel);
        return;
      }

      // A false result from SignIn ends the handler with no sync, navigation or download.
      if (signInService.SignIn(this, false))
      {
        if (siteSession.IsLoggedIn)
        {
          // Only runs when a site is already logged in; otherwise the sign-in page is shown
          // instead.
          await internetSiteSyncService.SynchronizeAsync(false, CancellationToken.None).ConfigureAwait(true);
        }
        else
        {
          ShowSignInPageAction();
        }

        // The account's internet cameras are fetched for the add-cameras page (the site list is synchronized first).
        internetCameraDownloadService.UpdateAsync().FailOnFaulted();
      }
    }

    private void ShowHelp()
    {
      // The help id is read through the delegate at click time, so it matches whatever the current
      // view reports then.
      var helpId = currentHelpId();
      Log.Info("ControlEvent - show help id: {0}", helpId);

      helpService.ShowHelp(this, helpId);
    }

    /// <summary>
    /// The flow runs in order: confirm access, choose a target file, then generate with progress.
    /// Declining a warning or cancelling the save dialog returns without generating anything.
    /// </summary>
    private async Task GenerateSystemReportAsync()
    {
      Log.Info("ControlEvent - generate system report");

      if (!ShouldGenerateSystemReport())
      {
        return;
      }

      var fileName = OpenSaveSystemReportFileDialog();
      if (fileName == null)
      {
        return;
      }

      // source.Cancel is given to the progress dialog, so cancelling there cancels the token
      // passed to the report generation.
      var source = new CancellationTokenSource();

      // The progress call's result decides whether the success box appears; the failure text is
      // passed along for the progress dialog to use.
      if (await progressService.ShowProgressDialogAsync(systemReportService.GenerateSystemReportAsync(fileName, source.Token, true),
        Resources.SystemReport_Title, Resources.SystemReport.FormatUI(), Resources.SystemReport_ResultText_Failed, r => r,
        null, source.Cancel))
      {
        viewService.ShowMessageBox(Resources.SystemReport_ResultText_Success, Resources.SystemReport_Title, MessageBoxButton.OK, MessageBoxImage.Information);
      }
    }

    /// <summary>
    /// Returns true only after a Yes answer or for an administrator. Not logged in always prompts.
    /// Logged in as administrator never prompts, thanks to the short-circuit. Any other logged-in
    /// user is prompted.
    /// </summary>
    private bool ShouldGenerateSystemReport()
    {
      if (!siteSession.IsLoggedIn)
      {
        return viewService.ShowMessageBox(Regex.Unescape(Resources.SystemReport_NotLoggedInWarningText),
                 Resources.SystemReport_Title, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes;
      }

      return currentUserService.CurrentUserAccessLevel == UserAccessLevel.Administrator || viewService.ShowMessageBox(Regex.Unescape(Resources.SystemReport_NotAdminWarningText),
        Resources.SystemReport_Title, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes;
    }

    private string OpenSaveSystemReportFileDialog()
    {
      // A stored directory that no longer exists is reset to the default before being used as the
      // dialog's initial folder.
      if (!fileSystemOperations.DirectoryExists(systemReportDirectorySetting.Value))
        systemReportDirectorySetting.Value = systemReportDirectorySetting.DefaultValue; // Revert to default

      // The name is built from the prefix, the local time and the format, for example
      // ObbeViaSystemReport with 2024-05-01_13-45-07 and a .zip extension.
      var suggestedFilename = fileSystemOperations.GetTimestampedFileName(DefaultSystemReportFilePrefix,
        DateTime.Now, ".zip", SystemReportFileDateFormat);

      var dialogSettings = new SaveFileDialogSettings
      {
        Filter = Resources.SystemReport_SaveFileFilter,
        InitialDirectory = systemReportDirectorySetting.Value,
        FileName = suggestedFilename,
      };

      // The dialog writes the chosen path back into dialogSettings.FileName, which is read below.
      var dialogResult = viewService.ShowSaveFileDialog(this, dialogSettings);
      if (dialogResult == true)
      {
        // Remembers the chosen folder, so the next report's save dialog starts there.
        systemReportDirectorySetting.Value = Path.GetDirectoryName(dialogSettings.FileName);
        return dialogSettings.FileName;
      }

      // Null means the user cancelled; GenerateSystemReportAsync stops on it.
      return null;
    }

    private async Task OpenFlyOutAsync()
    {
      // A null site means the flyout closed without a choice, and the handler returns.
      var site = await switchSiteFlyOutControlViewModel.OpenFlyOutAsync();
      if (site is null) return;
      // A true result stops the switch before anything is logged out.
      if (ongoingBlockingOperationsService.ShowOngoingBlockingOperationsDialog()) return;

      // Passes the chosen site, unlike LogOut, which passes null, and then shows the sign-in page.
      logOutService.LogOut(site);
      ShowSignInPageAction.Invoke();
    }

    private void ShowContactInformation()
    {
      Log.Info("ControlEvent - show contact information box");
      // Copies the current setting values into a new data object each time, so the dialog reflects
      // the latest contact settings.
      var showContactInformationData = new ContactInformationViewModelData(contactInformationSetting.Value.CompanyName,
        contactInformationSetting.Value.ContactInformationDetails, contactInformationSetting.Value.PictureFilePath);

      var contactInformationViewModel = contactInformationViewModelProvider(showContactInformationData);
      viewService.ShowDialog<ContactInformationDialog>(this, contactInformationViewModel);
    }

    private void ShowAbout()
    {
      Log.Info("ControlEvent - show about box");

      viewService.ShowDialog<AboutDialog>(this, AboutDialogViewModel);
    }

    private void ShowTelemetrySetting()
    {
      Log.Info("ControlEvent - show telemetry setting dialog");

      viewService.ShowDialog<TelemetrySettingDialog>(this, TelemetrySettingDialogViewModel);
    }

    private void LogOut()
    {
      // The same blocking-operations guard as the site switch: a true result cancels the log-out.
      if (ongoingBlockingOperationsService.ShowOngoingBlockingOperationsDialog()) return;

      logOutService.LogOut(null);
      ShowSignInPageAction();
    }

    #endregion

    #region Fields

    /// <summary>
    /// Both constants feed GetTimestampedFileName. The format uses 24-hour time with dashes, so
    /// 13:45:07 becomes 13-45-07 and the name avoids colons.
    /// </summary>
    private const string DefaultSystemReportFilePrefix = "ObbeViaSystemReport";
    private const string SystemReportFileDateFormat = "yyyy-MM-dd_HH-mm-ss";

    /// <summary>
    /// Services injected through the constructor and used by the command handlers and computed
    /// properties; none is reassigned after construction.
    /// </summary>
    private readonly IHelpService helpService;
    private readonly Func<HelpId> currentHelpId;
    private readonly IViewService viewService;
    private readonly IProgressService progressService;
    private readonly ISystemReportService systemReportService;
    private readonly IFileSystemOperations fileSystemOperations;
    private readonly ISiteService siteService;
    private readonly ICurrentUserService currentUserService;
    private readonly ISystemReportDirectorySetting systemReportDirectorySetting;
    private readonly IContactInformationSetting contactInformationSetting;
    private readonly Func<ContactInformationViewModelData, IContactInformationViewModel> contactInformationViewModelProvider;
    private readonly ILogOutService logOutService;
    private readonly ISignInService signInService;
    private readonly ITokenCredentialsService tokenCredentialsService;
    private readonly IUserAccountDialogViewModel userAccountDialogViewModel;
    private readonly IInternetSiteSyncService internetSiteSyncService;
    private readonly ISwitchSiteFlyOutControlViewModel switchSiteFlyOutControlViewModel;
    private readonly IOngoingBlockingOperationsService ongoingBlockingOperationsService;
    private readonly ISiteSession siteSession;
    private readonly IInternetCameraDownloadService internetCameraDownloadService;

    #endregion
  }
}
