/*
 * Declares a setter and a getter for the selected view mode.
 */
namespace CameraCompanion.Media.ViewModes
{
    public interface IViewModeSelectionService
    {
        void SetSelectedViewMode(ViewMode viewMode);

        ViewMode GetSelectedViewMode();
    }
}
