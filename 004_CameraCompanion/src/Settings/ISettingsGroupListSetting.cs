using Common.Settings;

namespace CameraCompanion.Settings
{
    /// <summary>
    /// Setting kept by <c>Settings.SiteList</c>.
    /// </summary>
    internal interface ISettingsGroupListSetting : IReadWriteSetting<SerializableList<SettingsGroupSerializable>>
    {
    }
}
