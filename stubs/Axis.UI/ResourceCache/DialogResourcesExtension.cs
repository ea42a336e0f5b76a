// Stand-in for the maker's Axis.UI library: XAML markup extension giving the dialog resource
// dictionary of the current theme, set once at start with SetTheme.
namespace Axis.UI.ResourceCache
{
    using System;
    using System.Windows;
    using System.Windows.Markup;

    [MarkupExtensionReturnType(typeof(ResourceDictionary))]
    public class DialogResourcesExtension : MarkupExtension
    {
        public static ResourceDictionary Resources { get; private set; }

        public static void SetTheme(Uri dictionaryUri)
        {
            Resources = new ResourceDictionary { Source = dictionaryUri };
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Resources ?? new ResourceDictionary();
        }
    }
}
