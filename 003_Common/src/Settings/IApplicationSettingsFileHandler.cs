namespace Common.Settings
{
    /// <summary>
    /// File operations on the application settings file.
    /// </summary>
    public interface IApplicationSettingsFileHandler : ISettingsFileHandler
    {
    }
}
