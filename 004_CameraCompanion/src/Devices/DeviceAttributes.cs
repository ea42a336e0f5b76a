/*
 * Holds a read-only snapshot of a device's serial number, chipset architecture and storage flags.
 * The storage flags are copied out of the capabilities object once, at construction, so later
 * changes to that object are not reflected here.
 */
using Axis.Core.Contracts;

namespace CameraCompanion.Devices
{
    public class DeviceAttributes
    {
        public DeviceAttributes(string serialNumber, Chipset.Architecture chipsetArchitecture, Cache.DeviceCapabilities deviceCapabilities)
        {
            Parameter.RequiresNotNull(serialNumber);
            Parameter.RequiresNotNull(deviceCapabilities);
            SerialNumber = serialNumber;
            ChipsetArchitecture = chipsetArchitecture;
            HasLocalStorageSupport = deviceCapabilities.HasLocalStorageSupport;
            HasNetworkStorageSupport = deviceCapabilities.HasNetworkStorageSupport;
            // Volume and disk capabilities are treated as mutually exclusive. Both flags come from
            // HasDiskCapabilities, so exactly one of the two is true.
            HasVolumeCapabilities = !deviceCapabilities.HasDiskCapabilities;
            HasDiskCapabilities = deviceCapabilities.HasDiskCapabilities;
        }

        public string SerialNumber { get; }
        public Chipset.Architecture ChipsetArchitecture { get; }
        public bool HasLocalStorageSupport { get; }
        public bool HasNetworkStorageSupport { get; }
        public bool HasVolumeCapabilities { get; }
        public bool HasDiskCapabilities { get; }
    }
}
