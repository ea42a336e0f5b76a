/*
 * Accepts a remote certificate during a TLS handshake only when the platform reported no SSL
 * policy errors for it.
 */
using Axis.Core.Contracts;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Common.Net
{
    public static class HttpsCertificateValidation
    {
        /// <summary>
        /// Fits the RemoteCertificateValidationCallback signature; any set flag, such as
        /// RemoteCertificateNameMismatch or RemoteCertificateChainErrors, makes it return false.
        /// </summary>
        public static bool CertificateCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            Parameter.RequiresNotNull(sender);
            Parameter.RequiresNotNull(certificate);
            Parameter.RequiresNotNull(chain);
            // If the certificate is a valid, signed certificate, return true.
            return sslPolicyErrors == SslPolicyErrors.None;
        }
    }
}
