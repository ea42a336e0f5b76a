// Stand-in for the maker's Axis.Vapix recorder storage API: a storage device (a camera recording to the recorder).
namespace Axis.Vapix.Nvr.Storage
{
    public class NvrStorageDevice
    {
        public NvrStorageDevice(string macAddress, string address, string description)
        {
            MacAddress = macAddress;
            Address = address;
            Description = description;
        }

        public string MacAddress { get; }

        public string Address { get; set; }

        public string Description { get; set; }

        public string TunnelUserName { get; set; }

        public string TunnelPassword { get; set; }
    }
}
