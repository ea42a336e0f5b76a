namespace Common.Settings
{
    /// <summary>
    /// Product setting that gives the version that settings files are written with.
    /// </summary>
    public interface ISettingsVersion : IProductSetting<int>
    {
    }
}
