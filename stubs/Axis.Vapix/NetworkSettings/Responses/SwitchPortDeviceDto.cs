// Stand-in for the maker's Axis.Vapix network-settings API: a switch port interface of a recorder.
namespace Axis.Vapix.NetworkSettings.Responses
{
    public class SwitchPortDeviceDto : NetworkDeviceDto
    {
        public SwitchPortDeviceDto(string name, SwitchPortDto switchPort) : base(name)
        {
            SwitchPort = switchPort;
        }

        public SwitchPortDto SwitchPort { get; }
    }
}
