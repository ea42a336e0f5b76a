/*
 * Two attached properties let XAML add focus behaviour to text boxes. SelectAllTextOnFocus hooks
 * mouse and focus events on any UIElement, so a first click focuses a TextBox and its text is then
 * selected. FocusOnLoaded, on a TextBox only, moves focus to that box once it has loaded. The
 * handlers are static and keep no per-element state; the changed-callbacks add and remove them as
 * the property values change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Axis.UI.UIDispatcher;

namespace CameraCompanion.Cameras.AddCameras
{
    static class TextBoxBehaviors
    {
        /// <summary>
        /// WPF calls the callback only when the value actually changes, so setting true twice does
        /// not subscribe twice; the default is false.
        /// </summary>
        public static readonly DependencyProperty SelectAllTextOnFocusProperty =
            DependencyProperty.RegisterAttached("SelectAllTextOnFocus", typeof(bool), typeof(TextBoxBehaviors), new PropertyMetadata(new PropertyChangedCallback(SetSelectAllTextOnFocusChanged)));

        /// <summary>
        /// Only honoured on a TextBox; on other elements the callback returns early and nothing is
        /// hooked.
        /// </summary>
        public static readonly DependencyProperty FocusOnLoadedProperty =
            DependencyProperty.RegisterAttached("FocusOnLoaded", typeof(bool), typeof(TextBoxBehaviors), new PropertyMetadata(new PropertyChangedCallback(SetFocusOnLoadedChanged)));

        public static bool GetSelectAllTextOnFocus(DependencyObject target)
        {
            return (bool)target.GetValue(SelectAllTextOnFocusProperty);
        }

        public static void SetSelectAllTextOnFocus(DependencyObject target, bool value)
        {
            target.SetValue(SelectAllTextOnFocusProperty, value);
        }

        public static bool GetFocusOnLoaded(DependencyObject target)
        {
            return (bool)target.GetValue(FocusOnLoadedProperty);
        }

        public static void SetFocusOnLoaded(DependencyObject target, bool value)
        {
            target.SetValue(FocusOnLoadedProperty, value);
        }

        private static void SetSelectAllTextOnFocusChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            // Any UIElement is accepted, so the property can sit on a container: the routed events
            // from a child TextBox also reach its handlers.
            if (!(target is UIElement uiElement))
            {
                return;
            }

            // True adds and false removes the same static handlers, so switching back to false
            // leaves no subscriptions behind.
            if ((bool)e.NewValue)
            {
                uiElement.PreviewMouseLeftButtonDown += PreviewMouseLeftButtonDown;
                uiElement.GotKeyboardFocus += SelectAllText;
                uiElement.GotFocus += SelectAllText;
            }
            else
            {
                uiElement.PreviewMouseLeftButtonDown -= PreviewMouseLeftButtonDown;
                uiElement.GotKeyboardFocus -= SelectAllText;
                uiElement.GotFocus -= SelectAllText;
            }
        }

        private static void SetFocusOnLoadedChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            if (!(target is TextBox textBox))
            {
                return;
            }

            if ((bool)e.NewValue)
            {
                textBox.Loaded += OnLoaded;
            }
            else
            {
                textBox.Loaded -= OnLoaded;
            }
        }

        private static void PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var textBox = FindTextBoxSource(e);

            if (textBox == null)
            {
                return;
            }

            // Only the first click into an unfocused box is taken over; marking it handled keeps
            // the click from placing the caret and undoing the select-all that focusing triggers.
            // Later clicks behave normally.
            if (!textBox.IsKeyboardFocusWithin)
            {
                textBox.Focus();
                e.Handled = true;
            }
        }

        private static TextBox FindTextBoxSource(MouseButtonEventArgs e)
        {
            DependencyObject element = e.OriginalSource as UIElement;

            // Walks up from the clicked visual, for example a text part inside the TextBox
            // template, until it finds the owning TextBox. The match is on the exact type, so a
            // subclass of TextBox is passed over. Null comes back if the source is not a UIElement
            // or no TextBox is found.
            while (element != null && element.GetType() != typeof(TextBox))
            {
                element = VisualTreeHelper.GetParent(element);
            }

            return (TextBox)element;
        }

        private static void SelectAllText(object sender, RoutedEventArgs e)
        {
            // Both GotFocus and GotKeyboardFocus route here; only events whose original source is
            // a TextBox select text.
            if (e.OriginalSource is TextBox textBox)
            {
                textBox.SelectAll();
                e.Handled = true;
            }
        }

        private static void OnLoaded(object sender, RoutedEventArgs e)
        {
            var textBox = e.OriginalSource as TextBox;

            // Focus is queued through the dispatcher service and not set directly in the Loaded
            // handler.
            new DispatcherService().BeginDispatchOnUIThread(() =>
            {
                if (textBox != null)
                {
                    textBox.Focus();
                    e.Handled = true;
                }
            });
        }
    }
}
