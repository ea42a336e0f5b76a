/*
 * Extends the stream wrapper with a client-side TLS handshake whose parameters match
 * SslStream.AuthenticateAsClientAsync: target host, client certificates, allowed protocols and
 * revocation check, with no cancellation token.
 */
namespace CameraCompanion.RemoteAccess.Installation.Private.Net
{
    using System.Security.Authentication;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading.Tasks;

    internal interface ISslStreamWrapper : IStreamWrapper
    {
        Task AuthenticateAsClientAsync(
            string targetHost,
            X509CertificateCollection clientCertificates,
            SslProtocols enabledSslProtocols,
            bool checkCertificateRevocation);
    }
}
