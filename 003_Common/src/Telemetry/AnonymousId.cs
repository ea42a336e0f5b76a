namespace Common.Telemetry
{
    /// <summary>
    /// Class wrapper for the anonymous id.
    /// </summary>
    public class AnonymousId
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AnonymousId"/> class.
        /// </summary>
        /// <param name="id">The initial id.</param>
        public AnonymousId(string id)
        {
            // Null and empty ids are stored unchanged.
            Value = id;
        }

        /// <summary>
        /// The id value.
        /// </summary>
        public string Value { get; }
    }
}
