using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.RemoteAccess;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.RemoteAccess.Private
{
    /// <summary>
    /// A camera counts as UPnP connected when it is reached neither through remote access nor at an
    /// address of a local network (private, loopback or link-local), that is through a port the
    /// router opened for it.
    /// </summary>
    internal class UpnpService : IUpnpService
    {
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly IRemoteAccessInformationService remoteAccessInformationService;

        public UpnpService(IDeviceConnectionInfoCache deviceConnectionInfoCache, IRemoteAccessInformationService remoteAccessInformationService)
        {
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.remoteAccessInformationService = remoteAccessInformationService;
        }

        public async Task<bool> IsCameraUpnpConnectedAsync(Camera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);
            ct.ThrowIfCancellationRequested();

            var connectionInfo = await deviceConnectionInfoCache.GetAsync(camera.Device);
            if (connectionInfo?.Address == null)
            {
                throw new RemoteAccessException("The connection of " + camera.Device + " is not known.");
            }

            if (await remoteAccessInformationService.IsRemoteAsync(camera))
            {
                return false;
            }

            // A host name (not an address) is looked up on the local network's name service.
            return IPAddress.TryParse(connectionInfo.Address, out var address) && !IsLocal(address);
        }

        private static bool IsLocal(IPAddress address)
        {
            if (IPAddress.IsLoopback(address))
            {
                return true;
            }

            if (address.AddressFamily == AddressFamily.InterNetworkV6)
            {
                return address.IsIPv6LinkLocal || address.IsIPv6SiteLocal || (address.GetAddressBytes()[0] & 0xFE) == 0xFC;
            }

            var bytes = address.GetAddressBytes();
            return bytes[0] == 10 ||
                   (bytes[0] == 172 && bytes[1] >= 16 && bytes[1] <= 31) ||
                   (bytes[0] == 192 && bytes[1] == 168) ||
                   (bytes[0] == 169 && bytes[1] == 254);
        }
    }
}
