using Axis.Core.Contracts;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.UserOperations
{
    /// <summary>
    /// Represents an NVR user.
    /// </summary>
    public class NvrUser
    {
        /// <summary>
        /// The user name.
        /// </summary>
        public string UserName { get; }

        /// <summary>
        /// The password.
        /// </summary>
        public string Password { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="NvrUser"/> class.
        /// </summary>
        /// <param name="userName">The user name.</param>
        /// <param name="password">The password.</param>
        public NvrUser(string userName, string password)
        {
            Parameter.RequiresNotNullOrWhiteSpace(userName, nameof(userName));
            Parameter.RequiresNotNullOrWhiteSpace(password, nameof(password));

            UserName = userName;
            Password = password;
        }
    }
}
