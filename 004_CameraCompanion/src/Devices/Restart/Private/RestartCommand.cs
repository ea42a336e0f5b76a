/*
 * Command that restarts the selected camera after the user confirms. It is registered as a single
 * instance. In its constructor it registers three predicates with the device command service, and
 * CanExecute simply returns that service's verdict. ExecuteAsync reads the selected serial number
 * and stops without showing anything when no device is selected. Otherwise it shows a yes/no
 * warning, and only a Yes answer passes the serial number to the restart service.
 */
using System;
using System.Threading.Tasks;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Common.UI.Commands;
using CameraCompanion.Configuration;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Properties;
using Common.Commands;

namespace CameraCompanion.Devices.Restart.Private
{
    [Axis.Core.DependencyInjection.SingleInstance]
    internal class RestartCommand : AsyncCommandBase, IRestartCommand
    {
        private readonly IDeviceSelectionService _deviceSelectionService;
        private readonly IViewService _viewService;
        private readonly IRestartService _restartService;
        private readonly IDeviceCommandService _deviceCommandService;

        public RestartCommand(IDeviceSelectionService deviceSelectionService, IViewService viewService,
            IRestartService restartService, IDeviceCommandService deviceCommandService)
        {
            _deviceSelectionService = deviceSelectionService;
            _viewService = viewService;
            _restartService = restartService;
            _deviceCommandService = deviceCommandService;
            // The third predicate is the negation of ConnectionStatusOkNoMaintenance, so that
            // status check is inverted compared with the other two.
            deviceCommandService.RegisterPredicates(
                CommandPredicates.DeviceIsConfigurable,
                CommandPredicates.CameraIsConfigurable,
                status => !CommandPredicates.ConnectionStatusOkNoMaintenance(status));
        }

        public override string TrackName { get; } = "Restart command";

        public override bool CanExecute(object parameter = null)
        {
            return _deviceCommandService.CanExecute();
        }

        public override async Task ExecuteAsync(object parameter = null)
        {
            // Short-circuit order matters here: with no selected device, the confirmation box is
            // never shown.
            if (!_deviceSelectionService.TryGet(out var serialNumber) || !ConfirmRestartDevice())
                return;

            await _restartService.RestartAsync(serialNumber);
        }

        private bool ConfirmRestartDevice()
        {
            // The warning text comes from resources, and its key describes the device becoming
            // inaccessible.
            var result = _viewService.ShowMessageBox(CameraCompanion.Properties.Resources.DeviceInaccessible, CameraCompanion.Properties.Resources.DeviceRestart_Title, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning);
            // Closing the box or answering No both count as declining the restart.
            return result == System.Windows.MessageBoxResult.Yes;
        }
    }
}
