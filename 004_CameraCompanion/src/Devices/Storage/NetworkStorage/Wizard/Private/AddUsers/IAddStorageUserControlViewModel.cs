using System.Collections.Generic;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.AddUsers
{
    /// <summary>
    /// The page that gives each camera its own user on a NAS configured automatically.
    /// </summary>
    internal interface IAddStorageUserControlViewModel : IWizardPage
    {
        IReadOnlyList<StorageCameraControlViewModel> StorageCameras { get; }
    }
}
