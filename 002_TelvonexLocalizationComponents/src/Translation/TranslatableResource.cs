namespace Telvonex.Localization.Components.Translation
{
   using System.Collections.Generic;
   using Axis.Core.Contracts;

   /// <summary>
   /// The translatable resource
   /// </summary>
   public class TranslatableResource
   {
      /// <summary>
      /// Default content type; the file reader also passes this same value explicitly.
      /// </summary>
      private const string TextType = "text";

      /// <summary>
      /// Initializes a new instance of the <see cref="TranslatableResource"/> class.
      /// </summary>
      /// <param name="key">The key.</param>
      /// <param name="originalText">The original text.</param>
      /// <param name="translation">The translation.</param>
      /// <param name="translationOrigin">The translation Origin.</param>
      /// <param name="warnings">The comments.</param>
      /// <param name="contentType">The content type.</param>
      public TranslatableResource(string key, string originalText, string translation = null, string translationOrigin = "new", IList<string> warnings = null, string contentType = TextType)
      {
         // Key and original text must be non-blank; translation may be null for entries not yet
         // translated.
         Parameter.RequiresNotNullOrWhiteSpace(key);
         Parameter.RequiresNotNullOrWhiteSpace(originalText);

         this.Key = key;
         this.OriginalText = originalText;
         this.Translation = translation;
         // Comments is never null, so callers can add to it without checking.
         this.Comments = warnings ?? new List<string>();
         this.ContentType = contentType;
         this.TranslationOrigin = translationOrigin;
      }

      /// <summary>
      /// Gets the key.
      /// </summary>
      public string Key { get; private set; }

      /// <summary>
      /// Gets or sets the original text.
      /// </summary>
      public string OriginalText { get; set; }

      /// <summary>
      /// Gets or sets the translation.
      /// </summary>
      public string Translation { get; set; }

      /// <summary>
      /// Gets the content type.
      /// </summary>
      public string ContentType { get; private set; }

      /// <summary>
      /// Gets or sets the translation Origin.
      /// </summary>
      public string TranslationOrigin { get; set; }

      /// <summary>
      /// Gets the comments.
      /// </summary>
      public IList<string> Comments { get; private set; }
   }
}
