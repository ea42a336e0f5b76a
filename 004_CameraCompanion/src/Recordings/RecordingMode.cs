/*
 * Recording modes; Unknown is zero, so an unset value reads as Unknown.
 */
namespace CameraCompanion.Recordings
{
    public enum RecordingMode
    {
        Unknown,
        Motion,
        Continuous
    }
}
