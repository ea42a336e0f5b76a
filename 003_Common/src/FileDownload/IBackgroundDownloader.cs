namespace Common.FileDownload
{
    using System.Threading.Tasks;

    /// <summary>
    /// BackgroundDownloader interface.
    /// </summary>
    public interface IBackgroundDownloader
    {
        /// <summary>
        /// Downloads a file from a remote path to a local path.
        /// DownloadFileAsync may not be run concurrently for the same localPath.
        /// </summary>
        /// <param name="jobDisplayName">Display name for this job. Used in logs etc.</param>
        /// <param name="remotePath">The path to the remote file.</param>
        /// <param name="localPath">The path to the local file.</param>
        /// <returns>Result of the download.</returns>
        Task<bool> DownloadFileAsync(string jobDisplayName, string remotePath, string localPath);
    }
}
