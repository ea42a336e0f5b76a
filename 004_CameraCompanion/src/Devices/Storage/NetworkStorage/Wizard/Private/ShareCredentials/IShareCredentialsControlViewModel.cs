namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.ShareCredentials
{
    /// <summary>
    /// The credentials page of the add-network-share wizard: the user name and password that list
    /// the device's shares.
    /// </summary>
    internal interface IShareCredentialsControlViewModel : IWizardPage
    {
        string UserName { get; set; }

        string Password { get; set; }
    }
}
