namespace Common.Telemetry
{
    /// <summary>
    /// Interface for a service that provides track id.
    /// </summary>
    public interface ITrackIdProvider
    {
        /// <summary>
        /// Gets the track id.
        /// </summary>
        /// <returns>A string.</returns>
        string GetTrackId();
    }
}
