using Axis.Core.Contracts;
using Axis.Vapix.VideoOutput;
using CameraCompanion.Cameras;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;

namespace CameraCompanion.Devices.VideoOutput
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.VideoOutput.Private.VideoOutputService"/> that its callers use.
    /// </summary>
    public interface IVideoOutputService
    {
        Task<IReadOnlyList<VideoSource>> GetVideoSourcesAsync(Device device, CancellationToken ct);

        Task SetVideoSourceAsync(Device device, VideoSource source, CancellationToken ct);
    }
}
