namespace Common.Settings
{
    /// <summary>
    /// Product setting that gives the file name of the user site settings.
    /// </summary>
    public interface IUserSiteSettingsFileName : IProductSetting<string>
    {
    }
}
