/*
 * Immutable virtual input port state for one device. On construction it checks for a non-blank
 * serial number and a port other than 0, matching the checks in VirtualInputMediator.Publish.
 */
using Axis.Core.Contracts;
using CameraCompanion.Devices.IOPorts;

namespace CameraCompanion.Metadata.VirtualInputStateNotification
{
    public class VirtualInputNotification
    {
        public VirtualInputNotification(string serialNumber, uint virtualPort, PortState state)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            Parameter.Requires(virtualPort != 0);

            SerialNumber = serialNumber;
            VirtualPort = virtualPort;
            PortState = state;
        }

        public string SerialNumber { get; }
        public uint VirtualPort { get; }
        public PortState PortState { get; }
    }
}
