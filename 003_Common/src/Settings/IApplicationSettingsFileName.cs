namespace Common.Settings
{
    /// <summary>
    /// Product setting that gives the file name of the application settings.
    /// </summary>
    public interface IApplicationSettingsFileName : IProductSetting<string>
    {
    }
}
