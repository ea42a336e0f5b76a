/*
 * Code-behind for a settings user control. It adds one bindable OpenSettingsCommand dependency
 * property so that a command can be bound onto the control from XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CameraCompanion.Recordings.DetailsPane
{
    /// <summary>
    /// Interaction logic for RecordingSettingsControl.xaml
    /// </summary>
    internal partial class RecordingSettingsControl : UserControl
    {
        /// <summary>
        /// The default is null, so the control has no command until a binding or setter supplies
        /// one.
        /// </summary>
        public static readonly DependencyProperty OpenSettingsCommandProperty = DependencyProperty.Register(
            nameof(OpenSettingsCommand), typeof(ICommand), typeof(RecordingSettingsControl), new PropertyMetadata(default(ICommand)));

        public RecordingSettingsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is a CLR wrapper only: XAML bindings call GetValue and SetValue on the dependency
        /// property directly, so extra logic put here would be skipped.
        /// </summary>
        public ICommand OpenSettingsCommand
        {
            get => (ICommand) GetValue(OpenSettingsCommandProperty);
            set => SetValue(OpenSettingsCommandProperty, value);
        }
    }
}
