namespace Common.Telemetry
{
    /// <summary>
    /// Interface to a service that provides a session id
    /// </summary>
    public interface ISessionIdProvider
    {
        /// <summary>
        /// Gets the session id.
        /// </summary>
        string SessionId { get; }
    }
}
