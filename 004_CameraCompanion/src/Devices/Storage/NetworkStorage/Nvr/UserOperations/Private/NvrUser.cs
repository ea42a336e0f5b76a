/*
 * Holds a remote NVR user's name and password. Both must be non-null and non-whitespace when the
 * object is created, and neither can be changed afterwards.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.UserOperations.Private
{
    using Axis.Core.Contracts;

    /// <summary>
    /// Container for the credentials of a remote NVR user.
    /// </summary>
    internal class NvrUser
    {
        public NvrUser(string userName, string password)
        {
            Parameter.RequiresNotNullOrWhiteSpace(userName, nameof(userName));
            Parameter.RequiresNotNullOrWhiteSpace(password, nameof(password));

            this.UserName = userName;
            this.Password = password;
        }

        public string UserName { get; }

        public string Password { get; }
    }
}
