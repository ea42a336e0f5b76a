/*
 * Updates a camera's motion recording configuration from a profile dialog view model,
 * asynchronously and without cancellation.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Recordings
{
    internal interface IMotionSettingsService
    {
        Task UpdateMotionRecordConfigurationAsync(CameraCompanion.Cameras.Camera camera, CameraCompanion.Recordings.Profiles.IProfileDialogViewModel profileDialogViewModel);
    }
}
