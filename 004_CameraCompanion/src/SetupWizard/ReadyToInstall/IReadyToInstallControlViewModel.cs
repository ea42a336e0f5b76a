/*
 * Declares the wizard page that summarises the install: the site name, whether its site, camera
 * and storage texts are visible, the password protection wording, a warning column flag and the
 * rows of the camera table.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace CameraCompanion.SetupWizard.ReadyToInstall {
    internal interface IReadyToInstallControlViewModel : IWizardPage {
        string SiteName { get; }
        Visibility SiteTextVisibility { get; }
        Visibility CameraTextVisibility { get; }
        Visibility StorageTextVisibility { get; }
        string PasswordProtectionText { get; }
        bool IsWarningColumnVisible { get; }
        ICommand ReadMoreCommand { get; set; }

        IEnumerable<CameraViewModel> CameraTableCameras { get; }
    }
}
