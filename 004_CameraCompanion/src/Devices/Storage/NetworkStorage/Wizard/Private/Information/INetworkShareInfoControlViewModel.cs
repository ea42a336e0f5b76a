namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.Information
{
    /// <summary>
    /// The last page of the add-network-share wizard: the share the cameras will use.
    /// </summary>
    internal interface INetworkShareInfoControlViewModel : IWizardPage
    {
        NetworkShareInfo NetworkShareInfo { get; }
    }
}
