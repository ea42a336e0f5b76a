// Stand-in for the maker's Axis.Vapix.Vmd API: reads and writes a device's VMD 4 configuration.
namespace Axis.Vapix.Vmd
{
    using System.Threading;
    using System.Threading.Tasks;

    public interface IVmd4Client
    {
        Task<Vmd4Configuration> GetConfigurationAsync(VapixDevice device, CancellationToken ct);

        Task<string> GetPlainConfigurationAsync(VapixDevice device, CancellationToken ct);

        Task SetConfigurationAsync(VapixDevice device, Vmd4Configuration configuration, CancellationToken ct);

        Task SetPlainConfigurationAsync(VapixDevice device, string configuration, CancellationToken ct);
    }
}
