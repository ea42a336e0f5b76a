/*
 * An immutable pair of key and content, plus an IsBaml flag carried along unchanged, that moves
 * through the translation pipeline; both strings are checked for null or white space before they
 * are stored.
 */
namespace Telvonex.Localization.Components.Resources
{
   using System;
   using Axis.Core.Contracts;
   using Telvonex.Localization.Components.Translation;

   /// <summary>
   /// Represent a resource entry.
   /// </summary>
   [Serializable]
   public class Resource
   {
      public Resource(string key, string content, bool isBaml)
      {
         Parameter.RequiresNotNullOrWhiteSpace(key);
         Parameter.RequiresNotNullOrWhiteSpace(content);

         this.IsBaml = isBaml;
         this.Key = key;
         this.Content = content;
      }

      public string Key { get; }

      public string Content { get; }

      public bool IsBaml { get; }
   }
}
