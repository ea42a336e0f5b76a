using Axis.Core.Contracts;
using CameraCompanion.Devices.IOPorts;

namespace CameraCompanion.Metadata.DoorEvent
{
    /// <summary>
    /// A door station's relay (door lock) port changed state.
    /// </summary>
    public class DoorEventNotification
    {
        public DoorEventNotification(string serialNumber, uint port, PortState state)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);

            SerialNumber = serialNumber;
            Port = port;
            State = state;
        }

        public string SerialNumber { get; }

        public uint Port { get; }

        public PortState State { get; }
    }
}
