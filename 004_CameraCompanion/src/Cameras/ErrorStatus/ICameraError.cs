/*
 * A tracked error for one camera, giving its configuration status, a message and whether the
 * device is configurable.
 */
using CameraCompanion.Configuration.ConfigurationTasks;
using Common.Telemetry;

namespace CameraCompanion.Cameras.ErrorStatus
{
    public interface ICameraError : ITrackedItem
    {
        Camera Camera { get; }
        bool IsDeviceConfigurable { get; }
        ConfigurationStatus ConfigurationStatus { get; }
        string ErrorStatusMessage { get; }
    }
}
