// Stand-in for the maker's Axis.Vapix network-settings API: turns IPv6 on or off on one interface.
namespace Axis.Vapix.NetworkSettings.Parameters
{
    public class SetIPv6AddressConfigurationParameters
    {
        public SetIPv6AddressConfigurationParameters(string deviceName, bool enabled)
        {
            DeviceName = deviceName;
            Enabled = enabled;
        }

        public string DeviceName { get; }

        public bool Enabled { get; }
    }
}
