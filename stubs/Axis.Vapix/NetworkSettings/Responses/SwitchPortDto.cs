// Stand-in for the maker's Axis.Vapix network-settings API: a switch port and the MAC addresses seen on it.
namespace Axis.Vapix.NetworkSettings.Responses
{
    using System.Collections.Generic;

    public class SwitchPortDto
    {
        public SwitchPortDto(int portNumber, IEnumerable<string> remoteAddresses)
        {
            PortNumber = portNumber;
            RemoteAddresses = new List<string>(remoteAddresses);
        }

        public int PortNumber { get; }

        public IReadOnlyList<string> RemoteAddresses { get; }
    }
}
