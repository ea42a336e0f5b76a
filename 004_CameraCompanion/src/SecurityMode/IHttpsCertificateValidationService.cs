/*
 * CertificateCallback has the RemoteCertificateValidationCallback shape, where returning true
 * accepts the server certificate.
 */
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace CameraCompanion.SecurityMode;
public interface IHttpsCertificateValidationService
{
    bool CertificateCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors);
}
