// Stand-in for the maker's remote-access library (plain: there is no cloud relay here, so no remote device
// has a peer-to-peer connection).
namespace Axis.RemoteAccess.Connection
{
    using Axis.RemoteAccess.Device;

    public class PeerToPeerStatusService : IPeerToPeerStatusService
    {
        public bool IsUsingPeerToPeer(DeviceSerialNumber serialNumber) => false;
    }
}
