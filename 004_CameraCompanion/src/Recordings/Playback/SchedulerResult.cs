/*
 * Outcomes of scheduling: success, an empty result, cancellation and several connection,
 * credential or device errors.
 */
namespace CameraCompanion.Recordings.Playback
{
    public enum SchedulerResult
    {
        None,
        RecordingsFound,
        NoRecordingsFound,
        NoContact,
        InvalidCredentials,
        VapixError,
        Canceled,
        Incapable,
        UntrustedCertificate,
    }
}
