namespace Common.Telemetry
{
    /// <summary>
    /// Interface for items that can be tracked.
    /// </summary>
    public interface ITrackedItem
    {
        /// <summary>
        /// Gets the name of the item to be tracked.
        /// </summary>
        string TrackName { get; }
    }
}
