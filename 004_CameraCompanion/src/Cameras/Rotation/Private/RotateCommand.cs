/*
 * Base for the rotation commands; a subclass only chooses the direction. The constructor
 * subscribes to camera selection and stores the selected camera, and both CanExecute and
 * ExecuteAsync read that field. Execution hands a rotate step and a recording restart to the
 * configuration service as one camera configuration.
 */
using System;
using System.Threading.Tasks;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Configuration;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Recordings.ActionRules;
using Common.Commands;

namespace CameraCompanion.Cameras.Rotation.Private
{
    abstract class RotateCommand : AsyncCommandBase, IRotateCommand
    {
        private readonly RotationDirection rotationDirection;
        private readonly IConfigurationStatusService configurationStatusService;
        private readonly IConfigurationService configurationService;
        private readonly IRotationService rotationService;
        private readonly IRestartRecordingsOperation restartRecordingsOperation;
        private readonly IRotationSupportCache rotationSupportCache;

        /// <summary>
        /// Updated only by the selection subscription and null while no camera is selected.
        /// </summary>
        private Camera selectedCamera;

        protected RotateCommand(
            RotationDirection rotationDirection,
            ICameraSelectionService cameraSelectionService,
            ICameraService cameraService,
            IConfigurationStatusService configurationStatusService,
            IConfigurationService configurationService,
            IRotationService rotationService,
            IRestartRecordingsOperation restartRecordingsOperation,
            IRotationSupportCache rotationSupportCache)
        {
            this.rotationDirection = rotationDirection;
            this.configurationStatusService = configurationStatusService;
            this.configurationService = configurationService;
            this.rotationService = rotationService;
            this.restartRecordingsOperation = restartRecordingsOperation;
            this.rotationSupportCache = rotationSupportCache;

            cameraSelectionService.SelectedCameraChanged.Subscribe(cameraId =>
            {
                // CameraId.None clears the field without a lookup; any other id takes whatever
                // TryGetCamera returns.
                this.selectedCamera = cameraId != CameraId.None ? cameraService.TryGetCamera(cameraId) : null;
            });
        }

        public override bool CanExecute(object parameter = null)
        {
            // Short-circuits in order, so the configurable and rotation-support checks never run
            // without a selected camera.
            return this.selectedCamera != null &&
                this.configurationStatusService.IsConfigurable(this.selectedCamera.Id) &&
                this.HasRotationSupport();
        }

        public async override Task ExecuteAsync(object parameter = null)
        {
            if (this.selectedCamera == null)
            {
                return;
            }

            // The rotate step is listed before the shared restart-recordings operation in the
            // array given to the service.
            var operation = new CameraOperation(camera => this.rotationService.RotateAsync(camera, this.rotationDirection));
            // Nothing runs after the await, so the continuation does not need to return to the
            // caller's context.
            await this.configurationService.ConfigureCameraAsync(
                this.selectedCamera,
                new ICameraOperation[] { operation, this.restartRecordingsOperation })
                .ConfigureAwait(false);
        }

        private bool HasRotationSupport()
        {
            if (this.selectedCamera == null)
            {
                return false;
            }

            // While the cache's task is still running, the command reports false and does not
            // block.
            var task = this.rotationSupportCache.HasRotationSupportAsync(this.selectedCamera.SerialNumber);

            // Result is read only after the task ran to completion, so it cannot wait; a faulted
            // or canceled task reports false.
            return task.Status == TaskStatus.RanToCompletion && task.Result;
        }
    }
}
