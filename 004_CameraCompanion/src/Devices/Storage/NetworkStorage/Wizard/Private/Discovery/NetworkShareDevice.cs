namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.Discovery
{
    /// <summary>
    /// A storage device found or entered on the discovery page of the add-network-share wizard.
    /// </summary>
    internal class NetworkShareDevice
    {
        public NetworkShareDevice(string serialNumber, string address, string ipv6Address)
        {
            SerialNumber = serialNumber;
            Address = address;
            Ipv6Address = ipv6Address;
        }

        public string SerialNumber { get; }

        public string Address { get; }

        public string Ipv6Address { get; }
    }
}
