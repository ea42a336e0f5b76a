/*
 * Describes a camera that rejected the supplied credentials. IsDeviceConfigurable is false, so it
 * is set apart from errors that can be fixed through configuration. CameraErrorService raises it
 * for InvalidCredentialsException.
 */
using Axis.Core.Contracts;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Properties;
using Common.Telemetry;

namespace CameraCompanion.Cameras.ErrorStatus
{
    public class InvalidCredentialsError : ICameraError
    {
        public InvalidCredentialsError(Camera camera)
        {
            Camera = camera;
        }

        public Camera Camera { get; }
        public bool IsDeviceConfigurable => false;
        public ConfigurationStatus ConfigurationStatus => ConfigurationStatus.InvalidCredentials;
        public string ErrorStatusMessage => Resources.ConfigurationStatus_InvalidCredentials;

        public string TrackName => "Invalid credentials";
    }
}
