namespace CameraCompanion.Devices.Ipv6
{
    /// <summary>
    /// Whether a device offers IPv6 and, if it does, whether it is switched on.
    /// </summary>
    public enum Ipv6Status
    {
        Unknown,
        NotSupported,
        Supported,
        SupportedAndEnabled,
        SupportedAndDisabled
    }
}
