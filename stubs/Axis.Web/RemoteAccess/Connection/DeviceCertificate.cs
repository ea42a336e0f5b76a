// Stand-in for the maker's Axis.RemoteAccess library: the certificate a device's remote access
// add-on presents, kept per device serial number.
using System.Security.Cryptography.X509Certificates;

namespace Axis.RemoteAccess.Connection
{
    public class DeviceCertificate
    {
        public DeviceCertificate(X509Certificate2 certificate)
        {
            Certificate = certificate;
        }

        public X509Certificate2 Certificate { get; }
    }
}
