// Stand-in for the maker's Axis.Vapix device API: the add-on client of a recorder.
namespace Axis.Vapix.Addon
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IAddonClient
    {
        Task<IEnumerable<Addon>> ListInstalledAddonsAsync(VapixDevice device, CancellationToken ct);

        Task InstallAsync(VapixDevice device, string filePath, CancellationToken ct);

        Task InstallAndStartRemoteAsync(VapixDevice device, string filePath, CancellationToken ct);

        Task UninstallAsync(VapixDevice device, string id, CancellationToken ct, int retries = 3);

        Task StartAsync(VapixDevice device, string id, CancellationToken ct, int retries = 3);

        Task StopAsync(VapixDevice device, string id, CancellationToken ct, int retries = 3);
    }
}
