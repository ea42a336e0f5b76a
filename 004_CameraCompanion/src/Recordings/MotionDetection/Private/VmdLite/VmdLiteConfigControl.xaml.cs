/*
 * Code-behind for the VMD Lite configuration view, which only loads its XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace CameraCompanion.Recordings.MotionDetection.Private.VmdLite
{
    internal partial class VmdLiteConfigControl : UserControl
    {
        public VmdLiteConfigControl()
        {
            InitializeComponent();
        }
    }
}
