/*
 * Contract for applying a CameraRecordConfiguration to the camera named by a CameraId, awaited as
 * a Task with no result.
 */
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.ActionRules;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Recordings
{
    internal interface IRecordingSettingsService
    {
        Task SetRecordConfigurationAsync(CameraRecordConfiguration configuration, CameraId cameraId);
    }
}
