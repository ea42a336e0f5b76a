// Stand-in for the maker's Axis.Vapix device API: a simulated device keeps the assignment in its
// Network.BootProto and Network.eth0.* parameters; a static address moves the device to that
// address (it answers there from then on). An admin account is required.
namespace Axis.Vapix.AssignIP
{
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public class AssignIPClient : IAssignIPClient
    {
        public Task EnableDhcpAsync(VapixDevice device, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            SimulatedDevices.Authorize(device, UserGroup.Admin).SetParameter("Network.BootProto", "dhcp");
            return Task.CompletedTask;
        }

        public Task SetStaticIpAsync(VapixDevice device, string address, string subnetMask, string defaultRouter, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var simulated = SimulatedDevices.Authorize(device, UserGroup.Admin);
            if (!IPAddress.TryParse(address, out _) || !IPAddress.TryParse(subnetMask, out _) || !IPAddress.TryParse(defaultRouter, out _))
            {
                throw new VapixProtocolException($"{device} refused the address {address}/{subnetMask} via {defaultRouter}.");
            }

            simulated.SetParameter("Network.BootProto", "none");
            simulated.SetParameter("Network.eth0.IPAddress", address);
            simulated.SetParameter("Network.eth0.SubnetMask", subnetMask);
            simulated.SetParameter("Network.eth0.DefaultRouter", defaultRouter);
            simulated.Address = address;
            return Task.CompletedTask;
        }
    }
}
