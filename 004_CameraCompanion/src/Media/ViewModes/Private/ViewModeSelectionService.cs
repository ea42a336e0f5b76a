using AxisVideoTransformLib;

namespace CameraCompanion.Media.ViewModes.Private
{
    /// <summary>
    /// The view mode chosen for one dewarping transform.
    /// </summary>
    internal class ViewModeSelectionService : IViewModeSelectionService
    {
        private ViewMode selectedViewMode = ViewMode.Single;

        public ViewModeSelectionService(IDewarpingTransform dewarpingTransform)
        {
        }

        public void SetSelectedViewMode(ViewMode viewMode)
        {
            this.selectedViewMode = viewMode;
        }

        public ViewMode GetSelectedViewMode()
        {
            return this.selectedViewMode;
        }
    }
}
