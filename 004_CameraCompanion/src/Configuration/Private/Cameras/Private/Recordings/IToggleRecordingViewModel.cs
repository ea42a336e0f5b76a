/*
 * Exposes an async command that toggles recording, along with the active state, storage
 * availability and a configuration status notification for binding.
 */
using CameraCompanion.Cameras.Status;
using Axis.UI.Mvvm;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Recordings
{
    internal interface IToggleRecordingViewModel
    {
        IAsyncCommand ToggleRecordingCommand { get; }

        bool IsActive { get; }

        bool HasWorkingStorage { get; }

        CameraConfigurationStatusNotification ConfigurationStatusNotification { get; }
    }
}
