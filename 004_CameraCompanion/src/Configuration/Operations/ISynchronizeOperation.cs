using CameraCompanion.Cameras;
using CameraCompanion.Devices;

namespace CameraCompanion.Configuration.Operations
{
    /// <summary>
    /// The contract of a device step that waits until every listed device has reached it.
    /// </summary>
    public interface ISynchronizeOperation : IDeviceOperation
    {
    }
}
