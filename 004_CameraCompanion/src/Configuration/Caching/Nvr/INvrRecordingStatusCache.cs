/*
 * Declares a try-style lookup of one camera's recording status, keyed by both NVR serial and
 * camera id.
 */
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Cache;

namespace CameraCompanion.Configuration.Caching.Nvr
{
    public interface INvrRecordingStatusCache
    {
        Task<CameraRecordingStatus> TryGetAsync(string nvrSerial, CameraId cameraId);
    }
}
