namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.Ipv6
{
    using CameraCompanion.Devices.Ipv6;

    /// <summary>
    /// Info about an Ipv6 address that can be stated with a NVR.
    /// </summary>
    internal class NvrGetIpv6AddressResponse
    {
        /// <summary>
        /// The address is expected to be empty rather than null when unknown, as the client
        /// constructs it.
        /// </summary>
        public NvrGetIpv6AddressResponse(Ipv6Status ipv6Status, string ipv6Address)
        {
            this.Ipv6Status = ipv6Status;
            this.Ipv6Address = ipv6Address;
        }

        /// <summary>
        /// Gets the Ipv6 status of the NVR.
        /// </summary>
        public Ipv6Status Ipv6Status { get; }

        /// <summary>
        /// Gets the Ipv6 address of the NVR.
        /// </summary>
        public string Ipv6Address { get; }
    }
}
