// Stand-in for the maker's Axis.Vapix network-settings API: a simulated device has one bridge
// "br0" built from its Network.* parameters (eth0 address and mask, BootProto, IPv6.Enabled, the
// same state the recorder IPv6 client reads) and, when it has the Poe capability, one switch
// port per recorder port, whose remote addresses are the MAC addresses (colon-separated) of the
// simulated devices seeded as plugged into it (SwitchPorts). API discovery lists this API only for
// a recorder with the NetworkSettings capability. Writes need an admin account.
namespace Axis.Vapix.NetworkSettings
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.NetworkSettings.Parameters;
    using Axis.Vapix.NetworkSettings.Responses;
    using Axis.Vapix.NetworkSettings.Types;
    using Axis.Vapix.Nvr.Ipv6;
    using Axis.Vapix.Simulation;

    public class NetworkSettingsClient : INetworkSettingsClient
    {
        private const string BridgeName = "br0";

        public Task<NetworkInfoDto> GetNetworkInfoAsync(VapixDevice device, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var simulated = SimulatedDevices.Authorize(device);
            bool dhcp = string.Equals(simulated.GetParameter("Network.BootProto"), "dhcp", StringComparison.OrdinalIgnoreCase);
            var ipv4 = new Ipv4ConfigurationDto(
                dhcp ? IpAddressConfigurationModeType.Dhcp : IpAddressConfigurationModeType.Static,
                new[] { new IpAddressDto(simulated.GetParameter("Network.eth0.IPAddress"), PrefixLength(simulated.GetParameter("Network.eth0.SubnetMask")), dhcp ? IpAddressOriginType.Dhcp : IpAddressOriginType.Static) });
            bool ipv6Enabled = IsYes(simulated.GetParameter("Network.IPv6.Enabled"));
            var ipv6 = new Ipv6ConfigurationDto(ipv6Enabled,
                ipv6Enabled ? new[] { new IpAddressDto(Ipv6Client.AddressOf(simulated), 64, IpAddressOriginType.Static) } : new IpAddressDto[0]);
            var devices = new List<NetworkDeviceDto> { new BridgeDeviceDto(BridgeName, ipv4, ipv6) };
            if (simulated.HasCapability("Poe"))
            {
                devices.AddRange(Enumerable.Range(1, SimulatedRecorderPorts).Select(p => new SwitchPortDeviceDto("port" + p, new SwitchPortDto(p, simulated.PluggedInto(p).Select(d => d.MacAddress)))));
            }

            return Task.FromResult(new NetworkInfoDto(devices));
        }

        public Task SetResolverConfigurationAsync(VapixDevice device, SetResolverConfigurationParameters parameters, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var simulated = SimulatedDevices.Authorize(device, UserGroup.Admin);
            simulated.SetParameter("Network.Resolver.ObtainFromDHCP", parameters.UseDhcpResolverInfo ? "yes" : "no");
            simulated.SetParameter("Network.Resolver.NameServerList", string.Join(",", parameters.StaticNameServers));
            simulated.SetParameter("Network.Resolver.SearchDomains", string.Join(",", parameters.StaticSearchDomains));
            return Task.CompletedTask;
        }

        public Task SetIPv6AddressConfigurationAsync(VapixDevice device, SetIPv6AddressConfigurationParameters parameters, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var simulated = SimulatedDevices.Authorize(device, UserGroup.Admin);
            if (!string.Equals(parameters.DeviceName, BridgeName, StringComparison.Ordinal))
            {
                throw new VapixProtocolException($"{device} has no network device {parameters.DeviceName}.");
            }

            simulated.SetParameter("Network.IPv6.Enabled", parameters.Enabled ? "yes" : "no");
            return Task.CompletedTask;
        }

        private static int SimulatedRecorderPorts => Nvr.SimulatedRecorder.PortCount;

        private static bool IsYes(string value) => string.Equals(value, "yes", StringComparison.OrdinalIgnoreCase);

        private static int PrefixLength(string subnetMask)
        {
            if (!IPAddress.TryParse(subnetMask ?? "255.255.255.0", out var mask))
            {
                return 24;
            }

            return mask.GetAddressBytes().Sum(b => Convert.ToString(b, 2).Count(c => c == '1'));
        }
    }
}
