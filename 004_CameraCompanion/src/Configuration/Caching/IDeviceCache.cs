namespace CameraCompanion.Configuration.Caching
{
    /// <summary>
    /// Marks a cache whose entries are keyed by device serial number.
    /// </summary>
    public interface IDeviceCache
    {
    }
}
