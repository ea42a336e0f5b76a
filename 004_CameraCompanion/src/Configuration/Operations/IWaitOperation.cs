using CameraCompanion.Cameras;
using CameraCompanion.Devices;

namespace CameraCompanion.Configuration.Operations
{
    /// <summary>
    /// The contract of a step that waits for other work, for a camera or a device.
    /// </summary>
    public interface IWaitOperation : ICameraOperation, IDeviceOperation
    {
    }
}
