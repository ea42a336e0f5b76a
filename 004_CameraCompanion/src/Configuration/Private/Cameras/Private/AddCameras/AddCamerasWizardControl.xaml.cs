using System.Windows.Controls;

namespace CameraCompanion.Configuration.Private.Cameras.Private.AddCameras
{
    /// <summary>
    /// The add cameras wizard host: the current page and the navigation buttons.
    /// </summary>
    internal partial class AddCamerasWizardControl : UserControl
    {
        public AddCamerasWizardControl()
        {
            InitializeComponent();
        }
    }
}
