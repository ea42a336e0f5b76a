using Common.Settings;

namespace CameraCompanion.Sites.Private
{
    /// <summary>
    /// The stored list of sites, each kept as a settings group.
    /// </summary>
    internal interface ISettingsGroupListSetting : IReadWriteSetting<SerializableList<SettingsGroupSerializable>>
    {
    }
}
