/*
 * Turns a Bonjour result into the shared DiscoveredDevice form. The host endpoint is split into
 * address text and port for the base class, and the raw host endpoint and both link-local
 * endpoints are kept as well.
 */
namespace CameraCompanion.Devices.Discovery.Private.Bonjour.Private
{
    using System.Net;

    internal class BonjourDevice : DiscoveredDevice
    {
        public BonjourDevice(IPEndPoint hostAddress, string name, string identifier, DeviceType deviceType, IPEndPoint ipv4LinkLocalAddress, IPEndPoint ipv6LinkLocalAddress)
            : base(identifier, hostAddress.Address.ToString(), (uint)hostAddress.Port, name, deviceType, null, null)
        {
            HostAddress = hostAddress;
            Ipv4LinkLocalAddress = ipv4LinkLocalAddress;
            Ipv6LinkLocalAddress = ipv6LinkLocalAddress;
        }

        public IPEndPoint HostAddress { get; }

        public IPEndPoint Ipv4LinkLocalAddress { get; }

        public IPEndPoint Ipv6LinkLocalAddress { get; }
    }
}
