/*
 * Answers asynchronously, by serial number, whether a device is a Sultan device.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Devices
{
    public interface ISultanDeviceService
    {
        Task<bool> IsSultanDeviceAsync(string serialNumber);
    }
}
