/*
 * Only the serial is validated. Quota, description, user name and password are stored as given,
 * and the last three default to null when omitted.
 */
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage
{
    /// <summary>
    /// Parameters for adding a network share to a NVR.
    /// </summary>
    public class NvrNetworkShareParameters
    {
        public NvrNetworkShareParameters(string serial, int quota, string description = null, string userName = null, string password = null)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serial);

            Serial = serial;
            // Quota is a signed int with no range check, so zero or negative values pass through
            // unchanged.
            Quota = quota;
            Description = description;
            UserName = userName;
            Password = password;
        }

        public string Serial { get; }

        public int Quota { get; }

        public string Description { get; }

        public string UserName { get; }

        public string Password { get; }
    }
}
