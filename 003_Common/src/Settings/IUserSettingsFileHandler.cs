namespace Common.Settings
{
    /// <summary>
    /// File operations on the user settings file.
    /// </summary>
    public interface IUserSettingsFileHandler : ISettingsFileHandler
    {
    }
}
