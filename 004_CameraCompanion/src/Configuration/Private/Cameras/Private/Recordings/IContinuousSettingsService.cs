/*
 * Updates a camera's continuous recording configuration from a profile dialog view model,
 * asynchronously and without a cancellation token.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Recordings
{
    internal interface IContinuousSettingsService
    {
        Task UpdateContinuousRecordConfigurationAsync(CameraCompanion.Cameras.Camera camera, CameraCompanion.Recordings.Profiles.IProfileDialogViewModel profileDialogViewModel);
    }
}
