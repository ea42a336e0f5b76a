/*
 * Kind of recording: triggered by motion or running continuously.
 */
namespace CameraCompanion.Recordings.Info
{
    public enum RecordingInfoType
    {
        Motion,
        Continuous
    }
}
