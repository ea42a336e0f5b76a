/*
 * Code-behind for the focus and zoom user control; it only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.FocusAndZoom
{
    internal partial class FocusAndZoomControl : UserControl
    {
        public FocusAndZoomControl()
        {
            InitializeComponent();
        }
    }
}
