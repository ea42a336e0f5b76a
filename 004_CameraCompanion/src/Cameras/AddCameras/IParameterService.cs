/*
 * Reads the information needed to add a camera from its address, using the given security mode and
 * credentials. The token lets the caller cancel.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.SecurityMode;

namespace CameraCompanion.Cameras.AddCameras
{
    internal interface IParameterService
    {
        Task<AddCameraInfo> GetCameraInfoAsync(
            string address,
            SecurityModeInfo securityModeInfo,
            NetworkCredential credentials,
            CancellationToken ct);
    }
}
