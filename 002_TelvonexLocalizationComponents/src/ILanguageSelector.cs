using System.Collections.Generic;
using System.Linq;

using Axis.Core.Caching;
using Axis.Core.Contracts;
using Axis.Core.Logging;

namespace Telvonex.Localization.Components
{
    /// <summary>
    /// Handles the selecting list of language codes.
    /// The languages may be a .json set of files, or it may be a list of strings.
    /// </summary>
    public interface ILanguageSelector
    {
        /// <summary>
        /// Gets the available language codes for the given translation 
        /// folder and language to translate.
        /// </summary>
        /// <param name="translationFolder">The root folder of translations.</param>
        /// <param name="language">
        /// The language to translate into.
        /// If language is "**", then the language codes are derived from the translation folder.
        /// </param>
        /// <returns>The available available lanugages.</returns>
        IEnumerable<string> GetLanguages(string translationFolder, string language);
    }
}
