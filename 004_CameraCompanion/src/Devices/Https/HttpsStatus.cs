namespace CameraCompanion.Devices.Https
{
    /// <summary>
    /// Whether a device serves HTTPS, as shown in the configuration sheet.
    /// </summary>
    public enum HttpsStatus
    {
        Unknown,
        NotSupported,
        Enabled,
        Disabled
    }
}
