/*
 * Lists storage recording states; Unparsable is zero, so it is the default value.
 */
namespace CameraCompanion.Metadata.Nvr.RecordingStatus
{
    public enum StorageRecordingStatus
    {
        Unparsable,
        Created,
        Ready,
        Recording,
        Error,
        Deleted
    }
}
