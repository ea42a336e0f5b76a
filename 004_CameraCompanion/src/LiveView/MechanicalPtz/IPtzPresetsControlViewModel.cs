/*
 * Declares the view-model contract for a PTZ preset list: support flag, list visibility, presets,
 * current selection and a select command.
 */
using CameraCompanion.Cameras;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace CameraCompanion.LiveView.MechanicalPtz
{
    internal interface IPtzPresetsControlViewModel
    {
        bool HasPtzSupport { get; }
        Visibility PresetListVisibility { get; }
        /// <summary>
        /// ObservableCollection raises change notifications, so bound lists follow additions and
        /// removals.
        /// </summary>
        ObservableCollection<PtzPresetViewModel> Presets { get; }
        PtzPresetViewModel SelectedPreset { get; set; }
        ICommand SelectPresetCommand { get; }

        void UpdatePtzCapabilities(Camera camera);
    }
}
