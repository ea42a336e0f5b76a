/*
 * Removes a camera with given options, checks Nas credentials against a network share path, and
 * fetches default credentials for a host, all asynchronously and cancellably.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas;

namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    internal interface IRemoveCameraService
    {
        Task<bool> RemoveCameraAsync(CameraCompanion.Cameras.Camera camera, RemoveCameraOptions removeCameraOptions, CancellationToken ct);
        
        Task<NasCommunicationResult> ValidateNasCredentialsAsync(NetworkCredential credentials, string networkSharePath, CancellationToken ct);
        
        Task<NetworkCredential> GetDefaultCredentialsAsync(string host, CancellationToken ct);
    }
}
