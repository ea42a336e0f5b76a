namespace Common.Localization.Private
{
    /// <summary>
    /// Interface for a service to read the Controller software language from Registry.
    /// </summary>
    internal interface ILanguageRegistryReader
    {
        /// <summary>
        /// Gets the installation language from Registry.
        /// </summary>
        /// <returns>The language in ISO format.</returns>
        string GetInstallationLanguage();
    }
}
