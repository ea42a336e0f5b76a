using System.Windows.Controls;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1
{
    /// <summary>
    /// Interaction logic for Vmd1ConfigControl.xaml: the built-in motion detection settings.
    /// </summary>
    internal partial class Vmd1ConfigControl : UserControl
    {
        public Vmd1ConfigControl()
        {
            InitializeComponent();
        }
    }
}
