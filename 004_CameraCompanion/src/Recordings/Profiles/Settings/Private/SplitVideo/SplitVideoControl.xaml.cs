using System.Windows.Controls;

namespace CameraCompanion.Recordings.Profiles.Settings.Private.SplitVideo
{
    /// <summary>
    /// Interaction logic for SplitVideoControl.xaml: high and low profile previews side by side.
    /// </summary>
    internal partial class SplitVideoControl : UserControl
    {
        public SplitVideoControl()
        {
            InitializeComponent();
        }
    }
}
