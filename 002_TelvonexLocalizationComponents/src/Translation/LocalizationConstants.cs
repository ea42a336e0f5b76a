namespace Telvonex.Localization.Components.Translation
{
    /// <summary>
    /// The constants used when translating.
    /// </summary>
    public static class LocalizationConstants
    {
        /// <summary>
        /// The default language code when translating. 
        /// Also known as the base language code, which values fall back to when translations are not found.
        /// </summary>
        public const string DefaultLanguageCode = "en";

        /// <summary>
        /// The name of the folder containing common resources.
        /// </summary>
        public const string CommonResourcesFolderName = "_common_resources";

        /// <summary>
        /// The application documents.
        /// </summary>
        public const string ApplicationDocument = "application_strings";

        /// <summary>
        /// The folder name for english help.
        /// </summary>
        public const string EnglishHelpFolderName = "english_help";

        /// <summary>
        /// The help document name.
        /// </summary>
        public const string HelpDirectoryName = "help";

        /// <summary>
        /// The text used when the translation is new.
        /// </summary>
        public const string NewTranslation = "new";

        /// <summary>
        /// The text used when the translation is legacy.
        /// </summary>
        public const string LegacyTranslation = "legacy";

        /// <summary>
        /// The extension of a file containing localization resources
        /// </summary>
        public const string JsonFileExtension = ".json";

        /// <summary>
        ///  The innoSetup script file extension
        /// </summary>
        public const string SetupFileExtension = ".iss";

    }
}
