/*
 * Describes a camera that could not be reached. It is marked not configurable and shows the
 * search-status no-contact message. CameraErrorService raises it for any of three
 * NoContactException types.
 */
using Axis.Core.Contracts;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Properties;
using Common.Telemetry;

namespace CameraCompanion.Cameras.ErrorStatus
{
    public class NoContactError : ICameraError
    {
        public NoContactError(Camera camera)
        {
            Camera = camera;
        }

        public Camera Camera { get; }
        public bool IsDeviceConfigurable => false;
        public ConfigurationStatus ConfigurationStatus => ConfigurationStatus.NoContact;
        public string ErrorStatusMessage => Resources.SearchStatus_NoContact;

        public string TrackName => "No contact";
    }
}
