using System;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Devices.Storage.Disks;
using CameraCompanion.Properties;
using Common.Commands;

namespace CameraCompanion.Recordings.Profiles.Settings.Private
{
    /// <summary>
    /// Opens the video settings dialog of one camera and writes the stream profiles chosen there
    /// when the dialog is confirmed. Enabled while the camera's configuration status says it can
    /// be configured.
    /// </summary>
    internal class OpenVideoSettingsDialogCommand : AsyncCommandBase, IOpenVideoSettingsDialogCommand
    {
        private readonly CameraId cameraId;
        private readonly ICameraService cameraService;
        private readonly IConfigurationStatusService configurationStatusService;
        private readonly IVideoSettingsDialogService videoSettingsDialogService;
        private readonly IProgressService progressService;
        private readonly IViewService viewService;
        private readonly Func<VideoSettingsDialogParameters, IVideoSettingsDialogViewModel> videoSettingsDialogProvider;

        public OpenVideoSettingsDialogCommand(
            CameraId cameraId,
            ICameraService cameraService,
            IConfigurationStatusService configurationStatusService,
            IVideoSettingsDialogService videoSettingsDialogService,
            IProgressService progressService,
            IViewService viewService,
            Func<VideoSettingsDialogParameters, IVideoSettingsDialogViewModel> videoSettingsDialogProvider)
        {
            this.cameraId = cameraId;
            this.cameraService = cameraService;
            this.configurationStatusService = configurationStatusService;
            this.videoSettingsDialogService = videoSettingsDialogService;
            this.progressService = progressService;
            this.viewService = viewService;
            this.videoSettingsDialogProvider = videoSettingsDialogProvider;
        }

        public override string TrackName => "Open video settings dialog command";

        public override bool CanExecute(object parameter = null) =>
            configurationStatusService.TryGetCurrentStatus(cameraId)?.IsConfigurable == true;

        public override async Task ExecuteAsync(object parameter = null)
        {
            if (!cameraService.TryGetCamera(cameraId, out var camera))
            {
                Log.Warn($"Could not find camera with id: {cameraId}.");
                return;
            }

            Log.Info($"ControlEvent - Opening video settings dialog for {camera}");
            VideoSettingsDialogParameters parameters;
            try
            {
                parameters = await progressService.ShowProgressDialogAsync(
                    videoSettingsDialogService.GetVideoSettingsDialogParametersAsync(camera),
                    Resources.VideoSettingsDialog_ProgressTitle,
                    Resources.VideoSettingsDialog_Progress,
                    Resources.VideoSettingsDialog_CouldNotGetCameraConfiguration);
            }
            catch (Exception ex) when (ex is VapixException || ex is DeviceDiskException)
            {
                Log.Warn($"Failed to get video settings dialog parameters from {camera}, {ex}");
                return;
            }

            // Null means the camera lacks its high or low profile (logged by the service).
            if (parameters == null)
            {
                return;
            }

            var dialogViewModel = videoSettingsDialogProvider(parameters);
            if (viewService.ShowDialog<VideoSettingsDialog>(dialogViewModel) == true)
            {
                await videoSettingsDialogService.ApplyDialogChangesAsync(camera, dialogViewModel);
            }
        }
    }
}
