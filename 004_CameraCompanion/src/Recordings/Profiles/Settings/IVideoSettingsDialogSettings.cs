using CameraCompanion.Common.UI.ConsistentDialogs;
using Common.Settings;

namespace CameraCompanion.Recordings.Profiles.Settings
{
    /// <summary>
    /// Setting kept by <c>Settings.VideoSettingsDialogSettings</c>.
    /// </summary>
    internal interface IVideoSettingsDialogSettings : IReadWriteSetting<WindowPropertiesSerializable>
    {
    }
}
