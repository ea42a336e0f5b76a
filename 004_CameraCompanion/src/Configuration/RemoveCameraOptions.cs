/*
 * Immutable set of choices for removing a camera: whether to stop recordings, whether to remove
 * them, and the credentials for network storage.
 */
using System.Globalization;
using System.Net;

namespace CameraCompanion.Configuration
{
    internal class RemoveCameraOptions
    {
        public RemoveCameraOptions(bool stopRecordings, bool removeRecordings, NetworkCredential nasCredentials)
        {
            StopRecordings = stopRecordings;
            RemoveRecordings = removeRecordings;
            NasCredentials = nasCredentials;
        }

        public bool StopRecordings { get; }

        public bool RemoveRecordings { get; }

        public NetworkCredential NasCredentials { get; }

        public override string ToString()
        {
            // Only the credential's user name is formatted, so the password never appears in the
            // resulting text.
            return string.Format(CultureInfo.InvariantCulture, "StopRecordings={0}, RemoveRecordings={1}, NasCredentials={2}", StopRecordings, RemoveRecordings, NasCredentials.UserName);
        }
    }
}
