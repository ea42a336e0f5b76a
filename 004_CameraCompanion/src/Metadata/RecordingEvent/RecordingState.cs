/*
 * The two recording states; Active is zero and therefore the default value.
 */
namespace CameraCompanion.Metadata.RecordingEvent
{
    public enum RecordingState
    {
        Active,

        Inactive
    }
}
