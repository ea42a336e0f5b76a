using Common.Settings;

namespace CameraCompanion.Sites.Private
{
    /// <summary>
    /// The stored current site, kept as a settings group.
    /// </summary>
    internal interface ICurrentSettingsGroupSetting : IReadWriteSetting<SettingsGroupSerializable>
    {
    }
}
