// Stand-in for the maker's Axis.Vapix.Vmd API: reads and writes a device's motion detection lite configuration.
namespace Axis.Vapix.Vmd
{
    using System.Threading;
    using System.Threading.Tasks;

    public interface IVmdLiteClient
    {
        Task<VmdLiteConfiguration> GetConfigurationAsync(VapixDevice device, CancellationToken ct);

        Task SetConfigurationAsync(VapixDevice device, VmdLiteConfiguration configuration, CancellationToken ct);
    }
}
