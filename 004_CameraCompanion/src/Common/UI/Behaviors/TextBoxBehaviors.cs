/*
 * Provides two attached TextBox behaviours. SelectAllTextOnFocus selects all text when the box
 * gets focus, including when it is focused by a mouse click. FocusOnLoaded moves focus into the
 * box after it loads. Each property's change callback adds or removes event handlers on the target
 * element. The static handlers then find the TextBox from the event's source, not from the sender.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Axis.UI.UIDispatcher;

namespace CameraCompanion.Common.UI.Behaviors
{
    internal static class TextBoxBehaviors
    {
        public static readonly DependencyProperty SelectAllTextOnFocusProperty = DependencyProperty.RegisterAttached(
            "SelectAllTextOnFocus",
            typeof(bool),
            typeof(TextBoxBehaviors),
            new PropertyMetadata(SetSelectAllTextOnFocusChanged));

        public static readonly DependencyProperty FocusOnLoadedProperty = DependencyProperty.RegisterAttached(
            "FocusOnLoaded",
            typeof(bool),
            typeof(TextBoxBehaviors),
            new PropertyMetadata(SetFocusOnLoadedChanged));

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

        /// <summary>
        /// Any UIElement is accepted, so the property can sit on a container. In that case the
        /// handlers still act only on a TextBox found through the event's source.
        /// </summary>
        private static void SetSelectAllTextOnFocusChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var elementIX = target as UIElement;
            if (elementIX == null)
            {
                return;
            }

            // True subscribes all three handlers and false removes them, so toggling keeps at most
            // one set per element.
            if ((bool)e.NewValue)
            {
                elementIX.PreviewMouseLeftButtonDown += PreviewMouseLeftButtonDown;
                elementIX.GotKeyboardFocus += SelectAllText;
                elementIX.GotFocus += SelectAllText;

            }
            else
            {
                elementIX.PreviewMouseLeftButtonDown -= PreviewMouseLeftButtonDown;
                elementIX.GotKeyboardFocus -= SelectAllText;
                elementIX.GotFocus -= SelectAllText;
            }
        }

        /// <summary>
        /// Only a TextBox target is handled here. True hooks Loaded and false unhooks it.
        /// </summary>
        private static void SetFocusOnLoadedChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var element = target as TextBox;
            if (element == null)
            {
                return;
            }

            if ((bool)e.NewValue)
            {
                element.Loaded += OnLoaded;
            }
            else
            {
                element.Loaded -= OnLoaded;
            }
        }

        /// <summary>
        /// On a click into an unfocused TextBox, this focuses it and marks the event handled.
        /// Focusing fires SelectAllText, and the click then stops routing, so it does not go on to
        /// the TextBox.
        /// </summary>
        private static void PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var textBox = FindTextBoxSource(e);
            if (textBox == null)
            {
                return;
            }

            if (!textBox.IsKeyboardFocusWithin)
            {
                textBox.Focus();
                e.Handled = true;
            }
        }

        private static TextBox FindTextBoxSource(MouseButtonEventArgs e)
        {
            // If OriginalSource is not a UIElement, the walk starts at null and the method returns
            // null.
            DependencyObject dependencyObject = e.OriginalSource as UIElement;
            // Walks up visual parents until it reaches an element whose exact type is TextBox.
            // Derived types are passed over, and null is returned when no such element is found.
            while (dependencyObject != null && dependencyObject.GetType() != typeof(TextBox))
            {
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
            }

            return (TextBox)dependencyObject;
        }

        private static void SelectAllText(object sender, RoutedEventArgs e)
        {
            // Only acts when the element that received focus is itself a TextBox, whichever of the
            // two focus events fired.
            var textBox = e.OriginalSource as TextBox;
            if (textBox != null)
            {
                textBox.SelectAll();
                e.Handled = true;
            }
        }

        private static void OnLoaded(object sender, RoutedEventArgs e)
        {
            var textBox = e.OriginalSource as TextBox;
            // Focus is queued on the UI thread instead of being set inside Loaded, so it runs
            // after the current load work has finished.
            IDispatcherService dispatcherService = new DispatcherService();
            dispatcherService.BeginDispatchOnUIThread(() =>
            {
                if (textBox != null)
                {
                    textBox.Focus();
                    e.Handled = true;
                }
                return;
            });
        }
    }
}
