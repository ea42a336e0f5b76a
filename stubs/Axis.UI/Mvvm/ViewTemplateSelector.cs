// Stand-in for the maker's Axis.UI MVVM library: a content template selector that shows a view
// model through the view ViewLocator finds for it (an empty element when it has none), and calls
// the view model's OnLoaded when that element loads.
namespace Axis.UI.Mvvm
{
    using System.Windows;
    using System.Windows.Controls;

    public class ViewTemplateSelector : DataTemplateSelector
    {
        public static ViewTemplateSelector Instance { get; } = new ViewTemplateSelector();

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item == null)
            {
                return null;
            }

            var factory = new FrameworkElementFactory(ViewLocator.FindViewType(item) ?? typeof(ContentControl));
            factory.AddHandler(FrameworkElement.LoadedEvent,
                new RoutedEventHandler((sender, e) => ViewLocator.NotifyLoaded(((FrameworkElement)sender).DataContext)));
            factory.AddHandler(FrameworkElement.UnloadedEvent,
                new RoutedEventHandler((sender, e) => ViewLocator.NotifyUnloaded(((FrameworkElement)sender).DataContext)));
            var template = new DataTemplate { VisualTree = factory };
            template.Seal();
            return template;
        }
    }
}
