using System.Windows.Controls;

namespace CameraCompanion.Recordings.Profiles.Settings.Private.SplitVideo
{
    /// <summary>
    /// Interaction logic for ProfileVideoControl.xaml: the preview of one stream profile, streaming
    /// while it is shown.
    /// </summary>
    internal partial class ProfileVideoControl : UserControl
    {
        public ProfileVideoControl()
        {
            InitializeComponent();
        }
    }
}
