namespace Common.Localization
{
    using System.Collections.Generic;

    /// <summary>
    /// Interface for a service that handles localization based on software language.
    /// </summary>
    public interface ILanguageService
    {
        /// <summary>
        /// Gets the language that was selected for use at installation.
        /// </summary>
        /// <returns>The language used in our software.</returns>
        Language GetSelectedLanguage();

        /// <summary>
        /// Gets the language code that was selected for use at installation.
        /// </summary>
        /// <returns>The language code used in our software.</returns>
        string GetSelectedLanguageCode();

        /// <summary>
        /// Updates language software.
        /// </summary>
        /// <param name="language">Language to be used.</param>
        void UpdateLanguage(Language language);

        /// <summary>
        /// Gets installed languages.
        /// </summary>
        /// <returns>List of languages.</returns>
        IReadOnlyList<Language> GetInstalledLanguages();

        /// <summary>
        /// Gets the language that was selected for use at installation, in English.
        /// (Currently this is just a wrapper over GetSelectedLanguage, since we only have Swedish and English, which are the same in both in English.
        /// If we need to support other languages, this will call the language service with an English localization context instead).
        /// </summary>
        /// <returns>The language, in English, used in our software.</returns>
        string GetSelectedLanguageEnglish();
    }
}
