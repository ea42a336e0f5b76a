/*
 * Keeps the stored overlay setting and the overlay view model's visibility flag in step. The
 * constructor copies the current setting into the view model, and each execution flips the setting
 * and then copies the new value across again. The command can always execute.
 */
using Axis.Core.Contracts;
using Common.Commands;
using Common.Settings;

namespace CameraCompanion.LiveView.FullScreen.Private
{
    internal class ToggleOverlayCommand : CommandBase
    {
        private readonly IFullScreenOverlaySetting cameraOverlaySetting;
        private readonly IOverlayViewModel overlayViewModel;

        public override string TrackName { get; } = "Toggle overlay command";

        public ToggleOverlayCommand(IFullScreenOverlaySetting cameraOverlaySetting, IOverlayViewModel overlayViewModel)
        {
            this.cameraOverlaySetting = cameraOverlaySetting;
            this.overlayViewModel = overlayViewModel;

            overlayViewModel.IsOverlayVisible = cameraOverlaySetting.Value;
        }

        public override bool CanExecute(object parameter = null) => true;

        public override void ExecuteCommand(object parameter = null)
        {
            cameraOverlaySetting.Value = !cameraOverlaySetting.Value;
            overlayViewModel.IsOverlayVisible = cameraOverlaySetting.Value;
        }
    }
}
