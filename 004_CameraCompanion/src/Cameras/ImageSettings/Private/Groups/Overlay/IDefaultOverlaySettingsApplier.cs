/*
 * Applies default overlay settings asynchronously, given the custom-date-format flag and the
 * background color settings.
 */
using System.Threading.Tasks;
using CameraCompanion.Cameras.ImageSettings.Private.SettingTypes;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Overlay
{
    internal interface IDefaultOverlaySettingsApplier
    {
        Task ApplyDefaultOverlaySettingsAsync(BoolImageSetting customDateFormatEnabled, EnumImageSetting backgroundColor);
    }
}
