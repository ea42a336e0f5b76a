namespace Common.Settings
{
    /// <summary>
    /// Product setting that gives the file name of the user settings.
    /// </summary>
    public interface IUserSettingsFileName : IProductSetting<string>
    {
    }
}
