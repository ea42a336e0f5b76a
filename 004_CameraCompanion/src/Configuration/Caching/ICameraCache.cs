namespace CameraCompanion.Configuration.Caching
{
    /// <summary>
    /// Marks a cache whose entries are keyed by camera id.
    /// </summary>
    public interface ICameraCache
    {
    }
}
