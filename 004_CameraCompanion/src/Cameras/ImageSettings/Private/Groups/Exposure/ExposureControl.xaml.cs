/*
 * WPF code-behind for the exposure settings view; its constructor only loads the layout defined in
 * the matching XAML.
 */
using System.Windows.Controls;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Exposure
{
    /// <summary>
    /// Interaction logic for ExposureControl.xaml
    /// </summary>
    internal partial class ExposureControl : UserControl
    {
        public ExposureControl()
        {
            InitializeComponent();
        }
    }
}
