/*
 * View-model contract for a camera's recording settings, with WPF-bindable enabled, active and
 * visibility state, the names of enabled action rules, and async commands to toggle recording and
 * open a profile dialog.
 */
using System.Collections.Generic;
using System.Windows;
using Axis.UI.Mvvm;
using CameraCompanion.Configuration.ConfigurationTasks;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Recordings
{
    internal interface IRecordingSettingsViewModel : IViewModelBase
    {
        bool IsEnabled { get; }

        bool IsActive { get; }

        IAsyncCommand ToggleRecordingCommand { get; }

        IAsyncCommand OpenProfileDialogCommand { get; }

        Visibility RecordingSettingsVisibility { get; }

        IEnumerable<string> EnabledActionRuleNames { get; }

        /// <summary>
        /// Every property here is get-only, so within this interface this is the only way to push a
        /// new camera configuration into the view model.
        /// </summary>
        void Update(CameraConfiguration cameraConfiguration);
    }
}
