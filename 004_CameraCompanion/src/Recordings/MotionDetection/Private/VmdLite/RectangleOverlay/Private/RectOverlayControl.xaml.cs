/*
 * Code-behind for the rectangle overlay view; the constructor only loads the layout defined in
 * XAML.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.VmdLite.RectangleOverlay.Private
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for RectOverlayControl.xaml
    /// </summary>
    internal partial class RectOverlayControl : UserControl
    {
        public RectOverlayControl()
        {
            this.InitializeComponent();
        }
    }
}
