using System.Windows.Controls;

namespace CameraCompanion.SetupWizard.Finish
{
    /// <summary>
    /// Last wizard page: install progress, then the result per camera with retry.
    /// </summary>
    internal partial class FinishControl : UserControl
    {
        public FinishControl()
        {
            InitializeComponent();
        }
    }
}
