// Stand-in for the maker's Axis.Vapix network-settings API: one network interface (bridge, switch port ...).
namespace Axis.Vapix.NetworkSettings.Responses
{
    public abstract class NetworkDeviceDto
    {
        protected NetworkDeviceDto(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
