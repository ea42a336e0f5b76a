/*
 * Carries one virtual port state change for a device identified by serial number. It can be built
 * directly or copied from a VirtualInputNotification, and both paths pass through the same checks
 * on serial and port.
 */
using Axis.Core.Contracts;
using CameraCompanion.Devices.IOPorts;
using CameraCompanion.Metadata.VirtualInputStateNotification;

namespace CameraCompanion.Devices.ActionRules.CustomAction
{
    public class CustomActionNotification
    {
        public CustomActionNotification(string serialNumber, uint virtualPort, PortState portState)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            // Port 0, the default of uint, is rejected, so every notification names a nonzero
            // virtual port.
            Parameter.Requires(virtualPort != default);

            SerialNumber = serialNumber;
            VirtualPort = virtualPort;
            PortState = portState;
        }

        /// <summary>
        /// Delegates to the main constructor, so a notification whose serial is blank or whose port
        /// is 0 throws the same way.
        /// </summary>
        public CustomActionNotification(VirtualInputNotification virtualInputNotification) : this(virtualInputNotification.SerialNumber, virtualInputNotification.VirtualPort, virtualInputNotification.PortState) { }

        public string SerialNumber { get; }

        public uint VirtualPort { get; }

        public PortState PortState { get; }
    }
}
