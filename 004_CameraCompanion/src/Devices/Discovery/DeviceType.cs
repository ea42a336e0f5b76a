namespace CameraCompanion.Devices.Discovery
{
    /// <summary>
    /// Kind of a discovered device; PritaRo is the recorder.
    /// </summary>
    public enum DeviceType
    {
        Unknown,
        Camera,
        Nas,
        PritaRo,
    }
}
