/*
 * Lists configuration states. Unknown is the default zero value, so an unassigned status reads as
 * Unknown.
 */
namespace CameraCompanion.Configuration.ConfigurationTasks
{
    public enum ConfigurationStatus
    {
        Unknown,
        Ok,
        NoContact,
        InvalidCredentials,
        Loading,
        Error,
        ConfigurationError,
        ConfigurationNeedsUpdate,
        UntrustedCertificate,
    }
}
