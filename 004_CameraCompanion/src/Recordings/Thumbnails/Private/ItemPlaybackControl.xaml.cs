using System.Windows.Controls;

namespace CameraCompanion.Recordings.Thumbnails.Private
{
    /// <summary>
    /// Interaction logic for ItemPlaybackControl.xaml: the view of one camera's playback in the
    /// camera strip.
    /// </summary>
    internal partial class ItemPlaybackControl : UserControl
    {
        public ItemPlaybackControl()
        {
            InitializeComponent();
        }
    }
}
