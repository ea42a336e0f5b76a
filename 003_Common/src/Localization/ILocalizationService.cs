namespace Common.Localization
{
    /// <summary>    
    /// Interface for services used to access localization.
    /// </summary>
    public interface ILocalizationService
    {
        /// <summary>
        /// Gets the current language code of the entry assembly.
        /// </summary>
        /// <returns>Current language code.</returns>
        string GetCurrentLanguageCode();
    }
}
