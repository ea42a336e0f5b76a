/*
 * Decides whether one BAML localizable resource should be offered for translation. IsTranslatable
 * first applies an include rule that overrides every other check. Otherwise it rejects the
 * resource if its content is blank or matches one of two patterns, if its key names an excluded
 * property or class, if its category is None or Font, or if it is not modifiable.
 */
namespace Telvonex.Localization.Components.Resources
{
   using System.Text.RegularExpressions;
   using System.Windows;
   using System.Windows.Markup.Localizer;
   using Axis.Core.Contracts;

   /// <summary>
   /// Removes all strings that are not translatable from BAML-files.
   /// </summary>
   public static class BamlResourceFilter
   {
      /// <summary>
      /// Matches one token of the form '#Name;', for example '#Translate;'. It is used only as part
      /// of IgnoreBamlStrings, not on its own.
      /// </summary>
      private const string UiControlInBaml = "#\\w+;"; // '#Translate;' and '#Remove;' is to ignore.
      /// <summary>
      /// Matches an anchor that wraps such a token, for example '&lt;a
      /// Uid="link1"&gt;#Name;&lt;/a&gt;'.
      /// </summary>
      private const string HyperlinkInBaml = "<a Uid=\"\\w+\">#\\w+;</a>";

      /// <summary>
      /// The baml string is not translatable
      /// </summary>
      private static readonly Regex IgnoreBamlStrings = new Regex("^(" + UiControlInBaml + "|" + HyperlinkInBaml + ")+$", RegexOptions.CultureInvariant);

      /// <summary>
      /// The baml string is fonts and illegal format
      /// </summary>
      private static readonly Regex IllegalString = new Regex(@"^([●+--{}]|\s|\d)+$");

      /// <summary>
      /// Returns true if the baml item is possible to translate
      /// </summary>
      /// <param name="key">Baml localized resource key</param>
      /// <param name="resource">Baml localized resource</param>
      /// <returns>true if is translatable</returns>
      public static bool IsTranslatable(BamlLocalizableResourceKey key, BamlLocalizableResource resource)
      {
         Parameter.RequiresNotNull(key);
         Parameter.RequiresNotNull(resource);

         // This runs before any rejection, so a GridViewColumn Header is kept even when its
         // content is empty or it is not modifiable.
         if (IsAlwaysInclude(key))
         {
            return true;
         }

         // Any one of these conditions rejects the resource. The content test runs first, so blank
         // content is dropped without looking at the key.
         if (IsNotTranslatableContent(resource.Content) || IsAlwaysExclude(key) || IsIllegalCategory(resource) || !resource.Modifiable)
         {
            return false;
         }

         return true;
      }

      private static bool IsAlwaysInclude(BamlLocalizableResourceKey key)
      {
         if (key.ClassName.Equals("System.Windows.Controls.GridViewColumn", System.StringComparison.Ordinal) && key.PropertyName.Equals("Header", System.StringComparison.Ordinal))
         {
            return true;
         }

         return false;
      }

      private static bool IsNotTranslatableContent(string content)
      {
         // Content made only of the tokens above, such as '#Translate;#Remove;', has no text to
         // translate. Neither has content made only of whitespace, digits and the symbols in
         // IllegalString's set, such as '12 - 3'.
         return string.IsNullOrWhiteSpace(content) || IgnoreBamlStrings.IsMatch(content) || IllegalString.IsMatch(content);
      }

      private static bool IsAlwaysExclude(BamlLocalizableResourceKey key)
      {
         // Property names are compared exactly and ordinally. Class names are matched as ordinal
         // substrings, so any class whose full name contains, for example, 'KeyBinding' is
         // excluded.
         return key.PropertyName.Equals("DisplayMemberPath", System.StringComparison.Ordinal) ||
            key.PropertyName.Equals("ScrollGlyph", System.StringComparison.Ordinal) ||
            key.PropertyName.Equals("AutomationId", System.StringComparison.Ordinal) ||
            key.ClassName.Contains("CustomViewsViewTreeControl") ||
            key.ClassName.Contains("ListViewBehaviors") ||
            key.ClassName.Contains("ServerListDragDropBehavior") ||
            key.ClassName.Contains("DropCommandBehavior") ||
            key.ClassName.Contains("ListBoxItemBehaviors") ||
            key.ClassName.Contains("ViewServiceBehaviors") ||
            key.ClassName.Contains("MenuItemBehaviors") ||
            key.ClassName.Contains("NotificationCounterControl") ||
            key.ClassName.Contains("MouseBinding") ||
            key.ClassName.Contains("KeyBinding") ||
            key.ClassName.Contains("SpeedSlider") ||
            key.PropertyName.Equals("SpeedSlider", System.StringComparison.Ordinal) ||
            key.ClassName.Contains("TouchBehavior") ||
            key.ClassName.Contains("System.Windows.Input.KeyBinding") ||
            key.PropertyName.Equals("PropertyName", System.StringComparison.Ordinal) ||
            key.PropertyName.Equals("TargetName", System.StringComparison.Ordinal) ||
            key.PropertyName.Equals("Target", System.StringComparison.Ordinal) ||
            key.PropertyName.Equals("EventName", System.StringComparison.Ordinal);
      }

      private static bool IsIllegalCategory(BamlLocalizableResource resource)
      {
         // None and Font resources are never translated; every other category passes this check.
         return resource.Category == LocalizationCategory.None || resource.Category == LocalizationCategory.Font;
      }
   }
}
