/*
 * Asynchronously fetches the DeviceAttributes for a Device, with no cancellation token.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Private
{
    internal interface IDeviceAttributesRetriever
    {
        Task<DeviceAttributes> GetAsync(Device device);
    }
}
