/*
 * Code-behind for the overlay settings control; its constructor only loads the layout defined in
 * the XAML.
 */
using System.Windows.Controls;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Overlay
{
    /// <summary>
    /// Interaction logic for OverlayControl.xaml
    /// </summary>
    internal partial class OverlayControl : UserControl
    {
        public OverlayControl()
        {
            InitializeComponent();
        }
    }
}
