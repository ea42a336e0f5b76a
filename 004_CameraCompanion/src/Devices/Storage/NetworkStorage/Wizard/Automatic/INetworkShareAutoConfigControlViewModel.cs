using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Automatic
{
    /// <summary>
    /// The page that checks that a NAS configured automatically accepts the administrator credentials.
    /// </summary>
    internal interface INetworkShareAutoConfigControlViewModel : IWizardPage
    {
        NasAutomaticConfigurationStatus Status { get; }
    }
}
