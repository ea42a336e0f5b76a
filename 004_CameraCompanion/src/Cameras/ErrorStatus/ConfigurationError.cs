/*
 * Describes a configuration problem on a camera that can be configured. CameraErrorService raises
 * it for RepairableConfigurationException, and for a VapixException when the repairer reports
 * missing gateway configuration.
 */
using Axis.Core.Contracts;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Properties;
using Common.Telemetry;

namespace CameraCompanion.Cameras.ErrorStatus
{
    public class ConfigurationError : ICameraError
    {
        public ConfigurationError(Camera camera)
        {
            Camera = camera;
        }

        public Camera Camera { get; }
        public bool IsDeviceConfigurable => true;
        public ConfigurationStatus ConfigurationStatus => ConfigurationStatus.ConfigurationError;
        public string ErrorStatusMessage => Resources.ConfigurationStatus_ConfigurationError;

        public string TrackName => "Configuration error";
    }
}
