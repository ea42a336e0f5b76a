/*
 * Overlay parameter paths. Showing text, date and time, the overlay text and the background color
 * are keyed by image index, while the custom-date-format flag, date format and time format take no
 * index.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Overlay
{
    internal interface IOverlayParameterPaths : IImageSettingsParameterPaths
    {
        string GetShowTextParameterPath(ImageIndex imageIndex);
        string GetOverlayTextParameterPath(ImageIndex imageIndex);
        string GetShowDateParameterPath(ImageIndex imageIndex);
        string GetCustomDateFormatEnabledParameterPath();
        string GetDateFormatParameterPath();
        string GetShowTimeParameterPath(ImageIndex imageIndex);
        string GetTimeFormatParameterPath();
        string GetBackgroundColorParameterPath(ImageIndex imageIndex);
    }
}
