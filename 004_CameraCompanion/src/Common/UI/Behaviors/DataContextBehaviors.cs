/*
 * Clears an element's DataContext when it unloads, once the attached IsUnloadRemovingDataContext
 * flag is set to true on it. The change callback subscribes an Unloaded handler, and the handler
 * nulls the DataContext and then removes itself.
 */
using System.Windows;

namespace CameraCompanion.Common.UI.Behaviors
{
    public static class DataContextBehaviors
    {
        public static readonly DependencyProperty IsUnloadRemovingDataContextProperty = DependencyProperty.RegisterAttached(
            "IsUnloadRemovingDataContext",
            typeof(bool),
            typeof(DataContextBehaviors),
            new PropertyMetadata(IsUnloadRemovingDataContextPropertyChanged));

        public static bool GetIsUnloadRemovingDataContext(DependencyObject target)
        {
            return (bool)target.GetValue(IsUnloadRemovingDataContextProperty);
        }

        public static void SetIsUnloadRemovingDataContext(DependencyObject target, bool value)
        {
            target.SetValue(IsUnloadRemovingDataContextProperty, value);
        }

        /// <summary>
        /// Only FrameworkElement targets are handled, because only they expose DataContext. A
        /// change to false subscribes and unsubscribes nothing.
        /// </summary>
        private static void IsUnloadRemovingDataContextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var frameworkElement = d as FrameworkElement;
            if (frameworkElement != null && e.NewValue is bool)
            {
                if ((bool)e.NewValue)
                {
                    frameworkElement.Unloaded += Unloaded;
                }
            }
        }

        private static void Unloaded(object sender, RoutedEventArgs e)
        {
            var frameworkElement = sender as FrameworkElement;

            if (frameworkElement != null)
            {
                frameworkElement.DataContext = null;
                // The handler detaches itself, so it clears the DataContext only on the first
                // unload after the flag turns true. A later load and unload leaves the DataContext
                // in place.
                frameworkElement.Unloaded -= Unloaded;
            }
        }
    }
}
