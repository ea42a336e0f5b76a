using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    /// <summary>
    /// Reads the IPv4 settings of a recorder device.
    /// </summary>
    internal interface INvrIpv4Client
    {
        /// <summary>
        /// Try to get the IPv4 configuration of a device.
        /// </summary>
        Task<NvrIpv4Configuration> TryGetIpv4ConfigurationAsync(Device device, CancellationToken ct);
    }
}
