using System.Collections.Generic;
using Telvonex.Localization.Components.Translation;

namespace Telvonex.Localization.Components.Resources
{
    /// <summary>
    /// Matches old resources to translations and creates up-to-date merged resources
    /// </summary>
    public interface IResourceMatcher
    {
        /// <summary>
        /// Get the valid <see cref="Resource"/> keyed by resource key, for translations for the given resources
        /// </summary>
        /// <param name="resources">The existing resources to match</param>
        /// <param name="translations">The translations to match to existing resources</param>
        /// <returns>Valid resources for the translations matching existing resources keyed by resource key</returns>
        IDictionary<string, Resource> GetValidTranslations(
            IEnumerable<Resource> resources, 
            IDictionary<string, TranslatableResource> translations);
    }
}
