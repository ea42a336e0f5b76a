/*
 * Describes a camera whose configuration must be updated, with status ConfigurationNeedsUpdate. It
 * shows the same localized message as ConfigurationError. CameraErrorService raises it for
 * UpgradeStreamProfilesAndActionRulesException.
 */
using Axis.Core.Contracts;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Properties;
using Common.Telemetry;

namespace CameraCompanion.Cameras.ErrorStatus
{
    public class ConfigurationOutdatedError : ICameraError
    {
        public ConfigurationOutdatedError(Camera camera)
        {
            Camera = camera;
        }

        public Camera Camera { get; }
        public bool IsDeviceConfigurable => true;
        public ConfigurationStatus ConfigurationStatus => ConfigurationStatus.ConfigurationNeedsUpdate;
        public string ErrorStatusMessage => Resources.ConfigurationStatus_ConfigurationError;

        public string TrackName => "Configuration outdated";
    }
}
