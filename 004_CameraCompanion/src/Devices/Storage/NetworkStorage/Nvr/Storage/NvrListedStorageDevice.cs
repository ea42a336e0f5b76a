/*
 * Holds a device entry listed on a recorder, read-only. The MAC address must be non-blank, the
 * address only non-null, and the description is unchecked and may be null.
 */
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage
{
    public class NvrListedStorageDevice
    {
        public NvrListedStorageDevice(string macAddress, string address, string description)
        {
            Parameter.RequiresNotNullOrWhiteSpace(macAddress);
            Parameter.RequiresNotNull(address);

            MacAddress = macAddress;
            Address = address;
            Description = description;
        }

        public string MacAddress { get; }

        public string Address { get; }

        public string Description { get; }
    }
}
