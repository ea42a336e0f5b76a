/*
 * Resolves a device's ProductType by serial number asynchronously.
 */
using System.Threading.Tasks;
using CameraCompanion.Devices.ProductInfo;

namespace CameraCompanion.Devices
{
    public interface IProductTypeService
    {
        Task<ProductType> GetAsync(string serialNumber);
    }
}
