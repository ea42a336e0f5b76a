/*
 * Loads the video settings dialog parameters for a camera, and applies a dialog view model's
 * changes to that camera.
 */
using CameraCompanion.Cameras;
using CameraCompanion.Media.StreamProfiles;
using Common.Settings;
using System.Threading.Tasks;

namespace CameraCompanion.Recordings.Profiles.Settings
{
    internal interface IVideoSettingsDialogService
    {
        Task<VideoSettingsDialogParameters> GetVideoSettingsDialogParametersAsync(Camera camera);

        Task ApplyDialogChangesAsync(Camera camera, IVideoSettingsDialogViewModel viewModel);
    }
}
