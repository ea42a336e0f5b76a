// Stand-in for the maker's Axis.UI MVVM library: a content template selector that shows a view
// model through the view ViewLocator finds for it (an empty element when it has none), and, when that
// element loads, gives the view model its view and calls its OnLoaded.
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
            factory.AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler((sender, e) =>
            {
                var element = (FrameworkElement)sender;
                if (element.DataContext is ViewModelBase viewModel)
                {
                    viewModel.View = new ElementView(element);
                }

                ViewLocator.NotifyLoaded(element.DataContext);
            }));
            factory.AddHandler(FrameworkElement.UnloadedEvent,
                new RoutedEventHandler((sender, e) => ViewLocator.NotifyUnloaded(((FrameworkElement)sender).DataContext)));
            var template = new DataTemplate { VisualTree = factory };
            template.Seal();
            return template;
        }

        private sealed class ElementView : IView
        {
            public ElementView(FrameworkElement element) => Element = element;

            public FrameworkElement Element { get; }
        }
    }
}
