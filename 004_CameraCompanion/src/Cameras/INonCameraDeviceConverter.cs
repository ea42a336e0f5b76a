using Axis.Core.Contracts;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices;
using CameraCompanion.NonCameraDevices;
using System.Threading.Tasks;

namespace CameraCompanion.Cameras
{
    /// <summary>
    /// The members of <see cref="NonCameraDeviceConverter"/> that its callers use.
    /// </summary>
    public interface INonCameraDeviceConverter
    {
        Task<NonCameraDevice> ConvertToNonCameraDeviceAsync(Device nvrDevice, string name);
    }
}
