/*
 * Path templates for the folder endpoints, filled in by FolderRequestBuilder. Several templates
 * share a path, such as /folders/{0} for get, update and delete. The send method that
 * FoldersClient calls is what tells those requests apart.
 */
namespace NorraRia.Folders.Private
{
	internal static class FoldersApiConstants
    {
        internal const string GetUsersFoldersPath = "/folders";

        internal const string CreateFolderPath = "/folders";

        internal const string GetFolderPath = "/folders/{0}";

        internal const string GetRootFoldersPath = "/folders/root/folders";

        /// <summary>
        /// {1} takes the recursive flag as the value of the recursive query parameter.
        /// </summary>
        internal const string GetFoldersFromFolderPath = "/folders/{0}/folders?recursive={1}";

        internal const string UpdateFolderPath = "/folders/{0}";

        internal const string DeleteFolderPath = "/folders/{0}";

        internal const string GetRolesPath = "/folders/{0}/roles";

        internal const string AddRolePath = "/folders/{0}/roles";
    }
}
