using System.Collections.Generic;
using System.Linq;
using AxisVideoTransformLib;

namespace CameraCompanion.Media.ViewModes.Private
{
    /// <summary>
    /// The view mode of one dewarping transform: selecting a mode makes the transform render its view.
    /// </summary>
    internal class ViewModeSelectionService : IViewModeSelectionService
    {
        private static readonly IReadOnlyDictionary<ViewMode, ViewType> ViewTypes = new Dictionary<ViewMode, ViewType>
        {
            [ViewMode.Single] = ViewType.device,
            [ViewMode.SingleOverview] = ViewType.singleOverview,
            [ViewMode.Panorama] = ViewType.panorama,
            [ViewMode.DoublePanorama] = ViewType.doublePanorama,
            [ViewMode.Quad] = ViewType.quad,
        };

        private readonly IDewarpingTransform dewarpingTransform;

        public ViewModeSelectionService(IDewarpingTransform dewarpingTransform)
        {
            this.dewarpingTransform = dewarpingTransform;
        }

        public void SetSelectedViewMode(ViewMode viewMode)
        {
            this.dewarpingTransform.ViewType = (int)ViewTypes[viewMode];
        }

        /// <summary>
        /// A view the view modes do not name reads as Single.
        /// </summary>
        public ViewMode GetSelectedViewMode()
        {
            return ViewTypes.FirstOrDefault(pair => (int)pair.Value == this.dewarpingTransform.ViewType).Key;
        }
    }
}
