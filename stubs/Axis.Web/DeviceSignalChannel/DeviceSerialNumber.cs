// Stand-in for the maker's Axis.Web device-signal library: a device serial number as the cloud
// services take it.
namespace Axis.Web.DeviceSignalChannel
{
    public class DeviceSerialNumber
    {
        public DeviceSerialNumber(string serialNumber)
        {
            SerialNumber = serialNumber;
        }

        public string SerialNumber { get; }

        public override string ToString() => SerialNumber;
    }
}
