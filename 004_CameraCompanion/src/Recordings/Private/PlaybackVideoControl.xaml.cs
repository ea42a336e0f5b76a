using System.Windows.Controls;

namespace CameraCompanion.Recordings.Private
{
    /// <summary>
    /// Interaction logic for PlaybackVideoControl.xaml: the video element of the played recording.
    /// </summary>
    internal partial class PlaybackVideoControl : UserControl
    {
        public PlaybackVideoControl()
        {
            InitializeComponent();
        }
    }
}
