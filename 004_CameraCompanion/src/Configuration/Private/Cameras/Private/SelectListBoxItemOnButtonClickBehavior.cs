/*
 * Selects the ListBox row that contains a button whenever that button is clicked, so clicking a
 * button inside a row also makes that row current.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Controls.Primitives;

namespace CameraCompanion.Configuration.Private.Cameras.Private
{
    internal class SelectListBoxItemOnButtonClickBehavior : Behavior<ListBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            
            // Buttons mark Click as handled, so the handler is added with handledEventsToo set to
            // true to still receive it.
            AssociatedObject.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(HandleClick), true);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            
            AssociatedObject.RemoveHandler(ButtonBase.ClickEvent, new RoutedEventHandler(HandleClick));
        }

        private void HandleClick(object sender, RoutedEventArgs e)
        {
            var source = (DependencyObject) e.OriginalSource;

            // ContainerFromElement walks up from the clicked element to the row that holds it, and
            // gives null for clicks outside any row.
            var listBoxItem = AssociatedObject.ContainerFromElement(source) as ListBoxItem;

            if (listBoxItem != null)
            {
                listBoxItem.IsSelected = true;
            }
        }
    }
}
