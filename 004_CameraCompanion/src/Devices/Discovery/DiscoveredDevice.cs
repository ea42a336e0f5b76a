/*
 * Describes one device found on the network. It holds an identifier, an IPv4 address, a port, a
 * name and a device type, plus optional additional details and an IPv6 address. Instances are
 * immutable, and the identifier is normalised so that it compares consistently with other code.
 */
using System;
using System.Runtime.CompilerServices;
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.Discovery
{
    public class DiscoveredDevice
    {
        public DiscoveredDevice(
            string identifier,
            string ipv4Address,
            uint port,
            string name,
            DeviceType deviceType,
            AdditionalInformation additionalInformation = null,
            string ipv6Address = null)
        {
            Parameter.RequiresNotNull(identifier);
            Parameter.RequiresNotNull(ipv4Address);
            Parameter.RequiresNotNull(name);

            // Upper-casing with the invariant culture makes "abc12" and "ABC12" the same
            // identifier, whatever the machine's locale.
            Identifier = identifier.ToUpperInvariant();
            Ipv4Address = ipv4Address;
            Port = port;
            Name = name;
            DeviceType = deviceType;
            AdditionalInformation = additionalInformation;
            Ipv6Address = ipv6Address;
        }

        public string Identifier { get; }

        public string Ipv4Address { get; }

        public uint Port { get; }

        public string Name { get; }

        public DeviceType DeviceType { get; }

        public AdditionalInformation AdditionalInformation { get; }

        public string Ipv6Address { get; }

        public override string ToString()
        {
            // When no IPv6 address was given, that slot prints as empty text, because
            // interpolating a null gives an empty string.
            return FormattableString.Invariant($"{Identifier} IPv4-address: {Ipv4Address} IPv6-address: {Ipv6Address} Type: {DeviceType}");
        }
    }
}
