/*
 * Numeric input box with increase and decrease buttons. The user edits a working value,
 * PresentedValue, which RangeValidator checks against Min and Max. When PresentedValue is in range
 * it is copied to ValidValue, the value outside code binds to. When ValidValue is set from
 * outside, it is pushed back into PresentedValue. Changes to Min or Max update the validator
 * bounds, the button enable flags and the allowed text length. The TextChanged and Unloaded
 * handlers are attached in the constructor, removed on unload, and attached again on load, so a
 * control that is reloaded keeps working.
 */
using Axis.Core.Logging;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace CameraCompanion.Configuration.Private.Customize
{
    internal partial class NumericControl : UserControl
    {
        public NumericControl()
        {
            this.InitializeComponent();

            // IsInputValid is refreshed on every text change.
            this.TextBox.TextChanged += this.TextBoxChangedHandler;
            this.Unloaded += this.OnUnloaded;
        }

        #region Dependency properties

        private static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register(
            "Description",
            typeof(string),
            typeof(NumericControl));

        /// <summary>
        /// Changes made from outside to ValidValue flow into PresentedValue through OnValueChanged.
        /// </summary>
        private static readonly DependencyProperty ValidValueProperty = DependencyProperty.Register(
            "ValidValue",
            typeof(int),
            typeof(NumericControl),
            new PropertyMetadata(OnValueChanged));

        /// <summary>
        /// Any change here is checked against Min and Max in OnPresentedValueChanged, so
        /// out-of-range values stay local to the control.
        /// </summary>
        private static readonly DependencyProperty PresentedValueProperty = DependencyProperty.Register(
            "PresentedValue",
            typeof(int),
            typeof(NumericControl),
            new PropertyMetadata(OnPresentedValueChanged));

        private static readonly DependencyProperty MaxProperty = DependencyProperty.Register(
            "Max",
            typeof(int),
            typeof(NumericControl),
            new PropertyMetadata(OnMaxChanged));

        private static readonly DependencyProperty MinProperty = DependencyProperty.Register(
            "Min",
            typeof(int),
            typeof(NumericControl),
            new PropertyMetadata(OnMinChanged));

        private static readonly DependencyProperty CanDecreaseProperty = DependencyProperty.Register(
            "CanDecrease",
            typeof(bool),
            typeof(NumericControl));

        private static readonly DependencyProperty CanIncreaseProperty = DependencyProperty.Register(
            "CanIncrease",
            typeof(bool),
            typeof(NumericControl));

        /// <summary>
        /// Derived from Max in OnMaxChanged as the number of decimal digits Max needs.
        /// </summary>
        private static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register(
            "MaxLength",
            typeof(int),
            typeof(NumericControl));

        private static readonly DependencyProperty IsInputValidProperty = DependencyProperty.Register(
            "IsInputValid",
            typeof(bool),
            typeof(NumericControl));

        #endregion

        // Text displayed to the user as a context for what the control is used for.
        public string Description
        {
            get { return (string)this.GetValue(DescriptionProperty); }
            set { this.SetValue(DescriptionProperty, value); }
        }

        // The validated value, this is the public property that the view model is bound to
        public int ValidValue
        {
            get { return (int)this.GetValue(ValidValueProperty); }
            set { this.SetValue(ValidValueProperty, value); }
        }

        public int Min
        {
            get { return (int)this.GetValue(MinProperty); }
            set { this.SetValue(MinProperty, value); }
        }

        public int Max
        {
            get { return (int)this.GetValue(MaxProperty); }
            set { this.SetValue(MaxProperty, value); }
        }

        public bool IsInputValid
        {
            get { return (bool)this.GetValue(IsInputValidProperty); }
            set { this.SetValue(IsInputValidProperty, value); }
        }

        // The value that the text box is bound view. This is the internal temporary value.
        private int PresentedValue
        {
            get { return (int)this.GetValue(PresentedValueProperty); }
            set { this.SetValue(PresentedValueProperty, value); }
        }

        private int MaxLength
        {
            get { return (int)this.GetValue(MaxLengthProperty); }
            set { this.SetValue(MaxLengthProperty, value); }
        }

        private bool CanDecrease
        {
            get { return (bool)this.GetValue(CanDecreaseProperty); }
            set { this.SetValue(CanDecreaseProperty, value); }
        }

        private bool CanIncrease
        {
            get { return (bool)this.GetValue(CanIncreaseProperty); }
            set { this.SetValue(CanIncreaseProperty, value); }
        }

        /// <summary>
        /// Detaches both handlers so an unloaded control no longer reacts to text changes; OnLoaded
        /// attaches them again.
        /// </summary>
        private void OnUnloaded(object o, RoutedEventArgs routedEventArgs)
        {
            this.TextBox.TextChanged -= this.TextBoxChangedHandler;
            this.Unloaded -= this.OnUnloaded;
        }

        private void TextBoxChangedHandler(object sender, TextChangedEventArgs e)
        {
            // True only when the text box carries no validation errors at the moment the text
            // changes.
            this.IsInputValid = !Validation.GetErrors(this.TextBox).Any();
        }

        #region Property changed callbacks

        /// <summary>
        /// Example: with Min 1, Max 10 and ValidValue 10, pressing increase sets PresentedValue to
        /// 11. That value fails the range check, so ValidValue stays 10, and CanIncrease is
        /// computed from 10 and stays false.
        /// </summary>
        private static void OnPresentedValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var numericInput = (NumericControl)d;
            var presentedValue = (int)e.NewValue;

            // Only set the validated value if it is valid
            if (presentedValue >= numericInput.Min && presentedValue <= numericInput.Max)
            {
                numericInput.ValidValue = (int)e.NewValue;
            }

            // The buttons follow ValidValue, not the presented text, and each is disabled only
            // when the value sits exactly on its bound.
            numericInput.CanDecrease = !(numericInput.ValidValue == numericInput.Min);
            numericInput.CanIncrease = !(numericInput.ValidValue == numericInput.Max);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var numericInput = (NumericControl)d;

            // Stops the two callbacks from feeding each other. When PresentedValue copies the
            // value back into ValidValue, the value is unchanged, so WPF raises no second
            // callback.
            if ((int)e.NewValue != numericInput.PresentedValue)
            {
                numericInput.PresentedValue = (int)e.NewValue;
            }
        }

        private static void OnMaxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var numericInput = (NumericControl)d;
            var max = (int)e.NewValue;

            // Keeps the text validation rule in step with Max.
            numericInput.RangeValidator.MaxValue = max;
            numericInput.CanIncrease = !(numericInput.ValidValue == max);

            // Set the maximum length of the value based on digits in number
            if (max > 0 && max < int.MaxValue)
            {
                // Digit count of Max. For example, for 250, Log10 is about 2.40, adding 1 gives
                // 3.40, and the floor is 3. For 9 the result is 1.
                numericInput.MaxLength = (int)Math.Floor(Math.Log10(max) + 1);
            }
            else
            {
                // Zero, negative values and int.MaxValue fall back to 10, the digit count of
                // int.MaxValue.
                numericInput.MaxLength = 10;
            }
        }

        private static void OnMinChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var numericInput = (NumericControl)d;
            var min = (int)e.NewValue;

            numericInput.RangeValidator.MinValue = min;
            // Uses a strict greater-than test, so a ValidValue at or below the new Min disables
            // decreasing.
            numericInput.CanDecrease = numericInput.ValidValue > min;
        }

        #endregion

        #region UI Event handlers

        /// <summary>
        /// The -= before each += keeps a handler from being attached twice when the control loads
        /// again without having been unloaded.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.TextBox.TextChanged -= this.TextBoxChangedHandler;
            this.TextBox.TextChanged += this.TextBoxChangedHandler;
            this.Unloaded -= this.OnUnloaded;
            this.Unloaded += this.OnUnloaded;
            // Syncs the editable value with the bound value each time the control loads; if the
            // two already match, no callback runs.
            this.PresentedValue = this.ValidValue;
        }

        private void DecreaseValue(object sender, RoutedEventArgs e)
        {
            var value = this.PresentedValue;
            // No clamping happens here; a result below Min still becomes the presented value, but
            // ValidValue keeps its last in-range value.
            this.PresentedValue = value - 1;
        }

        private void IncreaseValue(object sender, RoutedEventArgs e)
        {
            var value = this.PresentedValue;
            // Likewise, a result above Max is shown but not copied into ValidValue.
            this.PresentedValue = value + 1;
        }
        #endregion
    }
}
