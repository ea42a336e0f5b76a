namespace CameraCompanion.Devices.Discovery
{
    using System;

    /// <summary>
    /// The multicast searches a discovery runs (combined with |, checked with HasFlag).
    /// </summary>
    [Flags]
    public enum DiscoveryTypes
    {
        None = 0,
        Bonjour = 1,
        Ssdp = 2
    }
}
