using System.Collections.Generic;
using System.Linq;

using Telvonex.Localization.Components.Resources;

namespace Telvonex.Localization.Components.Translation
{
    /// <summary>
    /// Service for processing and converting translations
    /// </summary>
    public interface ITranslationService
    {
        /// <summary>
        /// Translates the resources in the given input .iss files.
        /// If the language being translated to is a pseudo localized language 
        /// (i.e. Language.IsPseudoLanguage() returns true) then the translation folder is ignored.
        /// </summary>
        /// <param name="inputLanguage">The language to translate into, including '**' for all languages.</param>
        /// <param name="sourceFiles">The file paths of the files to translate.</param>
        /// <param name="translationsRootFolder">
        /// Root folder containing .json translation files 
        /// (search path given by <paramref name="inputLanguage"/>).
        /// </param>
        /// <param name="destinationFolder">The folder in which to store the output .iss files.</param>
        /// <returns>The file paths of the output .iss files.</returns>
        IEnumerable<string> Translate(
            string inputLanguage,
            IList<string> sourceFiles,
            string translationsRootFolder,
            string destinationFolder);

        /// <summary>
        /// Extract all resources from the source file.
        /// </summary>
        /// <param name="sourceFile">The source file to extract resources from.</param>
        /// <returns>The list of <see cref="Resource"/>s found in the source file.</returns>
        IReadOnlyCollection<Resource> ExtractResourcesFromFile(string sourceFile);
    }
}
