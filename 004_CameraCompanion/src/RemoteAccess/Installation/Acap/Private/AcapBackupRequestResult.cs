/*
 * Lists the outcomes of an ACAP backup request, including cancellation.
 */
namespace CameraCompanion.RemoteAccess.Installation.Acap.Private
{
    internal enum AcapBackupRequestResult
    {
        Ok,
        Failed,
        Canceled,
        Unknown
    }
}
