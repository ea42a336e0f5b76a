/*
 * Status set when the streaming session reports an untrusted certificate.
 */
namespace CameraCompanion.Media.Status.Private
{
    internal class UntrustedCertificateStatus : CameraStatusBase
    {
        public UntrustedCertificateStatus()
        {
        }
    }
}
