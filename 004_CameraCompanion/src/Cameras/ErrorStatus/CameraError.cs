/*
 * Describes a generic camera failure. The camera is marked configurable and given Error status
 * with a localized message, and TrackName is a fixed English label. CameraErrorService raises it
 * for firmware failures and for Vapix failures that are not missing gateway configuration.
 */
using Axis.Core.Contracts;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Properties;
using Common.Telemetry;

namespace CameraCompanion.Cameras.ErrorStatus
{
    public class CameraError : ICameraError
    {
        public CameraError(Camera camera)
        {
            Camera = camera;
        }

        public Camera Camera { get; }
        public bool IsDeviceConfigurable => true;
        public ConfigurationStatus ConfigurationStatus => ConfigurationStatus.Error;
        public string ErrorStatusMessage => Resources.ConfigurationStatus_CameraError;

        public string TrackName => "Camera error";
    }
}
