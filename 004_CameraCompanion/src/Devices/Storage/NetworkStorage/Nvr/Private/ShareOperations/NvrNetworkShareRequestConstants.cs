/*
 * CGI paths and query parameter names for NVR network share requests.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.ShareOperations
{
    internal static class NvrNetworkShareRequestConstants
    {
        /// <summary>
        /// All four paths share the /axis-cgi/nvr/device/share/ prefix and differ only in the final
        /// script: add, update, remove or list.
        /// </summary>
        public const string CreateShareCgiPath = "/axis-cgi/nvr/device/share/add.cgi";
        public const string UpdateShareCgiPath = "/axis-cgi/nvr/device/share/update.cgi";
        public const string RemoveShareCgiPath = "/axis-cgi/nvr/device/share/remove.cgi";
        public const string ListShareCgiPath = "/axis-cgi/nvr/device/share/list.cgi";
        /// <summary>
        /// The user name and password parameter names have the same values as those in the NVR user
        /// request constants.
        /// </summary>
        public const string UserNameParameterName = "username";
        public const string PasswordParameterName = "password";
        public const string QuotaParameterName = "quota";
        public const string ReadOnlyParameterName = "readonly";
        public const string DescriptionParameterName = "description";
        public const string MacParameterName = "mac";
    }
}
