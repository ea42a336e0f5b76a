using Axis.Core.Contracts;
using Newtonsoft.Json;

namespace CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas.Api.Private
{    
    /// <summary>
    /// Class for Json item for nas credentials.
    /// </summary>
    internal class NasCredential
    {
        /// <summary>
        /// Both values stay writable after construction, so the non-null user name is guaranteed
        /// only at creation time.
        /// </summary>
        public NasCredential(string userName, string password)
        {
            // Only the user name is required; the password may be null.
            Parameter.RequiresNotNull(userName, nameof(userName));

            UserName = userName;
            Password = password;
        }

        /// <summary>
        /// NAS server user name.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// NAS server password.
        /// </summary>
        public string Password { get; set; }
    }
}
