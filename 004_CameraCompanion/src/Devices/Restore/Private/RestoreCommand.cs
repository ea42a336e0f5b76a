/*
 * Opens the restore dialog for the currently selected device when the command runs. Whether the
 * command is available is decided by the device command service, which receives three predicates
 * in the constructor. Running the command reads the selected serial number and passes it to a
 * factory that builds the dialog's view model.
 */
using System;
using Axis.Core.DependencyInjection;
using Axis.UI.Mvvm;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Configuration;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices;
using CameraCompanion.Common.UI.Commands;
using Common.Commands;
using System.Windows;

namespace CameraCompanion.Devices.Restore.Private
{
    [SingleInstance]
    internal class RestoreCommand : CommandBase, IRestoreCommand
    {
        public override string TrackName { get; } = "Restore command";

        private readonly Func<string, IRestoreDeviceDialogViewModel> restoreDialogProvider;
        private readonly IDeviceCommandService deviceCommandService;
        private readonly IViewService viewService;
        private readonly IDeviceSelectionService deviceSelectionService;

        public RestoreCommand(
            IViewService viewService,
            IDeviceSelectionService deviceSelectionService,
            Func<string, IRestoreDeviceDialogViewModel> restoreDialogProvider,
            IDeviceCommandService deviceCommandService)
        {
            this.viewService = viewService;
            this.deviceSelectionService = deviceSelectionService;
            this.restoreDialogProvider = restoreDialogProvider;
            this.deviceCommandService = deviceCommandService;

            // The predicates are registered once, at construction. The third one passes the
            // negation of ConnectionStatusOkNoMaintenance, so that check counts in the opposite
            // sense from the first two.
            this.deviceCommandService.RegisterPredicates(CommandPredicates.DeviceIsConfigurable,
                CommandPredicates.CameraIsConfigurable, status => !CommandPredicates.ConnectionStatusOkNoMaintenance(status));
        }

        public override bool CanExecute(object parameter = null)
        {
            // The command makes no checks of its own, so the result depends only on what the
            // device command service returns.
            return deviceCommandService.CanExecute();
        }

        public override void ExecuteCommand(object parameter = null)
        {
            // Without a selection no dialog is shown; the command logs a warning and returns.
            if (!deviceSelectionService.TryGet(out var serialNumber))
            {
                Log.Warn("No device selected. Will not attempt to restore any device.");
                return;
            }

            // The view model is requested from the provider on each call, for the selected serial
            // number.
            viewService.ShowDialog<RestoreDeviceDialog>(restoreDialogProvider(serialNumber));
        }
    }
}
