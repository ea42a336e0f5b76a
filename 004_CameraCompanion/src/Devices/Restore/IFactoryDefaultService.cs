/*
 * Offers two reset operations on a device, restore and factory default, each given the device's
 * ProductType and a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.ProductInfo;

namespace CameraCompanion.Devices.Restore
{
    public interface IFactoryDefaultService
    {
        Task RestoreDeviceAsync(Device device, ProductType productType, CancellationToken ct);

        Task FactoryDefaultAsync(Device device, ProductType productType, CancellationToken ct);
    }
}
