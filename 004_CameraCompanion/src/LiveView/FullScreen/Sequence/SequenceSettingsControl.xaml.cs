/*
 * Code-behind for the sequence settings view; its constructor only loads the control's
 * XAML-defined content through InitializeComponent.
 */
namespace CameraCompanion.LiveView.FullScreen.Sequence
{
    using System.Windows;
    using System.Windows.Controls;
    using Axis.UI.Mvvm;

    /// <summary>
    /// Interaction logic for SequenceSettingsControl.xaml
    /// </summary>
    public partial class SequenceSettingsControl : UserControl
    {
        public SequenceSettingsControl()
        {
            this.InitializeComponent();
        }
    }
}
