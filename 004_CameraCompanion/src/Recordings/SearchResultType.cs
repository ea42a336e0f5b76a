/*
 * Outcomes of a recording search; None is zero and is the default, distinct from Ok.
 */
namespace CameraCompanion.Recordings
{
    public enum SearchResultType
    {
        None,
        Ok,
        NoContact,
        InvalidCredentials,
        VapixError,
        Canceled,
        Incapable,
        UntrustedCertificate,
        CameraError
    }
} 
