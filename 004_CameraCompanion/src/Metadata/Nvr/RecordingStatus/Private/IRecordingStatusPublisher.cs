/*
 * Declares publishing of one recording status notification at a time.
 */
namespace CameraCompanion.Metadata.Nvr.RecordingStatus.Private
{
    internal interface IRecordingStatusPublisher
    {
        void Publish(RecordingStatusNotification notification);
    }
}
