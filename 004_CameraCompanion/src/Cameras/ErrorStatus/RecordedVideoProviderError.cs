/*
 * Describes a camera whose recorder cannot be reached. It uses ConfigurationError status, is
 * marked configurable and shows the inaccessible-recorder search message. Nothing in
 * CameraErrorService's exception mapping creates it.
 */
using Axis.Core.Contracts;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Properties;
using Common.Telemetry;

namespace CameraCompanion.Cameras.ErrorStatus
{
    sealed class RecordedVideoProviderError : ICameraError
    {
        public RecordedVideoProviderError(Camera camera)
        {
            Camera = camera;
        }

        public Camera Camera { get; }
        public bool IsDeviceConfigurable => true;
        public ConfigurationStatus ConfigurationStatus => ConfigurationStatus.ConfigurationError;
        public string ErrorStatusMessage => Resources.SearchStatus_InaccessibleRecorder;

        public string TrackName => "Inaccessible recorder";
    }
}
