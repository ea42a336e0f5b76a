namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.AddManually
{
    /// <summary>
    /// The manual-entry page of the add-network-share wizard: host, share and credentials.
    /// </summary>
    internal interface INetworkShareControlViewModel : IWizardPage
    {
        string Address { get; set; }

        string ShareName { get; set; }

        string UserName { get; set; }

        string Password { get; set; }
    }
}
