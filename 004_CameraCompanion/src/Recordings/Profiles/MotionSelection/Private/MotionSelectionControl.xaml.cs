using System.Windows.Controls;

namespace CameraCompanion.Recordings.Profiles.MotionSelection.Private
{
    /// <summary>
    /// Interaction logic for MotionSelectionControl.xaml: the motion choice of the recording settings dialog.
    /// </summary>
    internal partial class MotionSelectionControl : UserControl
    {
        public MotionSelectionControl()
        {
            InitializeComponent();
        }
    }
}
