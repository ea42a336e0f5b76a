/*
 * Immutable result of one focus and zoom parse. Zoom and focus are integer settings that carry
 * their limits, and autofocus is a boolean setting.
 */
using CameraCompanion.Cameras.ImageSettings.Private.SettingTypes;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.FocusAndZoom
{
    internal class FocusAndZoomSettings
    {
        public FocusAndZoomSettings(IntegerImageSetting zoom, IntegerImageSetting focus, BoolImageSetting autofocus)
        {
            Zoom = zoom;
            Focus = focus;
            Autofocus = autofocus;
        }

        public IntegerImageSetting Zoom { get; }
        public IntegerImageSetting Focus { get; }
        public BoolImageSetting Autofocus { get; }
    }
}
