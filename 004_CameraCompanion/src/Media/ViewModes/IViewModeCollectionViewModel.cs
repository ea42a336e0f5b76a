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

        Visibility ViewModeListVisibility { get; }
        void Dispose();
    }
}
