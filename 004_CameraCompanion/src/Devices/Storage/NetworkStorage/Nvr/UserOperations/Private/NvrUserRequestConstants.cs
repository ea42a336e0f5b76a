/*
 * CGI paths and parameter names for NVR requests that create, update, delete and list users.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.UserOperations.Private
{
    internal static class NvrUserRequestConstants
    {
        public const string CreateUserCgiPath = "/axis-cgi/nvr/user/create.cgi";
        public const string UpdateUserCgiPath = "/axis-cgi/nvr/user/update.cgi";
        public const string DeleteUserCgiPath = "/axis-cgi/nvr/user/delete.cgi";
        /// <summary>
        /// Users are listed through get.cgi, whereas the share list uses list.cgi.
        /// </summary>
        public const string ListUsersCgiPath = "/axis-cgi/nvr/user/get.cgi";
        public const string UserNameParameterName = "username";
        public const string PasswordParameterName = "password";
    }
}
