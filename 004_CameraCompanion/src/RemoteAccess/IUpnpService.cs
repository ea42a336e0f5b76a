using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.RemoteAccess
{
    /// <summary>
    /// Tells whether a camera is reached through a port mapping of the router (UPnP NAT traversal)
    /// instead of on the local network.
    /// </summary>
    internal interface IUpnpService
    {
        /// <summary>
        /// Throws Axis.RemoteAccess.RemoteAccessException when the camera's connection is not known.
        /// </summary>
        Task<bool> IsCameraUpnpConnectedAsync(Camera camera, CancellationToken ct);
    }
}
