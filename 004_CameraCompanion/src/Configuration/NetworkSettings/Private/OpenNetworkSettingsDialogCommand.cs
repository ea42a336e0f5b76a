/*
 * Opens the network settings dialog for the selected device and applies the user's choice. Its
 * enabled state is a cached flag, recomputed whenever the device selection, a configuration status
 * or a connection status changes. Each recompute asks the command manager to requery. Execution
 * reads the device's current network values under a progress dialog, builds a view model through
 * the injected factory, shows the dialog modally and, on OK, starts applying the settings without
 * awaiting it. With no selection nothing happens; a failed read only logs a warning.
 */
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Configuration.NetworkSettings.Private.Dialog;
using CameraCompanion.Configuration.NetworkSettings.Private.Service;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices;
using CameraCompanion.Properties;
using Common.Commands;
using System;
using System.Threading.Tasks;

namespace CameraCompanion.Configuration.NetworkSettings.Private
{
    [SingleInstance]
    internal class OpenNetworkSettingsDialogCommand : AsyncCommandBase, IOpenNetworkSettingsDialogCommand
    {
        private readonly IViewService viewService;
        private readonly IProgressService progressService;
        private readonly IDeviceSelectionService deviceSelectionService;
        private readonly INetworkSettingsDialogService networkSettingsDialogService;
        private readonly IConfigurationStatusService configurationStatusService;
        private readonly ICommandManagerService commandManagerService;
        private readonly IConnectionStatusService connectionStatusService;
        private readonly ISultanDeviceService sultanDeviceService;
        /// <summary>
        /// Factory producing a fresh view model for each execution from the parameters read off the
        /// device.
        /// </summary>
        private readonly Func<NetworkSettingsDialogViewModelParameters, INetworkSettingsDialogViewModel> provider;

        /// <summary>
        /// Starts true, so the command is enabled until the first change notification triggers a
        /// recompute.
        /// </summary>
        private bool canExecute = true;

        public OpenNetworkSettingsDialogCommand(IViewService viewService,
                                                IProgressService progressService,
                                                IDeviceSelectionService deviceSelectionService,
                                                INetworkSettingsDialogService networkSettingsDialogService,
                                                IConfigurationStatusService configurationStatusService,
                                                ICommandManagerService commandManagerService,
                                                IDeviceSelectionNotifier deviceSelectionNotifier,
                                                IConnectionStatusService connectionStatusService,
                                                ISultanDeviceService sultanDeviceService,
                                                Func<NetworkSettingsDialogViewModelParameters, INetworkSettingsDialogViewModel> provider)
        {
            this.viewService = viewService;
            this.progressService = progressService;
            this.deviceSelectionService = deviceSelectionService;
            this.networkSettingsDialogService = networkSettingsDialogService;
            this.configurationStatusService = configurationStatusService;
            this.commandManagerService = commandManagerService;
            this.connectionStatusService = connectionStatusService;
            this.sultanDeviceService = sultanDeviceService;
            this.provider = provider;

            // Each subscription ignores the event payload and recomputes from current state; the
            // returned task is not awaited but handed to FailOnFaulted.
            deviceSelectionNotifier.DeviceSelectionChange.Subscribe(_ => UpdateCanExecuteAsync().FailOnFaulted());
            configurationStatusService.DeviceStatusChanged.Subscribe(_ => UpdateCanExecuteAsync().FailOnFaulted());
            connectionStatusService.ConnectionStatusChanged.Subscribe(_ => UpdateCanExecuteAsync().FailOnFaulted());
        }

        public override string TrackName => "Open network setting dialog command";

        public override bool CanExecute(object parameter = null) => canExecute;

        public override async Task ExecuteAsync(object parameter = null)
        {
            Log.Info($"ControlEvent - Opening Network Settings Dialog");

            if (deviceSelectionService.TryGet(out var serialNumber))
            {
                // The read task is created before the progress dialog is shown, and its result
                // comes back through ShowProgressDialogAsync.
                var viewModelParameters = await progressService.ShowProgressDialogAsync(
                    networkSettingsDialogService.TryGetAssignIpDialogViewModelParametersAsync(serialNumber),
                    Resources.NetworkSettings_Title,
                    Resources.Progress_RetrieveDeviceConfiguration);
                
                // Null means no parameters were read, so no dialog is shown and nothing is
                // applied.
                if (viewModelParameters == null)
                {
                    Log.Warn($"Failed to retrieve network setting parameters for {serialNumber}.");
                    return;
                }

                var viewModel = provider(viewModelParameters);

                var result = viewService.ShowDialog<NetworkSettingsDialog>(viewModel);
                // ShowDialog returns a nullable bool. Only an explicit true applies the settings;
                // false or null leaves the device untouched.
                if (result == true)
                {
                    // Not awaited, so the command returns while the device is still being
                    // reconfigured. The apply operation reads the view model after the dialog has
                    // closed.
                    networkSettingsDialogService.ApplyAsync(serialNumber, viewModel).FailOnFaulted();
                }
            }
        }

        private async Task UpdateCanExecuteAsync()
        {
            // Enabled only when all four checks pass, in this order: a device is selected, it is a
            // Sultan device, its connection status is Ok, and a configuration status exists. Then
            // the status's IsConfigurable decides; any failed check gives false.
            if (deviceSelectionService.TryGet(out var serialNumber) &&
                await sultanDeviceService.IsSultanDeviceAsync(serialNumber) &&
                connectionStatusService.HasStatus(serialNumber, ConnectionStatus.Ok) &&
                configurationStatusService.TryGetCurrentStatus(serialNumber, out var status))
            {
                canExecute = status.IsConfigurable;
            }
            else
            {
                canExecute = false;
            }

            // Requery is requested because the flag changes on service notifications rather than
            // on a UI event.
            commandManagerService.InvalidateRequerySuggested();
        }
    }
}
