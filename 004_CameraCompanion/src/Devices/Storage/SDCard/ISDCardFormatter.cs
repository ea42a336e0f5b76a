using Axis.Vapix.Disks;
using CameraCompanion.Cameras;
using System.Threading.Tasks;
using System.Threading;

namespace CameraCompanion.Devices.Storage.SDCard
{
    /// <summary>
    /// The members of SDCardFormatter that its callers use.
    /// </summary>
    internal interface ISDCardFormatter
    {
        Task FormatSDCardAsync(CameraId cameraId, CancellationToken ct);
    }
}
