using System.Windows.Controls;

namespace CameraCompanion.Recordings.Private
{
    /// <summary>
    /// Interaction logic for PlaybackControl.xaml: the played recording with its status on top;
    /// the recordings page reaches its parts by name.
    /// </summary>
    internal partial class PlaybackControl : UserControl
    {
        public PlaybackControl()
        {
            InitializeComponent();
        }
    }
}
