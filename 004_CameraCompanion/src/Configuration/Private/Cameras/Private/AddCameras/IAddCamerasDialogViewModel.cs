/*
 * Describes the add-cameras dialog, which wraps the wizard view model and reports whether any
 * camera was added.
 */
using Axis.UI.Mvvm;

namespace CameraCompanion.Configuration.Private.Cameras.Private.AddCameras
{
    internal interface IAddCamerasDialogViewModel : IExtendedDialogViewModelBase
    {
        bool IsAnyCameraSuccessfullyAdded { get; }

        IAddCamerasWizardControlViewModel AddCamerasWizardControlViewModel { get; }
    }
}
