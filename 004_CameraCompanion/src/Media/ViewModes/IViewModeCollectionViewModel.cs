using System.Collections.Generic;
using System.Windows;

namespace CameraCompanion.Media.ViewModes
{
    /// <summary>
    /// Interaction model between the selection view and video view regarding the view mode.
    /// </summary>
    public interface IViewModeCollectionViewModel
    {
        /// <summary>
        /// True when the chosen view mode shows a single view.
        /// </summary>
        bool IsSelectedViewModeSingleView { get; }

        /// <summary>
        /// The view modes to choose from.
        /// </summary>
        IEnumerable<ViewMode> ViewModes { get; }

        /// <summary>
        /// The view mode shown; choosing one stores it for the area.
        /// </summary>
        ViewMode SelectedViewMode { get; set; }

        Visibility ViewModeListVisibility { get; }
        void Dispose();
    }
}
