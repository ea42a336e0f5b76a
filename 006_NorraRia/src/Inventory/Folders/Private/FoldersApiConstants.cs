/*
 * Relative paths for folder endpoints; paths that are identical here are told apart only by HTTP
 * method.
 */
namespace NorraRia.Inventory.Folders.Private
{
    /// <summary>
    ///     Constant representing values for folders
    /// </summary>
    internal static class FoldersApiConstants
    {
        // GET requests -------------------------------------------------------------
        internal const string GetUsersFoldersPath = "/folders";
        internal const string CreateFolderPath = "/folders";
        internal const string GetFolderPath = "/folders/{0}";
        internal const string GetRootFoldersPath = "/folders/root/folders";
        /// <summary>
        /// {1} is placed after the '?', so it must be bare query text without its own '?'.
        /// </summary>
        internal const string GetFoldersFromFolderPath = "/folders/{0}/folders?{1}";
        internal const string UpdateFolderPath = "/folders/{0}";
        internal const string DeleteFolderPath = "/folders/{0}";
    }
}
