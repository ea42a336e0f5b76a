namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.Discovery
{
    /// <summary>
    /// First page of the add-network-share wizard: the storage device's address, or manual entry.
    /// </summary>
    internal interface INetworkShareDiscoveryControlViewModel : IWizardPage
    {
        string Address { get; set; }

        bool IsEnteringManually { get; set; }
    }
}
