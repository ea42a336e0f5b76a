namespace CameraCompanion.Devices.Storage.NetworkStorage
{
    /// <summary>
    /// A network share a camera is to record to: its name on the camera, the host address, the
    /// share path on the host and the credentials. The path is also what the camera calls the share name.
    /// </summary>
    public class NetworkShareInfo
    {
        public NetworkShareInfo(string niceName, string address, string path, string userName, string password)
        {
            NiceName = niceName;
            Address = address;
            Path = path;
            UserName = userName;
            Password = password;
        }

        public string NiceName { get; }

        public string Address { get; }

        public string Path { get; }

        public string ShareName => Path;

        public string UserName { get; }

        public string Password { get; }

        public override string ToString() => $"{NiceName} (//{Address}/{Path})";
    }
}
