/*
 * Restarts a device and, as a separate call, waits for it to come back. Both calls receive the
 * ProductType alongside the Device and a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.ProductInfo;

namespace CameraCompanion.Devices.Restart
{
    internal interface IDeviceRestarter
    {
        Task RestartAsync(ProductType productType, Device device, CancellationToken ct);
        Task WaitForDeviceRestartAsync(ProductType productType, Device device, CancellationToken ct);
    }
}
