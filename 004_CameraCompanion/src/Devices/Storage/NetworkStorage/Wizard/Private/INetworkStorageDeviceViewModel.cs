namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private
{
    /// <summary>
    /// A storage device (NAS or recorder) found or entered in the add-network-share wizard.
    /// </summary>
    internal interface INetworkStorageDeviceViewModel
    {
        string SerialNumber { get; }

        string Address { get; }

        string Ipv6Address { get; }
    }
}
