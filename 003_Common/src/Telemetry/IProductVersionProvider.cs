namespace Common.Telemetry
{
    /// <summary>
    /// Interface for a product version provider.
    /// </summary>
    public interface IProductVersionProvider
    {
        /// <summary>
        /// Gets a value indicating whether the version we are running is a Release Candidate.
        /// </summary>
        bool IsReleaseCandidate { get; }

        /// <summary>
        /// Gets the software product version.
        /// </summary>
        /// <returns>Returns the file version.</returns>
        string GetProductVersion();

        /// <summary>
        /// Gets the software file version.
        /// </summary>
        /// <returns>Returns the file version.</returns>
        string GetFileVersion();
    }
}
