/*
 * Returns a device's DeviceAttributes for a given product type asynchronously.
 */
using System.Threading.Tasks;
using CameraCompanion.Devices.ProductInfo;

namespace CameraCompanion.Devices
{
    public interface IDeviceAttributesStore
    {
        Task<DeviceAttributes> GetDeviceAttributesAsync(Device device, ProductType productType);
    }
}
