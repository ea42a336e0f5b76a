/*
 * Contract for fetching AddCameraInfo for a camera address, given its security mode, network
 * credentials and a cancellation token.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.SecurityMode;

namespace CameraCompanion.Cameras.AddCameras.Private
{
    internal interface IParameterService
    {
        Task<AddCameraInfo> GetCameraInfoAsync(string address, SecurityModeInfo securityModeInfo,
            NetworkCredential credentials, CancellationToken ct);
    }
}
