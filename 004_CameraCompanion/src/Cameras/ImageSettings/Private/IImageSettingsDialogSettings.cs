using CameraCompanion.Common.UI.ConsistentDialogs;
using Common.Settings;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    /// <summary>
    /// Setting kept by <c>Settings.ImageSettingsDialogSettings</c>.
    /// </summary>
    internal interface IImageSettingsDialogSettings : IReadWriteSetting<WindowPropertiesSerializable>
    {
    }
}
