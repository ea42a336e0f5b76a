using CameraCompanion.Cameras;
using CameraCompanion.Devices;

namespace CameraCompanion.Configuration.Operations
{
    /// <summary>
    /// The contract of a configuration step run on one device.
    /// </summary>
    public interface IDeviceOperation : IOperation<Device>
    {
    }
}
