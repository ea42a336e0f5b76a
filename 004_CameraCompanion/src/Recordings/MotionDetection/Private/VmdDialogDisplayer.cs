/*
 * Opens the motion detection configuration dialog that matches the camera's motion recording type.
 * DisplayVmdConfigurationDialogAsync first asks the recording type service for the camera's type
 * while a progress dialog is shown over the host view model. It then hands the camera and host to
 * the VMD 3, VMD 2 or regular dialog of the displayer service. Failures from the lookup or the
 * chosen dialog are logged as warnings and not rethrown.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.UI.Mvvm;
    using Axis.Vapix;

    using CameraCompanion.Cameras;
    using CameraCompanion.Common.UI.Progress;
    using CameraCompanion.Properties;
    using CameraCompanion.Recordings.ActionRules;

    internal class VmdDialogDisplayer
        : IVmdDialogDisplayer
    {
        private readonly IVmdDialogDisplayerService vmdDialogDisplayerService;
        private readonly IMotionRecordingTypeService motionRecordingTypeService;
        private readonly IProgressService progressService;

        public VmdDialogDisplayer(
            IVmdDialogDisplayerService vmdDialogDisplayerService,
            IMotionRecordingTypeService motionRecordingTypeService,
            IProgressService progressService)
        {
            this.vmdDialogDisplayerService = vmdDialogDisplayerService;
            this.motionRecordingTypeService = motionRecordingTypeService;
            this.progressService = progressService;
        }

        /// <summary>
        /// Both arguments are required. The call returns quietly after a logged warning when the
        /// camera cannot be reached or has been removed.
        /// </summary>
        public async Task DisplayVmdConfigurationDialogAsync(Camera camera, IViewModelBase hostViewModel)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(hostViewModel, nameof(hostViewModel));

            try
            {
                // The lookup is started before the progress dialog exists, and the dialog is given
                // the running task. CancellationToken.None means the lookup cannot be cancelled
                // through a token.
                var getRecordingTypeTask = this.motionRecordingTypeService.GetVideoMotionRecordingTypeAsync(camera, CancellationToken.None);

                var recordingType = await this.progressService.ShowProgressDialogAsync(
                                        hostViewModel,
                                        getRecordingTypeTask,
                                        Resources.MotionProfileDialog_Title,
                                        Resources.RetrievingConfiguration,
                                        Resources.CouldNotGetCameraConfiguration);

                // This call sits inside the try, so a VapixException or CameraRemovedException
                // thrown by the chosen dialog path is caught and logged here as well. Exceptions
                // of any other type reach the caller.
                await this.DisplayVmdConfigurationAsync(camera, hostViewModel, recordingType);
            }
            catch (VapixException exception)
            {
                Log.Warn("Failed to get current motion recording type from camera {0}, {1}", camera, exception);
            }
            catch (CameraRemovedException exception)
            {
                Log.Warn("Failed to get current motion recording type from camera {0}, {1}", camera, exception);
            }
        }

        /// <summary>
        /// Maps the recording type to a dialog. VideoMotion and PirMotion both open the regular
        /// dialog. Any other value opens no dialog and logs nothing, so the call simply completes.
        /// </summary>
        private async Task DisplayVmdConfigurationAsync(Camera camera, IViewModelBase hostViewModel, RecordingType recordingType)
        {
            if (recordingType == RecordingType.Vmd3)
            {
                await this.vmdDialogDisplayerService.DisplayVmd3ConfigurationDialogAsync(camera, hostViewModel);
            }
            else if (recordingType == RecordingType.Vmd2)
            {
                await this.vmdDialogDisplayerService.DisplayVmd2ConfigurationDialogAsync(camera, hostViewModel);
            }
            else if (recordingType == RecordingType.VideoMotion || recordingType == RecordingType.PirMotion)
            {
                await this.vmdDialogDisplayerService.DisplayVmdConfigurationDialogAsync(camera, hostViewModel);
            }
        }
    }
}
