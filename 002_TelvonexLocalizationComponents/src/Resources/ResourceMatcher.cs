/*
 * Pairs extracted source resources with imported translations by key. For each match it keeps a
 * new Resource that holds the translated text. Sources with no entry or with a blank translation
 * are logged as missing and left out of the result.
 */
namespace Telvonex.Localization.Components.Resources
{
   using System.Collections.Generic;
   using Axis.Core.Contracts;
   using Axis.Core.Logging;
   using Telvonex.Localization.Components.Translation;

   /// <summary>
   /// Find a translation for each line.
   /// </summary>
   public class ResourceMatcher : IResourceMatcher
   {
      /// <summary>
      /// Find translations for source
      /// </summary>
      /// <param name="resources">Resource dictionary.</param>
      /// <param name="translations">Translations.</param>
      /// <returns>The valid translations.</returns>
      public IDictionary<string, Resource> GetValidTranslations(IEnumerable<Resource> resources, IDictionary<string, TranslatableResource> translations)
      {
         Parameter.RequiresNotNull(resources);
         Parameter.RequiresNotNull(translations);

         Log.Info("Start validate translations");
         var validTranslations = new Dictionary<string, Resource>();

         foreach (var resource in resources)
         {
            TranslatableResource translation;
            // A key that is present in translations but has an empty or whitespace Translation
            // counts as missing, the same as an absent key.
            if (translations.TryGetValue(resource.Key, out translation) && !string.IsNullOrWhiteSpace(translation.Translation))
            {
               // The indexer is used rather than Add, so a repeated source key overwrites the
               // earlier entry instead of throwing. IsBaml is taken from the source resource, and
               // the content from the translation.
               validTranslations[resource.Key] = new Resource(resource.Key, translation.Translation, resource.IsBaml);
            }
            else
            {
               Log.Warn("[MISSING] {0}:{1}", resource.Key, resource.Content);
            }
         }

         Log.Info("Number of valid translations: {0}", validTranslations.Count);
         return validTranslations;
      }
   }
}
