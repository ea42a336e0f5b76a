using System.Collections.Generic;
using Telvonex.Localization.Components.Resources;
using Telvonex.Localization.Components.Translation;

namespace Telvonex.Localization.Components.PseudoLocalizer
{
    /// <summary>
    /// Contract for producing fake translations. They mark every translatable character while
    /// keeping placeholders and markup intact, so untranslated or clipped text stands out in the
    /// UI.
    /// </summary>
    public interface IPseudoLocalizerService
    {
        /// <summary>
        /// Check if the language is a pseudo language
        /// </summary>
        /// <param name="languageCode">The language code to check</param>
        /// <returns>
        /// A value indicating whether the language is a pseudo language
        /// </returns>
        bool IsPseudoLanguage(string languageCode);

        /// <summary>
        /// Translate the given resources to <see cref="PseudoLocalizingConstants.Base"/>
        /// </summary>
        /// <param name="resources">The resources to translate</param>
        /// <returns>The translation for each resource keyed by resource key</returns>
        IDictionary<string, TranslatableResource> AutoTranslate(IEnumerable<Resource> resources);

        /// <summary>
        /// Converts the English text to <see cref="PseudoLocalizingConstants.Base"/> text
        /// </summary>
        /// <param name="englishText">The English text to pseudo-fy</param>
        /// <returns>Pseudo-fied text. e.g. "[++++ŧŵő++++]"</returns>
        string ConvertToPseudo(string englishText);
    }
}
