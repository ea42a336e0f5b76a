/*
 * Holds one camera's row on the finish page. The name and camera are fixed at construction, while
 * selection, install status and the retry flag are kept in the base class's property store.
 */
namespace CameraCompanion.SetupWizard.Finish.Private
{
    using Axis.Core.Contracts;
    using Axis.UI.Mvvm;
    using CameraCompanion.SetupWizard.InstallCameras;

    internal class CameraInstallViewModel : ViewModelBase, ICameraInstallViewModel
    {
        public CameraInstallViewModel(WizardCamera wizardCamera, CameraInstallStatus status)
        {
            Parameter.RequiresNotNull(wizardCamera);

            Name = wizardCamera.Name;
            // Every row starts unselected, whatever its status.
            IsSelected = false;
            Status = status;
            WizardCamera = wizardCamera;
        }

        public string Name { get; }
        /// <summary>
        /// Set is only called when the value actually changes, so assigning the current value skips
        /// it. Status and IsRetryInProgress call Set unconditionally.
        /// </summary>
        public bool IsSelected { get { return Get<bool>(nameof(IsSelected)); } set { if (value != IsSelected) Set(value, nameof(IsSelected)); } }
        public CameraInstallStatus Status { get { return Get<CameraInstallStatus>(nameof(Status)); } set { Set(value, nameof(Status)); } }
        public WizardCamera WizardCamera { get; }
        public bool IsRetryInProgress { get { return Get<bool>(nameof(IsRetryInProgress)); } set { Set(value, nameof(IsRetryInProgress)); } }
    }
}
