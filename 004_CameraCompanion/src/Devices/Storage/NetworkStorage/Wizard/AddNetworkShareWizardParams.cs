using System.Collections.Generic;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard
{
    /// <summary>
    /// What the add-network-share dialog is opened with: the camera rows to set storage for and
    /// the site password.
    /// </summary>
    internal class AddNetworkShareWizardParams
    {
        public AddNetworkShareWizardParams(IList<IWizardStorageCameraViewModel> wizardStorageCameras, string password)
        {
            WizardStorageCameras = wizardStorageCameras;
            Password = password;
        }

        public IList<IWizardStorageCameraViewModel> WizardStorageCameras { get; }

        public string Password { get; }
    }
}
