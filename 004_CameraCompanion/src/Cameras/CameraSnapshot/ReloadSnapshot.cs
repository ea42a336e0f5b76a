using CameraCompanion.Devices;
using Common.Mediating;

namespace CameraCompanion.Cameras.CameraSnapshot
{
    /// <summary>
    /// Asks the snapshot view models of the device's cameras to fetch a new image (after image settings changed).
    /// </summary>
    public class ReloadSnapshot : IMediatorData
    {
        public ReloadSnapshot(Device device)
        {
            Device = device;
        }

        public Device Device { get; }
    }
}
