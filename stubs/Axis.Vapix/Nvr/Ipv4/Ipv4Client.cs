// Stand-in for the maker's Axis.Vapix recorder API: the IPv4 configuration of a simulated recorder,
// from its Network.eth0.* and Network.BootProto parameters.
namespace Axis.Vapix.Nvr.Ipv4
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public class Ipv4Client : IIpv4Client
    {
        public Task<Ipv4Configuration> GetIpv4ConfigurationAsync(VapixDevice device, CancellationToken ct, TimeSpan? timeout = null)
        {
            ct.ThrowIfCancellationRequested();
            var simulated = SimulatedDevices.Authorize(device, UserGroup.Admin);
            if (!simulated.HasCapability("Storage"))
            {
                throw new VapixProtocolException($"{device} is no recorder.");
            }

            return Task.FromResult(new Ipv4Configuration(
                simulated.GetParameter("Network.eth0.IPAddress"),
                simulated.GetParameter("Network.eth0.SubnetMask") ?? "255.255.255.0",
                string.Equals(simulated.GetParameter("Network.BootProto"), "dhcp", StringComparison.OrdinalIgnoreCase)));
        }
    }
}
