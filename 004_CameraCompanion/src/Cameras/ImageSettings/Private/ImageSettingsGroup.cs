/*
 * Names the six image settings groups; Appearance is the enum's default value.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private
{
    internal enum ImageSettingsGroup
    {
        Appearance,
        Exposure,
        Overlay,
        DayAndNight,
        PrivacyMask,
        FocusZoom
    }
}
