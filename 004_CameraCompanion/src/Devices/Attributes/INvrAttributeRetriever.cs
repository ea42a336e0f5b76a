/*
 * Retrieves a device's DeviceAttributes asynchronously and cancellably, with the same signature as
 * ICameraAttributeRetriever.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.ProductInfo;

namespace CameraCompanion.Devices.Attributes
{
    internal interface INvrAttributeRetriever
    {
        Task<DeviceAttributes> GetAsync(Device device, CancellationToken ct);
    }
}
