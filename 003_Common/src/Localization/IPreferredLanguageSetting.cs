namespace Common.Localization
{
    using Common.Settings;

    /// <summary>
    /// Setting that holds the language code the user chose, or null to follow the operating system.
    /// </summary>
    public interface IPreferredLanguageSetting : IReadWriteSetting<string>
    {
    }
}
