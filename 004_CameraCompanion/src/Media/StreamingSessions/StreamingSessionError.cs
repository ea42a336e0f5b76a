/*
 * Error codes for streaming sessions; NoError is zero, which is the enum's default value.
 */
namespace CameraCompanion.Media.StreamingSessions
{
    public enum StreamingSessionError
    {
        NoError = 0,
        Unknown,
        NoContact,
        UnauthorizedAccess,
        UntrustedCertificate
    }
}
