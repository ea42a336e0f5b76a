namespace Common.Localization.Private
{
    using System.Collections.Generic;

    /// <summary>
    /// Interface for a helper class to avoid statics.
    /// </summary>
    internal interface IDirectoryHelper
    {
        /// <summary>
        /// Gets the names of the sub directories.
        /// </summary>
        /// <param name="path">The path of the folder to check.</param>
        /// <returns>Gets the list of subdirectories.</returns>
        IReadOnlyList<string> EnumerateDirectories(string path);
    }
}
