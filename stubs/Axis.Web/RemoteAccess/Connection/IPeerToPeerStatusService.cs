// Stand-in for the maker's remote-access library: whether a remote device is reached peer to peer or
// through the cloud's relay (TURN) server.
namespace Axis.RemoteAccess.Connection
{
    using Axis.RemoteAccess.Device;

    public interface IPeerToPeerStatusService
    {
        bool IsUsingPeerToPeer(DeviceSerialNumber serialNumber);
    }
}
