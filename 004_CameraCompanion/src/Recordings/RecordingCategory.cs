/*
 * Recording categories; Unknown is zero, so it is the default value.
 */
namespace CameraCompanion.Recordings
{
    public enum RecordingCategory
    {
        Unknown,
        Motion,
        Continuous,
        Low
    }
}
