/*
 * Contract for awaiting a device of a given product type and reporting the resulting
 * ConnectionStatus, cancellable through the token.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.ProductInfo;

namespace CameraCompanion.Devices.DeviceConnection
{
    public interface IDeviceAvailabilityService
    {
        Task<ConnectionStatus> WaitForDeviceAsync(ProductType productType, Device device, CancellationToken ct);
    }
}
