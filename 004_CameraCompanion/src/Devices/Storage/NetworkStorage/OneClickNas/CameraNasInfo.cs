using System.Net;

namespace CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas
{
    /// <summary>
    /// A camera's place on an automatically configured NAS: the camera, the NAS credentials, the
    /// share it records to and the NAS host. IsRemoved tells a camera being removed from the NAS
    /// from one that stays on it.
    /// </summary>
    internal class CameraNasInfo
    {
        public CameraNasInfo(string serialNumber, NetworkCredential credentials, string shareName, string host, bool isRemoved = true)
        {
            SerialNumber = serialNumber;
            Credentials = credentials;
            ShareName = shareName;
            Host = host;
            IsRemoved = isRemoved;
        }

        public string SerialNumber { get; }

        public NetworkCredential Credentials { get; }

        public string ShareName { get; }

        public string Host { get; }

        public bool IsRemoved { get; }
    }
}
