// Stand-in for the maker's Axis.Vapix device-service (certificate) API: raw bytes of a certificate.
namespace Axis.Vapix.DeviceService
{
    public class BinaryData
    {
        public BinaryData(byte[] data)
        {
            DataField = data;
        }

        public byte[] DataField { get; }
    }
}
