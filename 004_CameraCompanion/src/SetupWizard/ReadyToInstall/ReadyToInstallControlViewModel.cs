/*
 * Drives the wizard's ready-to-install summary page. ApplyConfigurationResult stores the gathered
 * configuration, builds a row model for each added camera and starts an online-services check
 * without awaiting it. While the check runs, ProgressVisibility is Visible; this also serves as
 * the busy flag that hides the summary texts and blocks moving on. If the check fails, a warning
 * is shown, with a door-station note first when any camera is a door station. Most summary
 * properties read the stored configuration directly, so they only hold once
 * ApplyConfigurationResult has run.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using Axis.UI.Mvvm;
using CameraCompanion.Devices;
using CameraCompanion.SetupWizard.ReadyToInstall.Private;
using CameraCompanion.SignIn.SolmeBex.OAuth;
using Common.Help;

namespace CameraCompanion.SetupWizard.ReadyToInstall
{
    internal class ReadyToInstallControlViewModel : WizardPageViewModelBase, IReadyToInstallControlViewModel
    {
        private readonly ICommandManagerService commandManagerService;
        private readonly IHelpService helpService;
        private readonly Func<WizardCamera, CameraViewModel> cameraViewModelProvider;
        private readonly ITokenCredentialsService tokenCredentialsService;
        private readonly IWebServicesConnectionChecker webServicesConnectionChecker;

        /// <summary>
        /// Null until ApplyConfigurationResult runs; SiteName, the visibility properties and
        /// IsToBeConfigured all dereference it.
        /// </summary>
        private ConfigurationResult storedConfiguration;

        public ReadyToInstallControlViewModel(
            Func<WizardCamera, CameraViewModel> cameraViewModelProvider,
            ITokenCredentialsService tokenCredentialsService,
            IWebServicesConnectionChecker webServicesConnectionChecker,
            ICommandManagerService commandManagerService,
            IHelpService helpService)
        {
            this.cameraViewModelProvider = cameraViewModelProvider;
            this.tokenCredentialsService = tokenCredentialsService;
            this.webServicesConnectionChecker = webServicesConnectionChecker;
            this.commandManagerService = commandManagerService;
            this.helpService = helpService;

            // Read more is enabled only while the storage text is shown, which needs a camera with
            // usable storage and no check in progress.
            ReadMoreCommand = new RelayCommand(ReadMore, () => StorageTextVisibility == Visibility.Visible);

        }

        public string SiteName => storedConfiguration.SiteName;
        public string PasswordProtectionText => storedConfiguration.IsDefaultPasswordUsed ? Properties.Resources.ReadyToInstall_No : Properties.Resources.ReadyToInstall_Yes;
        public Visibility SiteTextVisibility => !string.IsNullOrWhiteSpace(storedConfiguration.SiteName) && IsCheckingInternetConnection == false ? Visibility.Visible : Visibility.Collapsed;
        public Visibility CameraTextVisibility => !storedConfiguration.HasCameras || IsCheckingInternetConnection ? Visibility.Collapsed : Visibility.Visible;
        public Visibility StorageTextVisibility => !IsToBeConfigured() || IsCheckingInternetConnection ? Visibility.Collapsed : Visibility.Visible;

        public bool IsWarningColumnVisible => CameraTableCameras.Any(c => c.WarningVisibility == Visibility.Visible);

        public override HelpId HelpId => HelpId.ReadyToInstall;

        public System.Collections.Generic.IEnumerable<CameraViewModel> CameraTableCameras
        {
            get => Get<System.Collections.Generic.IEnumerable<CameraViewModel>>();
            private set => Set(value);
        }

        public ICommand ReadMoreCommand
        {
            get => Get<ICommand>();
            set => Set(value);
        }

        public Visibility ProgressVisibility
        {
            get => Get<Visibility>();
            private set => Set(value);
        }

        public Visibility WarningMessageVisibility
        {
            get => Get<Visibility>();
            private set => Set(value);
        }

        public string WarningMessage
        {
            get => Get<string>();
            private set => Set(value);
        }

        /// <summary>
        /// Hidden rather than Collapsed, so the controls keep their layout space while the check
        /// runs.
        /// </summary>
        public Visibility ControlsVisibility => !IsCheckingInternetConnection ? Visibility.Visible : Visibility.Hidden;

        public override bool CanNavigateToNext => !IsCheckingInternetConnection;

        private bool IsCheckingInternetConnection => ProgressVisibility == Visibility.Visible;

        public override void ApplyConfigurationResult(ConfigurationResult configurationResult, WizardDirection direction)
        {
            storedConfiguration = configurationResult;
            var addedCameras = configurationResult.AddedCameras;
            // Select is deferred, so each enumeration of CameraTableCameras, including the one in
            // IsWarningColumnVisible, calls cameraViewModelProvider again for every camera.
            CameraTableCameras = addedCameras.Select(c => cameraViewModelProvider(c));

            // Every summary property derives from the new configuration, so all bindings are told
            // to re-read them, and the requery then refreshes the enabled state of Read more.
            NotifyAllPropertiesChanged();

            commandManagerService.InvalidateRequerySuggested();

            // The check keeps running after this method returns, and its result arrives through
            // property changes.
            SetWarningMessageVisibilityAsync(addedCameras).FailOnFaulted();
        }

        /// <summary>
        /// This page only displays the configuration and adds nothing to it.
        /// </summary>
        public override void AppendConfigurationResult(ConfigurationResult configurationResult)
        {
        }

        /// <summary>
        /// The progress indicator is on for the duration of the check, which runs on after
        /// ApplyConfigurationResult returns; it is collapsed again when the check has answered.
        /// </summary>
        private async Task SetWarningMessageVisibilityAsync(System.Collections.Generic.IEnumerable<WizardCamera> cameras)
        {
            ProgressVisibility = Visibility.Visible;
            // A warning left from an earlier visit stays hidden until the new check answers.
            WarningMessageVisibility = Visibility.Collapsed;

            // Online services count as reachable only when sign-in credentials are present and the
            // services answer.
            if (!await CanConnectToAccWebServicesAsync())
            {
                SetWarningMessage(cameras);
                WarningMessageVisibility = Visibility.Visible;
            }

            ProgressVisibility = Visibility.Collapsed;

            // The visibility properties and CanNavigateToNext depend on the progress state set
            // just above, so they are notified again here.
            NotifyAllPropertiesChanged();
            commandManagerService.InvalidateRequerySuggested();
        }

        private void SetWarningMessage(System.Collections.Generic.IEnumerable<WizardCamera> cameras)
        {
            // If a door station is among the cameras, its warning comes first, separated from the
            // solution text by a blank line.
            var doorStationWarning = IsAnyDoorStation(cameras) ? Properties.Resources.ReadyToInstall_DoorStationWarning + "\n\n" : string.Empty;
            WarningMessage = doorStationWarning + Properties.Resources.ReadyToInstall_WarningSolution;
        }

        private static bool IsAnyDoorStation(System.Collections.Generic.IEnumerable<WizardCamera> cameras)
        {
            return cameras.Any(c => c.ProductType == Devices.ProductInfo.ProductType.DoorStation);
        }

        private async Task<bool> CanConnectToAccWebServicesAsync()
        {
            // Without credentials the services are not contacted at all, because && stops before
            // the checker is awaited.
            return tokenCredentialsService.HasCredentials && await webServicesConnectionChecker.CanConnectToAccWebServicesAsync();
        }

        private void ReadMore()
        {
            helpService.ShowHelp(this, HelpId.ExternalStorage);
        }

        private bool IsToBeConfigured()
        {
            return storedConfiguration.AddedCameras.Any(c => c.StorageInformation is Devices.Storage.UsableStorageInformation);
        }
    }
}
