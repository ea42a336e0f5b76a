namespace CameraCompanion.Devices.DeviceConnection
{
    /// <summary>
    /// Unknown is the last member, so it is not the default value.
    /// </summary>
    public enum ConnectionStatus
    {
        Ok,
        NoContact,
        UntrustedCertificate,
        InvalidCredentials,
        InMaintenance,
        InDiscovery,
        Unknown
    }
}
