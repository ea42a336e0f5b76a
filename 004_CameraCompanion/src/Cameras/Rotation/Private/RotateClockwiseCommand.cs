using Axis.Core.DependencyInjection;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Configuration;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Recordings.ActionRules;

namespace CameraCompanion.Cameras.Rotation.Private
{
    /// <summary>
    /// One shared instance, so its selection subscription lives as long as the container.
    /// </summary>
    [SingleInstance]
    class RotateClockwiseCommand : RotateCommand, IRotateClockwiseCommand
    {
        /// <summary>
        /// Fixes the direction to clockwise; everything else is passed through to the base
        /// command unchanged.
        /// </summary>
        public RotateClockwiseCommand(
            ICameraSelectionService cameraSelectionService,
            ICameraService cameraService,
            IConfigurationStatusService configurationStatusService,
            IConfigurationService configurationService,
            IRotationService rotationService,
            IRestartRecordingsOperation restartRecordingsOperation,
            IRotationSupportCache rotationSupportCache)
            : base(
                RotationDirection.Clockwise,
                cameraSelectionService,
                cameraService,
                configurationStatusService,
                configurationService,
                rotationService,
                restartRecordingsOperation,
                rotationSupportCache)
        {
        }

        public override string TrackName { get; } = "Rotate clockwise command";
    }
}
