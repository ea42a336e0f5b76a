using System.Collections.ObjectModel;
using CameraCompanion.SetupWizard.Finish.Private;
using Common.Help;

namespace CameraCompanion.SetupWizard.Finish;

/// <summary>
/// Progress report and proceed page in the setup wizard
/// </summary>
internal interface IFinishControlViewModel : IWizardPage, IHelpSource
{
    ObservableCollection<ICameraInstallViewModel> CameraInstallViewModels { get; }
    ObservableCollection<IProgressStep> InstallationSteps { get; }
}
