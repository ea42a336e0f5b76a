/*
 * Code-behind for the VMD4 configuration control; it only loads the control's XAML.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd4
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for Vmd4ConfigControl.xaml
    /// </summary>
    internal partial class Vmd4ConfigControl : UserControl
    {
        public Vmd4ConfigControl()
        {
            InitializeComponent();
        }
    }
}
