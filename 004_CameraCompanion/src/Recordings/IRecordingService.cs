/*
 * Queries recordings asynchronously with cancellation: a device's active recordings, and the
 * oldest recording time on a disk, which may be null, either for a camera or for a device video
 * source by index.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Recordings;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;

namespace CameraCompanion.Recordings
{
    public interface IRecordingService
    {
        Task<IEnumerable<VapixRecording>> GetActiveRecordingsAsync(Device device, CancellationToken ct);

        Task<System.DateTime?> GetOldestRecordingAsync(Camera camera, string diskId, CancellationToken ct);

        Task<System.DateTime?> GetOldestRecordingAsync(Device device, uint videoSourceIndex, string diskId, CancellationToken ct);
    }
}
