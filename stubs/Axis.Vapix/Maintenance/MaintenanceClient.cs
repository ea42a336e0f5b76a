// Stand-in for the maker's Axis.Vapix device API: restarts, restores or factory-defaults the
// simulated device at the request's address; admin rights are needed.
namespace Axis.Vapix.Maintenance
{
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public class MaintenanceClient : IMaintenanceClient
    {
        public Task RestartAsync(VapixDevice device, CancellationToken ct)
        {
            SimulatedDevices.Authorize(device, UserGroup.Admin).Restart();
            return Task.CompletedTask;
        }

        public Task RestoreSettingsAsync(VapixDevice device, CancellationToken ct)
        {
            SimulatedDevices.Authorize(device, UserGroup.Admin).Restore();
            return Task.CompletedTask;
        }

        public Task SetFactoryDefaultSettingsAsync(VapixDevice device, CancellationToken ct)
        {
            SimulatedDevices.Authorize(device, UserGroup.Admin).FactoryDefault();
            return Task.CompletedTask;
        }
    }
}
