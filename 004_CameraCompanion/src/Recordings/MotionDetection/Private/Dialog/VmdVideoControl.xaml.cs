using System.Windows.Controls;

namespace CameraCompanion.Recordings.MotionDetection.Private.Dialog
{
    /// <summary>
    /// Interaction logic for VmdVideoControl.xaml: the view of the motion detection dialog's video.
    /// </summary>
    internal partial class VmdVideoControl : UserControl
    {
        public VmdVideoControl()
        {
            InitializeComponent();
        }
    }
}
