/*
 * Builds the maintenance wizard from five pages in a fixed order: the maintenance page, storage
 * setup, tilt orientation, ready-to-install and finish. Each page except ready-to-install receives
 * NavigateToNextPageAsync so it can advance the wizard itself. Cancel is offered only while the
 * first page, the maintenance page, is showing. On completion SaveConfigurationAsync trusts the
 * device's certificates for the site and synchronizes the site. It then starts configuration of
 * the device and of any host device that provides its recorded video, after which the completion
 * action runs.
 */
namespace CameraCompanion.Devices.Maintenance
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Axis.Core.Logging;
    using Axis.UI.Mvvm;
    using global::Common.Help;
    using Configuration.Operations;
    using SetupWizard.Finish;
    using Recordings.RecordedVideoProvider;
    using SetupWizard.ReadyToInstall;
    using Refresh;
    using SecurityMode;
    using SetupWizard;
    using SetupWizard.TiltOrientationSelection;
    using Sites.InternetSites;
    using Storage;

    internal class MaintenanceWizardControlViewModel : WizardViewModelBase, IMaintenanceWizardControlViewModel
    {
        private readonly MaintenanceInfo info;
        private readonly WizardExecuteActions executeActions;
        private readonly IDeviceService deviceService;
        private readonly IConfigurationService configurationService;
        private readonly IRefreshDeviceOperation refreshDeviceOperation;
        private readonly ICertificateListSettingsService certificateListSettingsService;
        private readonly IInternetSiteSyncService internetSiteSyncService;
        private readonly IRecordedVideoProviderService recordedVideoProviderService;

        public MaintenanceWizardControlViewModel(
            MaintenanceInfo info,
            WizardExecuteActions executeActions,
            Func<Func<Task>, IStorageSetupControlViewModel> storageSetupControlViewModelProvider,
            Func<Func<Task>, ITiltOrientationControlViewModel> tiltOrientationControlViewModelProvider,
            Func<MaintenanceInfo, Func<Task>, IMaintenanceControlViewModel> repairControlViewModel,
            IReadyToInstallControlViewModel readyToInstallControlViewModel,
            Func<Func<Task>, IFinishControlViewModel> finishControlViewModelProvider,
            ICommandManagerService commandManagerService,
            IDeviceService deviceService,
            IConfigurationService configurationService,
            IRefreshDeviceOperation refreshDeviceOperation,
            ICertificateListSettingsService certificateListSettingsService,
            IInternetSiteSyncService internetSiteSyncService,
            IRecordedVideoProviderService recordedVideoProviderService)
            : base(executeActions.CancelWizardAction, commandManagerService)
        {
            this.info = info;
            this.executeActions = executeActions;
            this.deviceService = deviceService;
            this.configurationService = configurationService;
            this.refreshDeviceOperation = refreshDeviceOperation;
            this.certificateListSettingsService = certificateListSettingsService;
            this.internetSiteSyncService = internetSiteSyncService;
            this.recordedVideoProviderService = recordedVideoProviderService;

            // The maintenance page comes first, so the operation runs before storage, tilt and
            // install steps, which depend on its outcome.
            var pages = new List<IWizardPage>
            {
                repairControlViewModel(info, this.NavigateToNextPageAsync),
                storageSetupControlViewModelProvider(this.NavigateToNextPageAsync),
                tiltOrientationControlViewModelProvider(this.NavigateToNextPageAsync),
                readyToInstallControlViewModel,
                finishControlViewModelProvider(this.NavigateToNextPageAsync),
            };

            this.SetPages(pages);
        }

        /// <summary>
        /// Set from outside the class; when true, saving is skipped because the wizard has already
        /// been closed.
        /// </summary>
        public bool IsUnloaded { get; set; }

        public override bool CanCancel => this.IsShowingFirstPage;

        public string NextButtonText
        {
            get
            {
                // The next-to-last check comes first, so the page before the last one shows the
                // finish text and the last page shows the close text.
                if (this.IsShowingNextToLastPage)
                {
                    return Properties.Resources.WizardControlViewModel_NextButtonText_Finish;
                }

                return this.IsShowingLastPage ?
                    Properties.Resources.WizardControlViewModel_NextButtonText_Close :
                    Properties.Resources.WizardControlViewModel_NextButtonText_Next;
            }
        }

        protected override async Task CompleteWizardAsync()
        {
            Log.Info("ControlEvent - Saving configuration");
            await this.SaveConfigurationAsync();

            // Runs after saving, including when saving returned early because the wizard was
            // unloaded.
            this.executeActions.CompleteWizardAction();
        }

        private async Task SaveConfigurationAsync()
        {
            Log.Info("ControlEvent - Save configuration");

            if (this.IsUnloaded)
            {
                Log.Info("Wizard has already been closed, not adding cameras.");
                return;
            }

            // The site trusts this device's certificates before the site is synchronized, so the
            // synchronized site includes them.
            this.certificateListSettingsService.AddTrustedCertificatesToSite(new[] { this.info.SerialNumber });

            // Synchronizes the site and increments its local version.
            await this.internetSiteSyncService.SynchronizeCurrentSiteAsync(incrementLocalVersion: true);

            // Keeps only entries equal to the maintained serial number, so the list is empty if
            // the device service does not know the device.
            var clientDeviceSerialNumbers = this.deviceService.GetSerialNumbers().Where(s => s == this.info.SerialNumber).ToList();
            var hostDeviceSerialNumbers = new List<string>();

            foreach (var clientSerialNumber in clientDeviceSerialNumbers)
            {
                var hostSerialNumber = this.recordedVideoProviderService.Get(clientSerialNumber);
                // A host that is not itself in the client list goes first. For example, client A
                // whose recorded video comes from B gives [B], then AddRange makes [B, A], so B's
                // configuration starts first. If the host is A itself, A is not added twice.
                if (!clientDeviceSerialNumbers.Contains(hostSerialNumber))
                {
                    hostDeviceSerialNumbers.Add(hostSerialNumber);
                }
            }

            hostDeviceSerialNumbers.AddRange(clientDeviceSerialNumbers);

            foreach (var serialNumber in hostDeviceSerialNumbers)
            {
                // Each configuration is started without awaiting, so only the start order is
                // fixed, not the completion order.
                this.configurationService.ConfigureDeviceAsync(serialNumber, Actions.DoNothing, this.refreshDeviceOperation).FailOnFaulted();
            }
        }
    }
}
