using CameraCompanion.Cameras;
using CameraCompanion.Devices;

namespace CameraCompanion.Configuration.Operations
{
    /// <summary>
    /// The contract of a configuration step run on one camera.
    /// </summary>
    public interface ICameraOperation : IOperation<Camera>
    {
    }
}
