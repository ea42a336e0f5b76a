/*
 * Declares publishing of a virtual input port's state for a device serial.
 */
using CameraCompanion.Devices.IOPorts;

namespace CameraCompanion.Metadata.VirtualInputStateNotification
{
    internal interface IVirtualInputStatePublisher
    {
        void Publish(string serialNumber, uint port, PortState state);
    }
}
