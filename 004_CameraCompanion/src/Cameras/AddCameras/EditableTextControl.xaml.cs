namespace CameraCompanion.Cameras.AddCameras
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using Axis.Core.Logging;
    using Axis.UI.Mvvm;

    using CameraCompanion.Common.UI.ValidationRules;

    using JetBrains.Annotations;

    using static System.String;

    /// <summary>
    /// Control for supporting WPF Textbox with Command support
    /// </summary>
    [PublicAPI]
    internal partial class EditableTextControl
    {
        // Using a DependencyProperty as the backing store for EditableText.  This enables animation, styling, binding, etc...
        [UsedImplicitly]
        public static readonly DependencyProperty EditableTextProperty = DependencyProperty.Register(
            nameof(EditableText),
            typeof(string),
            typeof(EditableTextControl));

        // Using a DependencyProperty as the backing store for ExecuteCommand.  This enables animation, styling, binding, etc...
        [UsedImplicitly]
        public static readonly DependencyProperty ExecuteCommandProperty = DependencyProperty.Register(
            nameof(ExecuteCommand),
            typeof(ICommand),
            typeof(EditableTextControl));

        // Using a DependencyProperty as the backing store for EscapeCommand.  This enables animation, styling, binding, etc...
        [UsedImplicitly]
        public static readonly DependencyProperty EscapeCommandProperty = DependencyProperty.Register(
            nameof(EscapeCommand),
            typeof(ICommand),
            typeof(EditableTextControl));

        // Using a DependencyProperty as the backing store for TextAlignment.  This enables animation, styling, binding, etc...
        [UsedImplicitly]
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register(
            nameof(TextAlignment),
            typeof(TextAlignment),
            typeof(EditableTextControl));

        // Using a DependencyProperty as the backing store for Alignment.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TextBoxAlignmentProperty = DependencyProperty.Register(
            nameof(TextBoxAlignment),
            typeof(HorizontalAlignment),
            typeof(EditableTextControl));

        /// <summary>
        /// Bound by the Enter key binding in the XAML; the constructor always sets it to a command
        /// that runs DefaultExecuteAction.
        /// </summary>
        private static readonly DependencyProperty DefaultExecuteCommandProperty = DependencyProperty.Register(
            nameof(DefaultExecuteCommand),
            typeof(ICommand),
            typeof(EditableTextControl));

        /// <summary>
        /// Bound by the Escape key binding in the XAML; the constructor always sets it to a command
        /// that runs DefaultEscapeAction.
        /// </summary>
        private static readonly DependencyProperty DefaultEscapeCommandProperty = DependencyProperty.Register(
            nameof(DefaultEscapeCommand),
            typeof(ICommand),
            typeof(EditableTextControl));

        /// <summary>
        /// Decides whether a name leaving the box is kept or reverted to the text it had when focus
        /// arrived.
        /// </summary>
        private readonly CameraNameValidator validator;

        /// <summary>
        /// Static, so one keyboard helper is shared by every instance of this control.
        /// </summary>
        private static readonly IWpfKeyboard FocusHandler = new WpfKeyboard();

        /// <summary>
        /// Text captured when the box gains keyboard focus; restored on cancel or an invalid name,
        /// and compared against to skip saves with no change.
        /// </summary>
        private string fallBackText;
        /// <summary>
        /// Set just before focus is cleared on Escape so the focus-loss handler reverts instead of
        /// saving; UpdateText resets it.
        /// </summary>
        private bool isEscapeOngoing;

        /// <summary>
        /// The default commands are created here, so the key bindings work even when the host binds
        /// no ExecuteCommand or EscapeCommand.
        /// </summary>
        public EditableTextControl()
        {
            InitializeComponent();
            this.validator = new CameraNameValidator();

            this.DefaultExecuteCommand = new RelayCommand(this.DefaultExecuteAction);
            this.DefaultEscapeCommand = new RelayCommand(this.DefaultEscapeAction);
        }

        public TextAlignment TextAlignment
        {
            get => (TextAlignment)this.GetValue(TextAlignmentProperty);
            set => this.SetValue(TextAlignmentProperty, value);
        }

        public string EditableText
        {
            get => (string)this.GetValue(EditableTextProperty);
            set => this.SetValue(EditableTextProperty, value);
        }

        public ICommand ExecuteCommand
        {
            get => (ICommand)this.GetValue(ExecuteCommandProperty);
            set => this.SetValue(ExecuteCommandProperty, value);
        }

        public ICommand EscapeCommand
        {
            get => (ICommand)this.GetValue(EscapeCommandProperty);
            set => this.SetValue(EscapeCommandProperty, value);
        }

        public HorizontalAlignment TextBoxAlignment
        {
            get => (HorizontalAlignment)this.GetValue(TextBoxAlignmentProperty);
            set => this.SetValue(TextBoxAlignmentProperty, value);
        }

        private ICommand DefaultExecuteCommand
        {
            get => (ICommand)this.GetValue(DefaultExecuteCommandProperty);
            set => this.SetValue(DefaultExecuteCommandProperty, value);
        }

        private ICommand DefaultEscapeCommand
        {
            get => (ICommand)this.GetValue(DefaultEscapeCommandProperty);
            set => this.SetValue(DefaultEscapeCommandProperty, value);
        }

        /// <summary>
        /// Does not save directly: moving focus to a parent control fires the focus-loss handler,
        /// which validates and then runs ExecuteCommand.
        /// </summary>
        private void DefaultExecuteAction()
        {
            Log.Info("ControlEvent - Editing complete");

            // Move focus away from the textbox
            this.control.TryFindParent<Control>().Focus();
        }

        /// <summary>
        /// The flag must be set before focus is cleared, because clearing focus runs the focus-loss
        /// handler, which reads it.
        /// </summary>
        private void DefaultEscapeAction()
        {
            Log.Info("ControlEvent - Cancel editing");

            this.isEscapeOngoing = true;

            // Move focus away from the textbox
            FocusHandler.ClearFocus();

            // Runs after the revert, so the host's escape command sees the restored text.
            this.EscapeCommand?.Execute(null);
        }

        /// <summary>
        /// Runs on focus loss. An invalid name or a cancel restores the captured text; an unchanged
        /// name does nothing; only a changed valid name runs ExecuteCommand.
        /// </summary>
        private void UpdateText()
        {
            var shouldShowWarning = !this.validator
                .Validate(this.EditableText, System.Globalization.CultureInfo.InvariantCulture)
                .IsValid
                                    || this.isEscapeOngoing;

            if (shouldShowWarning)
            {
                // Restoring the captured text updates the box through the one-way binding.
                this.EditableText = this.fallBackText;
                // Cleared here so the next focus loss is handled normally.
                this.isEscapeOngoing = false;
                return;
            }

            // Do not perform Execute if no text has changed. This would otherwise be done if the click is just outside edge of the textbox
            if (this.fallBackText == this.EditableText)
            {
                return;
            }

            Log.Info("Saving value - New value: {0}, Fallback value: {1}", this.EditableText, this.fallBackText);

            // Perform execute command
            this.ExecuteCommand?.Execute(null);
        }

        /// <summary>
        /// Hooked through the TextBox style on preview mouse down, so it runs before the box
        /// handles the click.
        /// </summary>
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            Log.Info("ControlEvent - Start editing");

            // Make sure parent listbox item is selected in addition to mouse click events.
            var listBoxItem = (e.OriginalSource as DependencyObject).TryFindParent<ListBoxItem>();
            if (listBoxItem != null)
            {
                listBoxItem.IsSelected = true;
            }
        }

        // Mouse scrolled should perform execute action since textbox will loose
        // keyboard focus when mouse is moved away.
        private void OnMouseScroll(object sender, MouseWheelEventArgs e)
        {
            Log.Info("Mouse scrolled - Perform execute action");
            // Routes through the same focus move as Enter, so a scroll saves or reverts just like
            // a confirm.
            this.DefaultExecuteAction();
        }

        /// <summary>
        /// Gains capture the fallback text; losses push the typed text into EditableText before
        /// validating. The binding is one-way, so EditableText only changes here or in the revert.
        /// </summary>
        private void OnIsKeyboardFocusedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var isKeyboardFocused = (bool)e.NewValue;

            var tb = (TextBox)sender;

            if (isKeyboardFocused)
            {
                 // OnGotFocus
                this.control.fallBackText = tb.Text;
            }
            else
            {
                // OnLostFocus
                this.EditableText = tb.Text;
                this.control.UpdateText();
                // Returns the view to the start so a long name shows its beginning once editing
                // ends.
                tb.ScrollToHome();
            }
        }
    }
}
