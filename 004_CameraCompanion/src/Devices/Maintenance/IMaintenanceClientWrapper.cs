using Axis.Core.Contracts;
using Axis.Vapix.Maintenance;
using CameraCompanion.Cameras;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Maintenance
{
    /// <summary>
    /// The members of <see cref="MaintenanceClientWrapper"/> that its callers use.
    /// </summary>
    public interface IMaintenanceClientWrapper
    {
        Task SetFactoryDefaultSettingsAsync(Device device, System.Threading.CancellationToken ct);

        Task RestartAsync(Device device, System.Threading.CancellationToken ct);

        Task RestoreSettingsAsync(Device device, System.Threading.CancellationToken ct);
    }
}
