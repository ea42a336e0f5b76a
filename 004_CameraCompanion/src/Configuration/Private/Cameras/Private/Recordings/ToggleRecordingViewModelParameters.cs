using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Info;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Recordings
{
    /// <summary>
    /// The camera and the recording type one ToggleRecordingViewModel switches.
    /// </summary>
    internal class ToggleRecordingViewModelParameters
    {
        public ToggleRecordingViewModelParameters(CameraId cameraId, RecordingInfoType recordingInfoType)
        {
            CameraId = cameraId;
            RecordingInfoType = recordingInfoType;
        }

        public CameraId CameraId { get; }

        public RecordingInfoType RecordingInfoType { get; }
    }
}
