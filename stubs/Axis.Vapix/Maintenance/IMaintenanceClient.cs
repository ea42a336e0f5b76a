// Stand-in for the maker's Axis.Vapix device API: restart, restore and factory default of a device.
namespace Axis.Vapix.Maintenance
{
    using System.Threading;
    using System.Threading.Tasks;

    public interface IMaintenanceClient
    {
        Task RestartAsync(VapixDevice device, CancellationToken ct);

        Task RestoreSettingsAsync(VapixDevice device, CancellationToken ct);

        Task SetFactoryDefaultSettingsAsync(VapixDevice device, CancellationToken ct);
    }
}
