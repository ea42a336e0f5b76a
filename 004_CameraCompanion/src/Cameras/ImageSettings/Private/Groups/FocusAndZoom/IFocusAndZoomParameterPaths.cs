/*
 * Paths to the zoom and focus limits, a maximum and a minimum for each, all keyed by
 * ImageSourceIndex.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.FocusAndZoom
{
    internal interface IFocusAndZoomParameterPaths : IImageSettingsParameterPaths
    {
        string GetMaxZoomParameterPath(ImageSourceIndex imageIndex);
        string GetMinZoomParameterPath(ImageSourceIndex imageIndex);
        string GetMaxFocusParameterPath(ImageSourceIndex imageIndex);
        string GetMinFocusParameterPath(ImageSourceIndex imageIndex);
    }
}
