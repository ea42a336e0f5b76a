// Stand-in for the maker's Axis.Vapix recorder info API.
namespace Axis.Vapix.Nvr.Info
{
    using System.Threading;
    using System.Threading.Tasks;

    public interface IInfoClient
    {
        Task<NvrCapabilities> GetCapabilitiesAsync(VapixDevice device, CancellationToken ct);

        Task<string> GetHardwareIdAsync(VapixDevice device, CancellationToken ct);

        Task<string> GetFirmwareVersionAsync(VapixDevice device, CancellationToken ct);

        Task<string> GetSerialAsync(VapixDevice device, CancellationToken ct);
    }
}
