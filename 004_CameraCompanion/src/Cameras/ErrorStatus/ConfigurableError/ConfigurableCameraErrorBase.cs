/*
 * Abstract base for camera errors that the user can fix through configuration. It fixes
 * IsDeviceConfigurable to true and the status to ConfigurationError, and leaves the message and
 * label to subclasses. Unlike the standalone error classes, it rejects a null camera.
 */
using Axis.Core.Contracts;
using CameraCompanion.Configuration.ConfigurationTasks;
using Common.Telemetry;
using Parameter = Axis.Core.Contracts.Parameter;

namespace CameraCompanion.Cameras.ErrorStatus.ConfigurableError
{
    public abstract class ConfigurableCameraErrorBase : IConfigurableCameraError , ICameraError
    {
        protected ConfigurableCameraErrorBase(Camera camera)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Camera = camera;
        }

        public Camera Camera { get; }

        public bool IsDeviceConfigurable => true;

        public ConfigurationStatus ConfigurationStatus => ConfigurationStatus.ConfigurationError;

        public abstract string ErrorStatusMessage { get; }

        public abstract string TrackName { get; }
    }
}
