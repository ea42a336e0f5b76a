using System.Windows;

namespace CameraCompanion.Recordings.Profiles.Settings
{
    /// <summary>
    /// Interaction logic for VideoSettingsDialog.xaml: the preview of both stream profiles above
    /// the profile settings.
    /// </summary>
    internal partial class VideoSettingsDialog : Window
    {
        public VideoSettingsDialog()
        {
            InitializeComponent();
        }
    }
}
