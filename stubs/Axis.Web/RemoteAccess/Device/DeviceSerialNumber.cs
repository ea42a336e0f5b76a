// Stand-in for the maker's remote-access library: a device's serial number as its connections name it.
namespace Axis.RemoteAccess.Device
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
