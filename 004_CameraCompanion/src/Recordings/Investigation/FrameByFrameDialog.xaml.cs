using System.Windows;

namespace CameraCompanion.Recordings.Investigation
{
    /// <summary>
    /// Interaction logic for FrameByFrameDialog.xaml: steps through the frames of the recording
    /// shown in playback.
    /// </summary>
    internal partial class FrameByFrameDialog : Window
    {
        public FrameByFrameDialog()
        {
            InitializeComponent();
        }
    }
}
