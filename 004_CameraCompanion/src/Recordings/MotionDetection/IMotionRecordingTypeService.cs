/*
 * Asynchronously resolves a camera's video motion recording type, in a current and a plain
 * variant, each taking a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Recordings.ActionRules;

namespace CameraCompanion.Recordings.MotionDetection
{
    public interface IMotionRecordingTypeService
    {
        Task<RecordingType> GetCurrentVideoMotionRecordingTypeAsync(Camera camera, CancellationToken ct);
        Task<RecordingType> GetVideoMotionRecordingTypeAsync(Camera camera, CancellationToken ct);
    }
}
