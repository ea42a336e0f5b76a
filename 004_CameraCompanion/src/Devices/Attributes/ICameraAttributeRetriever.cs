/*
 * Retrieves a device's DeviceAttributes asynchronously and cancellably; INvrAttributeRetriever has
 * the same shape.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.ProductInfo;

namespace CameraCompanion.Devices.Attributes
{
    internal interface ICameraAttributeRetriever
    {
        Task<DeviceAttributes> GetAsync(Device device, CancellationToken ct);
    }
}
