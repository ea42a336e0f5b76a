/*
 * Adds a TLS client handshake to the stream wrapper abstraction. Its parameters follow SslStream's
 * client authentication call: target host, client certificates, allowed protocol versions and
 * whether certificate revocation is checked.
 */
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using CameraCompanion.RemoteAccess.Acap.Private;

namespace CameraCompanion.RemoteAccess.Acap.Private.Net
{
    internal interface ISslStreamWrapper : IStreamWrapper
    {
        Task AuthenticateAsClientAsync(
            string targetHost,
            X509CertificateCollection clientCertificates,
            SslProtocols enabledSslProtocols,
            bool checkCertificateRevocation);
    }
}
