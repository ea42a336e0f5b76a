/*
 * Drives one wizard page that restores or factory-defaults a single device, then either hands that
 * device's cameras to the rest of the wizard or reconfigures the device after a failure. Moving
 * forward calls ApplyConfigurationResult, which starts ApplyConfigurationAsync, which in turn
 * calls PerformMaintenanceOperationAsync. That method marks the page Running, runs the operation
 * and ends in Successful or Error. After a success the cameras are built and stored in
 * wizardCameras before navigateToNext is awaited, so AppendConfigurationResult can add them later.
 * IsOperationPerformed becomes true only after the whole attempt finishes, whether it succeeded or
 * failed.
 */
namespace CameraCompanion.Devices.Maintenance
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Axis.Core.Logging;
    using Axis.UI.Mvvm;
    using Cameras;
    using global::Common.Help;
    using Configuration.Operations;
    using DeviceConnection;
    using Properties;
    using Refresh;
    using SetupWizard;
    using Storage;

    internal class MaintenanceControlViewModel : WizardPageViewModelBase, IMaintenanceControlViewModel
    {
        private readonly string serialNumber;
        private readonly Func<Task> navigateToNext;
        private readonly IWizardCamerasCreator wizardCamerasCreator;
        private readonly IMaintenanceService maintenanceService;
        private readonly ICommandManagerService commandManagerService;
        private readonly IConfigurationService configurationService;
        private readonly IRefreshDeviceOperation refreshDeviceOperation;
        private readonly IStreamStorageInstallationService streamStorageInstallationService;
        private readonly ICameraService cameraService;
        private readonly IDeviceFactory deviceFactory;
        private readonly IDeviceConnectionInfoCache connectionInfoCache;
        /// <summary>
        /// Stays null until a successful operation fills it in ApplyConfigurationAsync.
        /// </summary>
        private IEnumerable<WizardCamera> wizardCameras;

        public MaintenanceControlViewModel(
            MaintenanceInfo info,
            Func<Task> navigateToNext,
            IWizardCamerasCreator wizardCamerasCreator,
            IMaintenanceService maintenanceService,
            ICommandManagerService commandManagerService,
            IConfigurationService configurationService,
            IRefreshDeviceOperation refreshDeviceOperation,
            IStreamStorageInstallationService streamStorageInstallationService,
            ICameraService cameraService,
            IDeviceFactory deviceFactory,
            IDeviceConnectionInfoCache connectionInfoCache)
        {
            this.serialNumber = info.SerialNumber;
            this.Operation = info.Operation;
            this.navigateToNext = navigateToNext;
            this.wizardCamerasCreator = wizardCamerasCreator;
            this.maintenanceService = maintenanceService;
            this.commandManagerService = commandManagerService;
            this.configurationService = configurationService;
            this.refreshDeviceOperation = refreshDeviceOperation;
            this.streamStorageInstallationService = streamStorageInstallationService;
            this.cameraService = cameraService;
            this.deviceFactory = deviceFactory;
            this.connectionInfoCache = connectionInfoCache;
        }

        public MaintenanceState OperationState
        {
            get => this.Get<MaintenanceState>();
            private set => this.Set(value);
        }

        public MaintenanceOperation Operation
        {
            get => this.Get<MaintenanceOperation>();
            private set => this.Set(value);
        }

        public bool IsOperationPerformed
        {
            get => this.Get<bool>();
            private set => this.Set(value);
        }

        /// <summary>
        /// Cancel is possible only after a failed operation, not while it runs or after it
        /// succeeds.
        /// </summary>
        public override bool CanCancel => this.OperationState == MaintenanceState.Error;

        /// <summary>
        /// Next is enabled only by a successful operation, so the user cannot move past this page
        /// after an error.
        /// </summary>
        public override bool CanNavigateToNext => this.OperationState == MaintenanceState.Successful;

        public override HelpId HelpId => HelpId.DeviceRestore;

        public override bool IsSkipped { get; protected set; }

        public override void ApplyConfigurationResult(ConfigurationResult configurationResult, WizardDirection direction)
        {
            if (direction == WizardDirection.Next)
            {
                // Only forward navigation starts the operation. The task is not awaited and faults
                // go to FailOnFaulted, so this method returns before the operation ends.
                this.ApplyConfigurationAsync().FailOnFaulted();
            }
        }

        public override void AppendConfigurationResult(ConfigurationResult configurationResult)
        {
            // Cameras are added only when a serial number is set and IsOperationPerformed is still
            // false. Because the flag is set only after navigateToNext returns, calls made during
            // that navigation still see false and receive the cameras created just before.
            if (this.serialNumber != null && !this.IsOperationPerformed)
            {
                foreach (var camera in this.wizardCameras)
                {
                    configurationResult.AddedCameras.Add(camera);
                }
            }
        }

        private async Task ApplyConfigurationAsync()
        {
            if (await this.PerformMaintenanceOperationAsync())
            {
                // Cameras must exist before navigating, because the next steps read them through
                // AppendConfigurationResult.
                this.wizardCameras = await this.wizardCamerasCreator.CreateWizardCamerasAsync(this.serialNumber);
                await this.navigateToNext();
            }
            else
            {
                // On failure the device is reconfigured with a no-op completion action and the
                // refresh operation. This call is not awaited either, so IsOperationPerformed is
                // set without waiting for it.
                this.configurationService.ConfigureDeviceAsync(this.serialNumber, Actions.DoNothing, this.refreshDeviceOperation).FailOnFaulted();
            }

            this.IsOperationPerformed = true;
        }

        private async Task<bool> PerformMaintenanceOperationAsync()
        {
            this.OperationState = MaintenanceState.Running;
            var connectionInfo = await this.connectionInfoCache.GetAsync(this.serialNumber);
            // Stream-storage cleanup runs only for devices whose cached connection info has a
            // tunnel. Each camera of the device is cleaned up in turn, with no cancellation.
            if (connectionInfo.Tunnel != null)
            {
                foreach (var camera in this.cameraService.GetCamerasForDevice(this.serialNumber))
                {
                    await this.streamStorageInstallationService.CleanupAsync(camera, System.Threading.CancellationToken.None);
                }
            }

            // The device object is created fresh from the serial number. The service returns false
            // when the operation fails.
            bool wasSuccessful = await this.maintenanceService.RunMaintenanceOperationAsync(this.Operation, this.deviceFactory.Create(this.serialNumber));
            this.OperationState = wasSuccessful ? MaintenanceState.Successful : MaintenanceState.Error;

            // Makes commands re-query whether they can execute, since CanCancel and
            // CanNavigateToNext depend on the OperationState just changed.
            this.commandManagerService.InvalidateRequerySuggested();
            return wasSuccessful;
        }
    }
}
