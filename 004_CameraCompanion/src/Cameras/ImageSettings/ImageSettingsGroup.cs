/*
 * Lists the four groups that image settings are sorted into.
 */
using System.Reactive.Subjects;

namespace CameraCompanion.Cameras.ImageSettings
{
    internal enum ImageSettingsGroup
    {
        Appearance,
        Exposure,
        Overlay,
        FocusAndZoom
    }
}
