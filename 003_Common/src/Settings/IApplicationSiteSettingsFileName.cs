namespace Common.Settings
{
    /// <summary>
    /// Product setting that gives the file name of the application site settings.
    /// </summary>
    public interface IApplicationSiteSettingsFileName : IProductSetting<string>
    {
    }
}
