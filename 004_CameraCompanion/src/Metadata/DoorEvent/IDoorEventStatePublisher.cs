/*
 * Declares publishing of a port's state for a device identified by serial number.
 */
using CameraCompanion.Devices.IOPorts;

namespace CameraCompanion.Metadata.DoorEvent
{
    public interface IDoorEventStatePublisher
    {
        void Publish(string serialNumber, uint port, PortState state);
    }
}
