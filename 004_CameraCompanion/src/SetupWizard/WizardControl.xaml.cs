using System.Windows.Controls;

namespace CameraCompanion.SetupWizard
{
    /// <summary>
    /// The wizard host: the current page and the navigation buttons.
    /// </summary>
    internal partial class WizardControl : UserControl
    {
        public WizardControl()
        {
            InitializeComponent();
        }
    }
}
