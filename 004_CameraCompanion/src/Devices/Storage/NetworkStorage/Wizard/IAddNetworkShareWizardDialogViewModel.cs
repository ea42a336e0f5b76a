using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard
{
    /// <summary>
    /// The add-recorder / add-network-share dialog: after OK the user has either picked a
    /// recorder or entered a shared folder.
    /// </summary>
    internal interface IAddNetworkShareWizardDialogViewModel
    {
        /// <summary>
        /// The recorder the user picked, or null when a shared folder was entered instead.
        /// </summary>
        SelectableNvr TryGetSelectedNvr();

        /// <summary>
        /// The shared folder the user entered for the camera, or null when a recorder was picked.
        /// </summary>
        NetworkShareInfo GetShareInformation(string serialNumber);

        /// <summary>
        /// Sets the chosen storage on the camera row, so the wizard camera carries it.
        /// </summary>
        void UpdateWizardCamera(IWizardStorageCameraViewModel wizardStorageCamera);
    }
}
