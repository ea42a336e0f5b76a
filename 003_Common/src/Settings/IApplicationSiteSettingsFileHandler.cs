namespace Common.Settings
{
    /// <summary>
    /// File operations on the application site settings file.
    /// </summary>
    public interface IApplicationSiteSettingsFileHandler : ISettingsFileHandler
    {
    }
}
