/*
 * Code-behind for a labelled slider with a numeric text box. The dependency properties carry the
 * label, bounds and bound value; CurrentValue binds two-way by default. The keyboard and text
 * handlers filter what the user types, so the box only accepts digit input that keeps the number
 * within MinValue and MaxValue. Enter pushes the text to its binding. Blank text is restored on
 * focus loss. The box is hidden when either MinText or MaxText is set.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CameraCompanion.Cameras.ImageSettings.Private.Controls
{
    [ExcludeFromCodeCoverage]
    internal partial class SliderControl : UserControl
    {
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
            nameof(Label), typeof(string), typeof(SliderControl), new
                PropertyMetadata(string.Empty));

        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(
            nameof(MinValue), typeof(int), typeof(SliderControl));

        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(
            nameof(MaxValue), typeof(int), typeof(SliderControl));

        public static readonly DependencyProperty CurrentValueProperty =
            DependencyProperty.Register(
                nameof(CurrentValue), typeof(int), typeof(SliderControl),
                new FrameworkPropertyMetadata(
                    0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty MinTextProperty = DependencyProperty.Register(
            nameof(MinText), typeof(string), typeof(SliderControl),
            new PropertyMetadata(MinOrMaxTextPropertyChanged));

        public static readonly DependencyProperty MaxTextProperty = DependencyProperty.Register(
            nameof(MaxText), typeof(string), typeof(SliderControl),
            new PropertyMetadata(MinOrMaxTextPropertyChanged));

        public SliderControl()
        {
            InitializeComponent();
        }

        public string Label
        {
            get => (string) GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public int MinValue
        {
            get => (int) GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }

        public int MaxValue
        {
            get => (int) GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        public int CurrentValue
        {
            get => (int) GetValue(CurrentValueProperty);
            set => SetValue(CurrentValueProperty, value);
        }

        public string MinText
        {
            get => (string) GetValue(MinTextProperty);
            set => SetValue(MinTextProperty, value);
        }

        public string MaxText
        {
            get => (string) GetValue(MaxTextProperty);
            set => SetValue(MaxTextProperty, value);
        }

        private void HandlePreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Whitespace input is swallowed, and any stray surrounding whitespace is trimmed from
            // the box.
            if (string.IsNullOrWhiteSpace(e.Text))
            {
                e.Handled = true;

                ValueTextBox.Text = ValueTextBox.Text.Trim();

                return;
            }

            // Input is rejected if the typed chunk alone is not an integer, or if the resulting
            // box text would not be an allowed value.
            e.Handled = !int.TryParse(e.Text, out var value) ||
                        WillCurrentValueBeOutsideConstraits(e.Text);
        }

        private bool WillCurrentValueBeOutsideConstraits(string textAdded)
        {
            // Builds the text the box would hold after the input replaces the current selection.
            // Example: text "12", caret at 2, nothing selected, typing "5" gives "125".
            var newValueText = ValueTextBox.Text
                .Remove(ValueTextBox.SelectionStart, ValueTextBox.SelectionLength)
                .Insert(ValueTextBox.SelectionStart, textAdded);
            var result = int.TryParse(newValueText, NumberStyles.None,
                CultureInfo.InvariantCulture, out var newValue);
            // A canonical reprint shorter than the text means parsing failed or the text has extra
            // characters. Example: "05" parses to 5, and "5" is shorter than "05", so the input is
            // refused; an overflowing "99999999999" leaves 0, length 1, and is refused too.
            if (newValue.ToString(CultureInfo.InvariantCulture).Length <
                newValueText.Length)
            {
                /* the parsing didn't take all of the string - it is not a good  enough value. This can happen
                 * due to overflow of integer type, or negative sign insterion when min value is 0. */
                return true;
            }

            // Example: "125" with MaxValue 100 parses fine but exceeds the maximum, so it returns
            // true and the keystroke is discarded.
            return result && (newValue < MinValue || newValue > MaxValue);
        }

        private void HandleKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
            {
                return;
            }

            var textBox = (TextBox) sender;
            // Blank text is not pushed, so the source keeps its previous value until valid digits
            // are entered.
            if (!string.IsNullOrWhiteSpace(textBox.Text))
            {
                textBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            }

            // Marked handled whether or not the source was updated, so Enter does not travel
            // further up the tree.
            e.Handled = true;
        }

        private void HandlePreviewLostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(ValueTextBox.Text))
            {
                // Refilled from CurrentValue so leaving the box never leaves it empty.
                ValueTextBox.Text = CurrentValue.ToString(CultureInfo.InvariantCulture);
            }
        }

        private static void MinOrMaxTextPropertyChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e) =>
            ((SliderControl) d).HandleMinOrMaxPropertyChanged();

        private void HandleMinOrMaxPropertyChanged()
        {
            // Hidden rather than Collapsed, so the box keeps its layout space while it is hidden.
            ValueTextBox.Visibility =
                MinText == null && MaxText == null ? Visibility.Visible : Visibility.Hidden;
        }

        private void HandlePreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space is blocked at key-down so it cannot add a space to the numeric text.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }
    }
}
