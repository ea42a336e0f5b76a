/*
 * Fetches a snapshot stream for one video source of a device. It takes connection info,
 * credentials, the source index and the device's source count.
 */
using System.IO;
using System.Net;
using System.Threading.Tasks;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Cameras.AddCameras
{
    public interface IFetchCameraItemSnapshotService
    {
        Task<Stream> TryGetSnapshotAsync(
            ConnectionInfo connectionInfo,
            NetworkCredential credentials,
            uint videoSourceIndex,
            int videoSourceCount);
    }
}
