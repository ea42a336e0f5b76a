/*
 * Holds one device sighting from a Bonjour search: its endpoints, serial number, name, the local
 * interface it was seen on, and its service type. Equality and hashing use the endpoints, the
 * interface and the serial number. Name and ServiceType are left out, so two sightings that differ
 * only in those compare equal.
 */
namespace CameraCompanion.Devices.Discovery.Private.Bonjour
{
    using Axis.Core.Contracts;
    using System.Net;

    internal class DiscoveredBonjourDevice
    {
        public DiscoveredBonjourDevice(IPEndPoint ipv4Address, string serialNumber, string name, IPAddress interfaceAddress, DeviceType serviceType, IPEndPoint linkLocal = null, IPEndPoint ipv6LinkLocal = null)
        {
            // At least one of the IPv4 endpoint and the link-local endpoint must be given. An IPv6
            // link-local endpoint on its own does not satisfy this check.
            Parameter.Requires(ipv4Address != null || linkLocal != null, "Address and LinkLocal can not both be null!");
            // The serial number must be present because GetHashCode calls SerialNumber.GetHashCode
            // without a null check.
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);

            Ipv4Address = ipv4Address;
            SerialNumber = serialNumber;
            Name = name;
            LinkLocal = linkLocal;
            Ipv6LinkLocal = ipv6LinkLocal;
            InterfaceAddress = interfaceAddress;
            ServiceType = serviceType;
        }

        public IPEndPoint Ipv4Address { get; }

        public string SerialNumber { get; }

        public string Name { get; private set; }

        public IPEndPoint LinkLocal { get; }

        public IPEndPoint Ipv6LinkLocal { get; }

        public IPAddress InterfaceAddress { get; }

        public DeviceType ServiceType { get; }

        public static bool operator ==(DiscoveredBonjourDevice first, DiscoveredBonjourDevice second)
            => Equals(first, second);

        public static bool operator !=(DiscoveredBonjourDevice first, DiscoveredBonjourDevice second)
            => !Equals(first, second);

        public override bool Equals(object obj)
        {
            var other = obj as DiscoveredBonjourDevice;
            if (other == null)
            {
                return false;
            }

            // IPEndPoint equality compares both address and port, so the same IP on another port
            // counts as a different device.
            return Equals(Ipv4Address, other.Ipv4Address) &&
                   Equals(InterfaceAddress, other.InterfaceAddress) &&
                   Equals(LinkLocal, other.LinkLocal) &&
                   SerialNumber == other.SerialNumber &&
                   Equals(Ipv6LinkLocal, other.Ipv6LinkLocal);
        }

        /// <summary>
        /// XORs the hashes of the same five fields Equals compares, counting null endpoints as 0.
        /// This keeps equal objects on equal hashes.
        /// </summary>
        public override int GetHashCode() =>
            (Ipv4Address != null ? Ipv4Address.GetHashCode() : 0) ^ (InterfaceAddress != null ? InterfaceAddress.GetHashCode() : 0) ^ (LinkLocal != null ? LinkLocal.GetHashCode() : 0) ^ SerialNumber.GetHashCode() ^ (Ipv6LinkLocal != null ? Ipv6LinkLocal.GetHashCode() : 0);
    }
}
