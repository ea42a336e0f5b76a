/*
 * Warns for a camera when there are too many concurrent recordings, given the active counts for
 * the device and for the camera.
 */
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Recordings.Monitoring
{
    internal interface IConcurrentRecordingsWarner
    {
        Task WarnOnTooManyConcurrentRecordingsAsync(CameraId cameraId, uint activeRecordingsDevice, uint activeRecordingsCamera);
    }
}
