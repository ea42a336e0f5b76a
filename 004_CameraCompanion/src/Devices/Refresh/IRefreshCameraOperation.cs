using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Caching;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Refresh
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Refresh.Private.RefreshCameraOperation"/> that its callers use.
    /// </summary>
    public interface IRefreshCameraOperation : CameraCompanion.Configuration.Operations.ICameraOperation
    {
        string Description { get; }

        Task RunAsync(Camera camera);
    }
}
