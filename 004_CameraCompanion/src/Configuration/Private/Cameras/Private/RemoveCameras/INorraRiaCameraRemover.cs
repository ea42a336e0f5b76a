using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Applications.NorraRiaAgent.Configuration;
using CameraCompanion.NorraRia.Devices;
using System.Threading.Tasks;
using System.Threading;

namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    /// <summary>
    /// The members of NorraRiaCameraRemover that its callers use.
    /// </summary>
    internal interface INorraRiaCameraRemover
    {
        Task<bool> RemoveAsync(Camera cameraToRemove, CancellationToken ct);
    }
}
