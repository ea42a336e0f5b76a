// Stand-in for the maker's Axis.Vapix notification service API: a simulated device keeps its
// registration in the AxisNS.Registered parameter; unregistering needs an admin account.
namespace Axis.Vapix.AxisNS
{
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public class AxisNSClient : IAxisNSClient
    {
        public Task UnregisterAsync(VapixDevice device, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            SimulatedDevices.Authorize(device, UserGroup.Admin).SetParameter("AxisNS.Registered", "no");
            return Task.CompletedTask;
        }
    }
}
