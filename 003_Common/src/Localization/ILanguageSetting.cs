namespace Common.Localization
{
    /// <summary>
    /// Registered as a single instance, so every consumer shares the same current language.
    /// </summary>
    public interface ILanguageSetting
    {
        /// <summary>
        /// Gets or sets the current language code.
        /// </summary>
        string CurrentLanguage { get; set; }
    }
}
