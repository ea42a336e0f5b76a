/*
 * Immutable description of an NVR reached over the internet, identified by serial number, address
 * and port. Both constructors end in the validating one, so serial and address must be non-blank
 * even when the values come from a deserialized record.
 */
using Axis.Core.Contracts;
using Axis.Core.Contracts.Private;

namespace CameraCompanion.Sites.InternetSites.Models
{
    public class InternetNvr
    {
        public InternetNvr(InternetNvrSerializable serializable)
            : this(serializable.SerialNumber, serializable.Address, serializable.Port)
        {
        }

        public InternetNvr(string serialNumber, string address, uint port)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber, nameof(serialNumber));
            Parameter.RequiresNotNullOrWhiteSpace(address, nameof(address));

            SerialNumber = serialNumber;
            Address = address;
            Port = port;
        }

        public string SerialNumber { get; }

        public string Address { get; }

        public uint Port { get; }
    }
}
