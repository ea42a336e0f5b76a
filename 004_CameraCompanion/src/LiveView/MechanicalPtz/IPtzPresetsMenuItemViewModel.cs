using System.Collections.Generic;
using System.Windows;
using CameraCompanion.Cameras;

namespace CameraCompanion.LiveView.MechanicalPtz
{
    /// <summary>
    /// Collection for PTZ presets view model
    /// </summary>
    internal interface IPtzPresetsMenuItemViewModel
    {
        /// <summary>
        /// When false, the preset list has nothing to show.
        /// </summary>
        bool HasPtzSupport { get;}

        /// <summary>
        /// Derived from the PTZ support and presets, so bind to it rather than computing visibility
        /// in the view.
        /// </summary>
        Visibility PresetListVisibility { get; }

        /// <summary>
        /// Gets the presets of a PTZ camera
        /// </summary>
        IEnumerable<PtzPresetViewModel> Presets { get; }

        /// <summary>
        /// Updates the PTZ options of the PTZ presets view model
        /// </summary>
        /// <param name="camera">The PTZ camera being updated</param>
        void UpdatePtzCapabilities(Camera camera);
    }
}
