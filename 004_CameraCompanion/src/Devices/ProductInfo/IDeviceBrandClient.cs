/*
 * Looks up brand information for a device, either from a bare address string or from a Device,
 * with cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.ProductInfo
{
    public interface IDeviceBrandClient
    {
        Task<DeviceBrandInfo> GetBrandInfoAsync(string address, CancellationToken ct);
        Task<DeviceBrandInfo> GetBrandInfoAsync(Device device, CancellationToken ct);
    }
}
