using System.Collections.Generic;
using Axis.Core.Contracts;

namespace Telvonex.Localization.Components.Translation
{
    /// <summary>
    /// Represents the result of import resources action from a localization xml file.
    /// </summary>
    public class ImportedResourcesResult
    {
        /// <summary>
        /// Initialize a new instance of the ImportedResourcesResult
        /// </summary>
        /// <param name="translatedResources"> The translated resources. </param>
        /// <param name="duplicates"> Number of duplicate translated resources. </param>
        /// <param name="erroneous"> Number of erroneous translated resources. </param>
        public ImportedResourcesResult(
            IDictionary<string, TranslatableResource> translatedResources,
            int duplicates,
            int erroneous)
        {
            // Throws when translatedResources is null; the two counts are not checked and are
            // stored as given.
            Parameter.RequiresNotNull(translatedResources);

            // The given dictionary is stored as is, not copied, so later changes by the caller
            // show through this property.
            TranslatedResources = translatedResources;
            DuplicateCount = duplicates;
            ErrorCount = erroneous;
        }

        /// <summary>
        /// Contains the translatable resources that were imported and matched the resources to localize.
        /// </summary>
        public IDictionary<string, TranslatableResource> TranslatedResources { get; }

        /// <summary>
        /// Number of duplicate resources identified on import
        /// </summary>
        public int DuplicateCount { get; }

        /// <summary>
        /// Number of erroneous resources identified on import
        /// </summary>
        public int ErrorCount { get; }
    }
}
