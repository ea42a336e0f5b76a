namespace Telvonex.Localization.Components.Translation
{
    /// <summary>
    /// Reads translations from supplied translation files
    /// </summary>
    public interface ITranslationFileReader
    {
        /// <summary>
        /// Returns an object containing the reference JSON object and 
        /// all the translations in the supplied directory.
        /// </summary>
        /// <param name="translationFolder">The folder containing translation files</param>
        /// <returns>An object of <see cref="ImportedResourcesResult"/> imported data</returns>
        ImportedResourcesResult ImportTranslation(string translationFolder);
    }
}
