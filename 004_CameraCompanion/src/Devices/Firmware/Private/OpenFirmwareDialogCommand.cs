/*
 * Opens the firmware dialog for the currently selected camera. The constructor subscribes to
 * selection changes and keeps the latest camera id. CanExecute allows execution only when a camera
 * is selected and the configuration status service reports it as configurable. ExecuteAsync builds
 * a view model for that id through the injected factory and shows it modally.
 */
using System;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using Autofac.Features.AttributeFilters;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Configuration;
using Common.Commands;
using JetBrains.Annotations;

namespace CameraCompanion.Devices.Firmware.Private
{
    [UsedImplicitly]
    internal class OpenFirmwareDialogCommand : AsyncCommandBase, IOpenFirmwareDialogCommand
    {
        private readonly IConfigurationStatusService configurationStatusService;
        private readonly Func<CameraId, IFirmwareDialogViewModel> firmwareDialogViewModelProvider;
        private readonly IViewService viewService;
        /// <summary>
        /// Null until the selection service publishes a camera, then replaced on each selection
        /// change.
        /// </summary>
        private CameraId? selectedCameraId;

        public OpenFirmwareDialogCommand(IConfigurationStatusService configurationStatusService,
            ICameraSelectionService cameraSelectionService, IViewService viewService,
            Func<CameraId, IFirmwareDialogViewModel> firmwareDialogViewModelProvider)
        {
            this.configurationStatusService = configurationStatusService;
            this.viewService = viewService;
            this.firmwareDialogViewModelProvider = firmwareDialogViewModelProvider;
            cameraSelectionService.SelectedCameraChanged.Subscribe(cameraId =>
            {
                selectedCameraId = cameraId;
            });
        }

        public override bool CanExecute(object parameter = null)
        {
            return selectedCameraId != null && configurationStatusService.IsDeviceConfigurable(selectedCameraId.Value);
        }

        public override async Task ExecuteAsync(object parameter = null)
        {
            // Relies on CanExecute having passed. With no camera selected, Value throws
            // InvalidOperationException.
            var viewModel = firmwareDialogViewModelProvider(selectedCameraId.Value);
            
            Log.Info("ControlEvent - Open firmware dialog");
            var dialogResult = viewService.ShowDialog<FirmwareDialog>(viewModel);

            if (dialogResult == true)
            {
                await Task.CompletedTask;
            }
        }
    }
}
