/*
 * Stores a selected view mode per camera and area identifier, and looks one up with the try
 * pattern, which reports whether a stored mode was found.
 */
using CameraCompanion.Cameras;

namespace CameraCompanion.Media.ViewModes.Private
{
    internal interface ISelectedViewModeSettingService
    {
        void StoreSelectedViewMode(CameraId cameraId, string areaIdentifier, ViewMode selectedViewMode);

        bool TryGetSelectedViewMode(CameraId cameraId, string identifier, out ViewMode viewMode);
    }
}
