/*
 * Code-behind for a WPF user control that only loads its XAML-defined layout.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd3
{
    using System.Windows.Controls;

    internal partial class Vmd3ConfigControl : UserControl
    {
        public Vmd3ConfigControl()
        {
            this.InitializeComponent();
        }
    }
}
