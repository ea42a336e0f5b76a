namespace Telvonex.Localization.Components.Resources
{
   using System.Globalization;
   using Axis.Core.Contracts;

   /// <summary>
   /// Helper class for handling of keys.
   /// </summary>
   public static class ResourceKeyHelper
   {
      /// <summary>
      /// Create a resource key for baml string
      /// </summary>
      /// <param name="resourceName">Name of the resource</param>
      /// <param name="bamlName">Name of the baml entity</param>
      /// <param name="uid">The uid</param>
      /// <param name="className">The class name</param>
      /// <param name="propertyName">The property name</param>
      /// <returns>The finalized string.</returns>
      public static string CreateTranslationBamlKey(string resourceName, string bamlName, string uid, string className, string propertyName)
      {
         Parameter.RequiresNotNull(resourceName);
         Parameter.RequiresNotNull(bamlName);
         Parameter.RequiresNotNull(uid);
         Parameter.RequiresNotNull(className);
         Parameter.RequiresNotNull(propertyName);

         // Set invariant culture to prevent Globalization-Changed-Uiculture to occur.
         return string.Format(CultureInfo.InvariantCulture, "{0}-{1}-{2}:{3}.{4}", resourceName, bamlName, uid, className, propertyName);
      }

      /// <summary>
      /// Create a resource key for resx strings
      /// </summary>
      /// <param name="resourceName">The resource name</param>
      /// <param name="name">The name of the translation entity</param>
      /// <returns>The key string.</returns>
      public static string CreateTranslationResxKey(string resourceName, string name)
      {
         Parameter.RequiresNotNull(resourceName);
         Parameter.RequiresNotNull(name);

         // Set invariant culture to prevent Globalization-Changed-Uiculture to occur.
         return string.Format(CultureInfo.InvariantCulture, "{0}-{1}", resourceName, name);
      }
   }
}
