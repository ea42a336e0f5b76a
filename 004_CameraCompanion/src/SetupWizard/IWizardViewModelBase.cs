using System.Windows.Input;

namespace CameraCompanion.SetupWizard
{
    /// <summary>
    /// A wizard that shows its pages one at a time.
    /// </summary>
    internal interface IWizardViewModelBase
    {
        IWizardPage CurrentWizardPage { get; }

        ICommand NextCommand { get; }

        ICommand PreviousCommand { get; }

        ICommand CancelCommand { get; }
    }
}
