namespace CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas.Api
{
    /// <summary>
    /// What a NAS API needs to reach one NAS: its host, the port of its API and the API's token
    /// (a NetworkCredential for a recorder).
    /// </summary>
    internal class NasDeviceToken
    {
        public NasDeviceToken(string host, uint apiPort, object token)
        {
            Host = host;
            ApiPort = apiPort;
            Token = token;
        }

        public string Host { get; }

        public uint ApiPort { get; }

        public object Token { get; }
    }
}
