using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Info;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Recordings
{
    /// <summary>
    /// Sent through the mediator when one recording type of a camera is switched on or off;
    /// ChangedByUser is false when the switch is a revert after the device rejected it.
    /// </summary>
    internal class CameraRecordSettingChanged : global::Common.Mediating.IMediatorData
    {
        public CameraRecordSettingChanged(CameraId cameraId, RecordingInfoType recordingType, bool isActive, bool changedByUser = true)
        {
            CameraId = cameraId;
            RecordingType = recordingType;
            IsActive = isActive;
            ChangedByUser = changedByUser;
        }

        public CameraId CameraId { get; }

        public RecordingInfoType RecordingType { get; }

        public bool IsActive { get; }

        public bool ChangedByUser { get; }
    }
}
