/*
 * Opens the firmware dialog through the dialog service. The command is available only while the
 * camera service lists at least one camera, and the command parameter is ignored.
 */
using System.Linq;
using System.Threading.Tasks;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using Common.Commands;

namespace CameraCompanion.Devices.Firmware.Private.UpgradeDialog
{
    internal class OpenFirmwareDialogCommand : AsyncCommandBase, IOpenFirmwareDialogCommand
    {
        private readonly IFirmwareDialogService firmwareDialogService;
        private readonly ICameraService cameraService;

        public override string TrackName { get; } = "Open firmware dialog command";

        public OpenFirmwareDialogCommand(IFirmwareDialogService firmwareDialogService, ICameraService cameraService)
        {
            this.firmwareDialogService = firmwareDialogService;
            this.cameraService = cameraService;
        }

        public override Task ExecuteAsync(object parameter = null)
        {
            return this.firmwareDialogService.ShowDialogAsync();
        }

        public override bool CanExecute(object parameter = null)
        {
            // With zero cameras the command is disabled.
            return this.cameraService.Cameras.Any();
        }
    }
}
