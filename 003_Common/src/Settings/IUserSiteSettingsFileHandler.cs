namespace Common.Settings
{
    /// <summary>
    /// File operations on the user site settings file.
    /// </summary>
    public interface IUserSiteSettingsFileHandler : ISettingsFileHandler
    {
    }
}
