using System.Windows.Controls;

namespace CameraCompanion.Recordings.Investigation.Private
{
    /// <summary>
    /// Interaction logic for FrameByFrameControl.xaml: the decoded frames of the recording, stepped
    /// one at a time.
    /// </summary>
    internal partial class FrameByFrameControl : UserControl
    {
        public FrameByFrameControl()
        {
            InitializeComponent();
        }
    }
}
