/*
 * Pairs a device with the recorder port it is attached to, storing both unchecked.
 */
#nullable enable
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers
{
    public class DirectlyConnectedDevice
    {
        public DirectlyConnectedDevice(Device device, uint port)
        {
            Device = device;
            Port = port;
        }

        public Device Device { get; }
        public uint Port { get; }
    }
}
