/*
 * Code-behind for the image settings window; the constructor only loads its XAML content through
 * InitializeComponent.
 */
using System.Windows;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    /// <summary>
    /// Interaction logic for ImageSettingsDialog.xaml
    /// </summary>
    internal partial class ImageSettingsDialog : Window
    {
        public ImageSettingsDialog()
        {
            InitializeComponent();
        }
    }
}
