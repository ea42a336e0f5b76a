/*
 * One camera's row in the finish view: name, selection, install status, retry-in-progress flag and
 * the underlying WizardCamera, with change notification.
 */
using System.ComponentModel;
using CameraCompanion.SetupWizard.InstallCameras;

namespace CameraCompanion.SetupWizard.Finish.Private;

internal interface ICameraInstallViewModel : INotifyPropertyChanged
{
    string Name { get; }
    bool IsSelected { get; set; }
    CameraInstallStatus Status { get; set; }
    WizardCamera WizardCamera { get; }
    bool IsRetryInProgress { get; set; }
}
