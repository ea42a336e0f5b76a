namespace Common.OS
{
    using System.Threading.Tasks;

    /// <summary>
    /// Interface for a service that executes commands within a command shell.
    /// </summary>
    public interface IExplorer
    {
        /// <summary>
        /// Opens the requested directory in the OS file browser.
        /// </summary>
        /// <param name="path">Path of the directory to be opened.</param>
        /// <returns>A awaitable task.</returns>
        Task OpenAsync(string path);

        /// <summary>
        /// Opens the requested directory and selects the specified file in the OS file browser.
        /// </summary>
        /// <param name="path">Path of the directory to be opened, including file name.</param>
        /// <returns>A awaitable task.</returns>
        Task OpenAndSelectAsync(string path);
    }
}
