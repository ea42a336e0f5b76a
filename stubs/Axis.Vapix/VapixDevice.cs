// Stand-in for the maker's Axis.Vapix device API: the address, port, credentials and protocol of one device.
namespace Axis.Vapix
{
    using System.Net;

    public class VapixDevice
    {
        public VapixDevice(string address, int port, NetworkCredential credentials)
            : this(address, port, credentials, VapixSecurityMode.Http)
        {
        }

        public VapixDevice(string address, int port, NetworkCredential credentials, VapixSecurityMode securityMode, string networkInterfaceId = null, string certificateThumbprint = null)
        {
            Address = address;
            Port = port;
            Credentials = credentials;
            SecurityMode = securityMode;
            NetworkInterfaceId = networkInterfaceId;
            CertificateThumbprint = certificateThumbprint;
        }

        public string Address { get; }

        public int Port { get; }

        public NetworkCredential Credentials { get; }

        public VapixSecurityMode SecurityMode { get; }

        public string NetworkInterfaceId { get; }

        public string CertificateThumbprint { get; }

        public override string ToString() => $"{(SecurityMode.HasFlag(VapixSecurityMode.Https) ? "https" : "http")}://{Address}:{Port}";
    }
}
