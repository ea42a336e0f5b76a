namespace Common.Settings
{
    /// <summary>
    /// Setting that holds the settings group (site) in use.
    /// </summary>
    public interface ICurrentSettingsGroupSetting : IReadWriteSetting<SettingsGroupSerializable>
    {
    }
}
